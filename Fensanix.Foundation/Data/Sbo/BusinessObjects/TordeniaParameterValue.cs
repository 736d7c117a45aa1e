namespace Fensanix.Foundation.Data.Sbo.BusinessObjects
{
    /// <summary>
    /// A parameter of an extension with its value (TORDENIA_EXTP).
    /// </summary>
    public class TordeniaParameterValue
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string ExtensionCode { get; set; }
        public string ConvertorCode { get; set; }
        public string DefaultValue { get; set; }
        public string Value { get; set; }
        public string Key { get; set; }
    }
}
