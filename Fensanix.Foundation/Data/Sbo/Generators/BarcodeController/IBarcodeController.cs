using Fensanix.Foundation.Barcode;

namespace Fensanix.Foundation.Data.Sbo.Generators.BarcodeController
{
    /// <summary>
    /// Reads scanned values into a barcode container; the add-on's scanning loads the registered
    /// implementation (extension type IBC).
    /// </summary>
    public interface IBarcodeController
    {
        BarcodeContainer GetSerialNumber(string scannedValue, BarcodeContainer barcodeContainer);

        BarcodeContainer GetScannedData(string scannedValue, bool forceGS1_128, BarcodeContainer barcodeContainer);
    }
}
