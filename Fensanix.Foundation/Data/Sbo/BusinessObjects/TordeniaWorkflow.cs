namespace Fensanix.Foundation.Data.Sbo.BusinessObjects
{
    /// <summary>
    /// A workflow of any kind, by the table it lives in (ObjType) and its key there.
    /// </summary>
    public class TordeniaWorkflow
    {
        public string ObjType { get; set; }
        public int InternalKey { get; set; }
        public string Name { get; set; }
    }
}
