/*
 * Reads the parameters of the extensions registered for an extension type into a dictionary. It
 * also converts a single entry to a typed value through the convertor named by the entry's code.
 * The methods are used in that order: fill the dictionary once, then read each value from it.
 */
using System.Collections.Generic;
using Fensanix.Foundation.Data.Sbo.BusinessObjects;
using Fensanix.Foundation.Data.Sbo.Utilities;
using Fensanix.Foundation.Diagnostics;

namespace Fensanix.Foundation.Data.Sbo.Providers
{
    /// <summary>
    /// Reads the parameters of the extensions.
    /// </summary>
    public class TordeniaParameterValueProvider : SboProvider
    {
        private static readonly ILog s_log = LogProvider.GetLogger(typeof(TordeniaParameterValueProvider));

        public TordeniaParameterValueProvider(TordeniaDbConnection conn)
            : base(conn)
        {
        }

        /// <summary>
        /// The parameters of the extension registered for the extension type, keyed by the
        /// parameter's key (else by its code); an unset value takes the default value when asked.
        /// </summary>
        public Dictionary<string, TordeniaParameterValue> GetParameterValuesAsDictionary(string extensionTypeCode, bool useDefaultValues, bool keyByParameterKey)
        {
            var result = new Dictionary<string, TordeniaParameterValue>();
            // The join collects the parameters of every extension with this type code into one
            // dictionary, so if two such extensions share a key, the last row read wins.
            using (ISboRecordset rs = SboRecordsetHelper.RunQuery(s_log,
                "SELECT [P].[Code], [P].[Name], [P].[ExtensionCode], [P].[ConvertorCode], [P].[DefaultValue], [P].[Value], [P].[ParamKey]" +
                " FROM [TORDENIA_EXTP] [P] INNER JOIN [TORDENIA_EXT] [E] ON [E].[Code] = [P].[ExtensionCode]" +
                " WHERE [E].[ExtensionTypeCode] = @p0", Connection, extensionTypeCode))
            {
                for (; !rs.EoF; rs.MoveNext())
                {
                    var parameter = new TordeniaParameterValue
                    {
                        Code = rs.GetTypedValue<string>("Code"),
                        Name = rs.GetTypedValue<string>("Name"),
                        ExtensionCode = rs.GetTypedValue<string>("ExtensionCode"),
                        ConvertorCode = rs.GetTypedValue<string>("ConvertorCode"),
                        DefaultValue = rs.GetTypedValue<string>("DefaultValue"),
                        Value = rs.GetTypedValue<string>("Value"),
                        Key = rs.GetTypedValue<string>("ParamKey")
                    };
                    // Only a null or empty value takes the default. With useDefaultValues false,
                    // the entry keeps its empty value and GetParameterValue later yields
                    // default(T).
                    if (useDefaultValues && string.IsNullOrEmpty(parameter.Value)) parameter.Value = parameter.DefaultValue;
                    result[keyByParameterKey ? parameter.Key : parameter.Code] = parameter;
                }
            }
            return result;
        }

        /// <summary>
        /// The parameter's value through its convertor; a missing or empty value gives default(T).
        /// </summary>
        public static T GetParameterValue<T>(IDictionary<string, TordeniaParameterValue> parameters, string key)
        {
            TordeniaParameterValue parameter;
            // For example, an absent key or an empty value read as an int gives 0, not an error.
            if (!parameters.TryGetValue(key, out parameter) || string.IsNullOrEmpty(parameter.Value)) return default(T);

            // The convertor turns the text into an object and ConvertTo<T> casts it: code CONVINT
            // with value 42 yields the int 42. An unknown convertor code throws.
            return SboRecordsetHelper.ConvertTo<T>(TordeniaConvertorProvider.Get(parameter.ConvertorCode).ConvertStringToObject(parameter.Value));
        }
    }
}
