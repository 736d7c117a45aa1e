namespace Fensanix.Foundation.Convertors
{
    /// <summary>
    /// Convertor code CONVSTR: the text as it is.
    /// </summary>
    public class StringConvertor : IConvertor
    {
        public const string Code = "CONVSTR";

        public object ConvertStringToObject(string value)
        {
            return value;
        }
    }
}
