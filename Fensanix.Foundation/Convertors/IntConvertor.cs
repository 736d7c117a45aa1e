using System.Globalization;

namespace Fensanix.Foundation.Convertors
{
    /// <summary>
    /// Convertor code CONVINT: an invariant integer; an empty text is no value.
    /// </summary>
    public class IntConvertor : IConvertor
    {
        public const string Code = "CONVINT";

        public object ConvertStringToObject(string value)
        {
            if (string.IsNullOrEmpty(value)) return null;
            return int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }
    }
}
