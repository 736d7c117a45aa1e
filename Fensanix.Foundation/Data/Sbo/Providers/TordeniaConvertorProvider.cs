/*
 * Maps a stored convertor code to a new convertor instance. The instance method and the static Get
 * give the same result; Get lets static callers convert without a connection.
 */
using Fensanix.Foundation.Convertors;

namespace Fensanix.Foundation.Data.Sbo.Providers
{
    /// <summary>
    /// The convertor behind a convertor code.
    /// </summary>
    public class TordeniaConvertorProvider : SboProvider
    {
        public TordeniaConvertorProvider(TordeniaDbConnection conn)
            : base(conn)
        {
        }

        public IConvertor GetConvertor(string convertorCode)
        {
            return Get(convertorCode);
        }

        internal static IConvertor Get(string convertorCode)
        {
            switch (convertorCode)
            {
                case StringConvertor.Code: return new StringConvertor();
                case IntConvertor.Code: return new IntConvertor();
                // Any other code, null included, throws.
                default: throw new FensanixException(string.Format("The convertor '{0}' is not known.", convertorCode));
            }
        }
    }
}
