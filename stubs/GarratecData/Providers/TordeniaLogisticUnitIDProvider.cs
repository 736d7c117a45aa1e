// Stand-in for the warehouse add-on: logistic units (pallets) and their SSCC (TORDENIA_LUID).
using System;
using System.Globalization;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.Sbo.Providers;

namespace Fensanix.Sbo.Garratec.Data.Providers
{
    public class TordeniaLogisticUnitIDProvider : SboProvider
    {
        /// <summary>
        /// SQL condition on TORDENIA_INVE: the stock is not on a locked logistic unit.
        /// </summary>
        internal const string NotOnLockedUnitCondition =
            "NOT EXISTS (SELECT 1 FROM [TORDENIA_LUID] WHERE [TORDENIA_LUID].[InternalKey] = [TORDENIA_INVE].[LogUnitIdentKey] AND [TORDENIA_LUID].[Locked] = 'Y')";

        public TordeniaLogisticUnitIDProvider(TordeniaDbConnection conn)
            : base(conn)
        {
        }

        /// <summary>
        /// Creates a logistic unit and returns its key; its SSCC is the extension digit 0, the GS1
        /// company prefix (seven zeros when none is given), the unit's key as serial reference and
        /// the GS1 check digit: 18 digits.
        /// </summary>
        public int GenerateNewLogisticUnitSSCC(string companyPrefix, out string sscc)
        {
            companyPrefix = companyPrefix ?? "0000000";
            int key = Convert.ToInt32(Connection.ExecuteScalar("INSERT INTO [TORDENIA_LUID] ([SSCC]) VALUES ('') ; SELECT LAST_INSERT_ID()"));
            string digits = "0" + companyPrefix + key.ToString(CultureInfo.InvariantCulture).PadLeft(16 - companyPrefix.Length, '0');

            // GS1 check digit: weights 3 and 1 alternate from the rightmost digit.
            int sum = 0;
            for (int i = 0; i < digits.Length; i++)
            {
                sum += (digits[digits.Length - 1 - i] - '0') * (i % 2 == 0 ? 3 : 1);
            }
            sscc = digits + ((10 - sum % 10) % 10).ToString(CultureInfo.InvariantCulture);
            Connection.ExecuteNonQuery("UPDATE [TORDENIA_LUID] SET [SSCC] = @p1 WHERE [InternalKey] = @p0", key, sscc);
            return key;
        }
    }
}
