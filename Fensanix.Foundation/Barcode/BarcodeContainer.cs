using Fensanix.Foundation.GS1;

namespace Fensanix.Foundation.Barcode
{
    /// <summary>
    /// What a scan was read into.
    /// </summary>
    public class BarcodeContainer
    {
        public GS1Data GS1DataObject { get; set; }

        public string SerialNumber { get; set; }
    }
}
