/*
 * Parses scanned barcode text into a BarcodeContainer. It handles a custom three-field format
 * itself and uses fallbacks for anything else. Both public entry points share ParseBarcode. They
 * differ only in whether a non-matching scan is stored as a bare serial number or decoded by the
 * standard GS1 controller, optionally forcing GS1-128. The container passed in is filled and
 * returned, or a new one is created when none is given.
 */
using System;
using System.Collections.Generic;
using Fensanix.Foundation.Data.Sbo.Generators.BarcodeController;
using System.Reflection;
using Fensanix.Foundation.Diagnostics;
using Fensanix.Foundation.Data.Sbo.Providers;
using Fensanix.Foundation.Data.Sbo.BusinessObjects;
using Fensanix.Foundation.Barcode;
using Fensanix.Foundation.GS1;

namespace Fensanix.Sbo.Garratec.BelviRio.Generators.BarcodeController
{
    public class BelviRioBarcodeController : SboProvider, IBarcodeController
    {

        #region Definitions

        /// <summary>
        /// A matching scan has exactly three semicolon-separated fields in the order GTIN, batch,
        /// serial number.
        /// </summary>
        private static class Definitions
        {
            public const char BARCODE_SPLITTER = ';';
            public const Int32 BARCODE_NUMBER_OF_FIELDS = 3;
            public const int BARCODE_GTIN_INDEX = 0;
            public const int BARCODE_BATCH_INDEX = 1;
            public const int BARCODE_SERNUM_INDEX = 2;
            public const int BARCODE_BBD_INDEX = 3;           

        }

        public static class IDs
        {
            public const string ExtCode = "WSB_BCC";
        }

        #endregion

        #region Logger

        private static readonly ILog s_log = LogProvider.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        #endregion

        #region Constructor

        #endregion


        #region Properties

        public Dictionary<string, TordeniaParameterValue> Parameters { get; set; }

        #endregion

        #region Methods
        /// <summary>
        /// For serial scans, a value not in the three-field format becomes the serial number
        /// unchanged.
        /// </summary>
        public BarcodeContainer GetSerialNumber(string scannedValue, BarcodeContainer barcodeContainer)
        {
            return ParseBarcode(scannedValue, barcodeContainer, true, false);
        }

        public BarcodeContainer GetScannedData(string scannedValue, bool forceGS1_128, BarcodeContainer barcodeContainer)
        {
            return ParseBarcode(scannedValue, barcodeContainer, false, forceGS1_128);
        }

        /// <summary>
        /// Example: G1;L1;S1 sets GTIN G1, lot L1 and serial S1. Scans with two or four fields,
        /// such as A;B, go to the fallback. A null or empty scan returns the container unchanged,
        /// apart from creating a missing container or GS1 data object.
        /// </summary>
        private BarcodeContainer ParseBarcode(string scannedValue, BarcodeContainer barcodeContainer, bool isForSerial, bool forceGS1_128)
        {
            if (barcodeContainer == null)
	        {
                barcodeContainer = new BarcodeContainer();
	        }
            if (barcodeContainer.GS1DataObject == null)
	        {
                barcodeContainer.GS1DataObject = new GS1Data();
	        }

            if (!string.IsNullOrEmpty(scannedValue))
            {
                string[] fields = scannedValue.Split(Definitions.BARCODE_SPLITTER);
                if (fields.Length == Definitions.BARCODE_NUMBER_OF_FIELDS)
                {
                    barcodeContainer.GS1DataObject.GTIN = fields[Definitions.BARCODE_GTIN_INDEX];
                    barcodeContainer.GS1DataObject.LotNumber = fields[Definitions.BARCODE_BATCH_INDEX];
                    barcodeContainer.SerialNumber = fields[Definitions.BARCODE_SERNUM_INDEX];
                }
                else
                {
                    if (isForSerial)
                    {
                        barcodeContainer.SerialNumber = scannedValue;
                    }
                    else //calling the standard GS1 barcode controller's method
                    {
                        // The GS1 controller uses this provider's connection. The container it
                        // returns replaces the local reference.
                        GS1BarcodeController gs1barcodeController = new GS1BarcodeController();
                        gs1barcodeController.Connection = this.Connection;
                        barcodeContainer = gs1barcodeController.GetScannedData(scannedValue, forceGS1_128, barcodeContainer);
                    }
                }
            }
            return barcodeContainer;
        }

        #endregion

  
    }
}
