/*
 * Loads the barcode controller registered under IBC on the open connection, parses one scanned
 * value with it and prints the controller's type, the GTIN, the lot and the serial number.
 */
using System;
using Fensanix.Foundation.Barcode;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.Sbo.Generators.BarcodeController;
using Fensanix.Sbo.Garratec.Data.Providers;

/// <summary>
/// The add-on's scanning: reads a scanned value with the registered barcode controller (IBC).
/// </summary>
internal static class Scan
{
    public static void Run(SboConnection conn, string value)
    {
        IBarcodeController controller = TordeniaExtensionLoader.Create<IBarcodeController>(conn, "IBC");
        BarcodeContainer container = controller.GetScannedData(value, false, null);
        Console.WriteLine("Controller: {0}", controller.GetType().FullName);
        // When the container has no GS1 data object, GTIN and lot print as blank instead of
        // throwing; the serial number is read from the container itself.
        Console.WriteLine("GTIN:       {0}", container.GS1DataObject == null ? null : container.GS1DataObject.GTIN);
        Console.WriteLine("Lot:        {0}", container.GS1DataObject == null ? null : container.GS1DataObject.LotNumber);
        Console.WriteLine("Serial:     {0}", container.SerialNumber);
    }
}
