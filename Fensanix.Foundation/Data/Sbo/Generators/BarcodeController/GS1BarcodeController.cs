using System.Text.RegularExpressions;
using Fensanix.Foundation.Barcode;
using Fensanix.Foundation.GS1;
using Fensanix.Foundation.Data.Sbo.Providers;

namespace Fensanix.Foundation.Data.Sbo.Generators.BarcodeController
{
    /// <summary>
    /// The standard controller: reads GS1-128 element strings (AI 01 GTIN, 10 lot, 21 serial;
    /// other AIs are skipped by their fixed length or up to the FNC1/GS separator).
    /// </summary>
    public class GS1BarcodeController : SboProvider, IBarcodeController
    {
        private const string SymbologyIdentifier = "]C1";
        private const char GroupSeparator = '\u001D';

        public BarcodeContainer GetSerialNumber(string scannedValue, BarcodeContainer barcodeContainer)
        {
            barcodeContainer = barcodeContainer ?? new BarcodeContainer();
            barcodeContainer.SerialNumber = scannedValue;
            return barcodeContainer;
        }

        /// <summary>
        /// A value that carries the GS1-128 symbology identifier, or any value when forced, is read
        /// as element strings; otherwise a value that is no valid element string is taken as a
        /// plain GTIN.
        /// </summary>
        public BarcodeContainer GetScannedData(string scannedValue, bool forceGS1_128, BarcodeContainer barcodeContainer)
        {
            barcodeContainer = barcodeContainer ?? new BarcodeContainer();
            barcodeContainer.GS1DataObject = barcodeContainer.GS1DataObject ?? new GS1Data();
            if (string.IsNullOrEmpty(scannedValue)) return barcodeContainer;

            bool isGS1 = forceGS1_128 || scannedValue.StartsWith(SymbologyIdentifier);
            string data = scannedValue.StartsWith(SymbologyIdentifier) ? scannedValue.Substring(SymbologyIdentifier.Length) : scannedValue;
            if (!isGS1 && !IsElementString(data))
            {
                barcodeContainer.GS1DataObject.GTIN = scannedValue;
                return barcodeContainer;
            }

            int position = 0;
            while (position < data.Length)
            {
                if (data[position] == GroupSeparator) { position++; continue; }
                string ai = ReadApplicationIdentifier(data, position);
                if (ai == null) throw new FensanixException(string.Format("'{0}' is no GS1-128 element string.", scannedValue));
                position += ai.Length;
                int fixedLength = FixedDataLength(ai);
                int end = fixedLength > 0 ? position + fixedLength : data.IndexOf(GroupSeparator, position);
                if (end < 0 || end > data.Length) end = data.Length;
                string value = data.Substring(position, end - position);
                position = end;

                switch (ai)
                {
                    case "01": barcodeContainer.GS1DataObject.GTIN = value; break;
                    case "10": barcodeContainer.GS1DataObject.LotNumber = value; break;
                    case "21": barcodeContainer.SerialNumber = value; break;
                }
            }
            return barcodeContainer;
        }

        private static bool IsElementString(string data)
        {
            return Regex.IsMatch(data, @"^(0[0-4]|1[0-9]|2[0-1])\d");
        }

        /// <summary>
        /// Two-digit AIs, except the three-digit 23x-25x, 40x-42x and the four-digit 31xx-36xx,
        /// 7xxx and 8xxx.
        /// </summary>
        private static string ReadApplicationIdentifier(string data, int position)
        {
            if (position + 2 > data.Length || !char.IsDigit(data[position]) || !char.IsDigit(data[position + 1])) return null;
            int prefix = int.Parse(data.Substring(position, 2));
            int length = (prefix >= 31 && prefix <= 36) || prefix >= 70 && prefix <= 89 ? 4
                : (prefix >= 23 && prefix <= 25) || (prefix >= 40 && prefix <= 42) ? 3 : 2;
            return position + length <= data.Length ? data.Substring(position, length) : null;
        }

        /// <summary>
        /// The GS1 predefined data lengths; 0 for a field that runs to the separator.
        /// </summary>
        private static int FixedDataLength(string ai)
        {
            int prefix = int.Parse(ai.Substring(0, 2));
            if (prefix == 0) return 18;
            if (prefix >= 1 && prefix <= 3) return 14;
            if (prefix == 4) return 16;
            if (prefix >= 11 && prefix <= 19) return 6;
            if (prefix == 20) return 2;
            if (prefix >= 31 && prefix <= 36) return 6;
            if (prefix == 41) return 13;
            return 0;
        }
    }
}
