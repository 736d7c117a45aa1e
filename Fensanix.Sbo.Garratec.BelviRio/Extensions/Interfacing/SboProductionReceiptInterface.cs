/*
 * Imports one production receipt XML file into a production order, then tries to write an XML
 * confirmation of the outcome whether the import succeeded or not. The import reads the receipt's
 * child elements and checks the required values against item master data and against the
 * production order found by document number. It then asks the production order provider whether
 * enough stock is available, optionally moves the order's items to the production line, produces,
 * and prints the reports for the new logistic unit. Errors are logged, turned into a message and a
 * number, and rethrown after the finally block has written the confirmation. The confirmation
 * folder is read from configuration once and cached in a static field shared by all instances.
 */
using System;
using System.Linq;
using Fensanix.Sbo.Garratec.Data.Extensions.Interfacing;
using System.Xml;
using System.Reflection;
using Fensanix.Sbo.Garratec.Data.BusinessObjects;
using Fensanix.Foundation.Data.Sbo;
using System.IO;
using Fensanix.Sbo.Garratec.Data.DataObjects;
using Fensanix.Foundation;
using Fensanix.Sbo.Garratec.Data.Providers;
using Fensanix.Foundation.Data.Sbo.Providers;
using Fensanix.Foundation.Data.Sbo.Utilities;
using Fensanix.Sbo.Garratec.Data;
using Fensanix.Foundation.Data.Sbo.BusinessObjects;
using Fensanix.Foundation.SlimScreen.Interfaces.Definitions;
using Fensanix.Foundation.Diagnostics;

namespace Fensanix.Sbo.Garratec.BelviRio.Extensions.Interfacing
{
    public class SboProductionReceiptInterface : ISboProductionReceiptInterface
    {
        #region Definitions

        /// <summary>
        /// Element names read from the receipt and written to the confirmation. The switch below
        /// matches them by exact, case-sensitive name.
        /// </summary>
        private static class Definitions
        {
            //general definitions
            public const string DATE_FORMAT = "yyyyMMdd";

            //definitions in receipt
            public const string PRODUCTION_RECEIPT_HEADER = "ProductionReceipt";
            public const string PRODUCTION_ORDER_DOC_NUM = "ProductionOrderDocNum";
            public const string ITEMCODE = "ItemCode";
            public const string PRODUCTION_LINE = "ProductionLine";
            public const string QUANTITY = "Quantity";
            public const string BATCH_NUMBER = "BatchNumber";
            /// <summary>
            /// BestBeforeDate text must match DATE_FORMAT exactly: four-digit year, two-digit month
            /// and two-digit day, with no separators.
            /// </summary>
            public const string BBD = "BestBeforeDate";

            //definitions in confirmation
            public const string PRODUCTION_RECEIPT_CONFIRMATION_HEADER = "ProductionReceiptConfirmation";
            public const string IMPORTED_FILE_NAME = "ImportedFileName";
            public const string SUCCESSFUL = "Successful";
            public const string AVAILABLE_TO_PRODUCE = "AvailableToProduce";
            public const string ERROR_NUMBER = "ErrorNumber";
            public const string ERROR_MESSAGE = "ErrorMessage";
        }

        /// <summary>
        /// ExtCode is the key the setup program registers this interface under.
        /// </summary>
        public static class IDs
        {
            public const string ExtCode = "PRDRE-WS";
            public const string ExtParamWindowsPrinterName = "WPRNAME";
            public const string ExtParamReportKey = "REP_K";
        }

        #endregion

        #region Members

        private static readonly ILog s_log = LogProvider.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Static cache of the confirmation output folder. GetOutputPath fills it on first use, and
        /// every later import in the process reuses it. While it is null or empty, each call reads
        /// the configuration again.
        /// </summary>
        private static string m_outputPath = null;

        #endregion

        #region Public Methods

        /// <summary>
        /// Reads the configuration record with code IMConsts.CODE_IM_O_PTH and passes its stored
        /// text through the convertor named on that record. The result is converted to a string and
        /// kept. Once a non-empty value is cached, later calls return immediately.
        /// </summary>
        private void GetOutputPath(SboConnection conn)
        {
            if (String.IsNullOrEmpty(m_outputPath))
            {
                TordeniaConfigProvider tordeniaConfigProv = new TordeniaConfigProvider(conn);
                TordeniaConfig tordeniaConfigOutputPath = tordeniaConfigProv.GetBO(IMConsts.CODE_IM_O_PTH);
                TordeniaConvertorProvider convProv = new TordeniaConvertorProvider(conn);
                var conv = convProv.GetConvertor(tordeniaConfigOutputPath.ConvertorCode);
                m_outputPath = Convert.ToString(conv.ConvertStringToObject(tordeniaConfigOutputPath.ConfigValue));
            }
        }

        /// <summary>
        /// Returns full paths of files directly in inputPath whose names start with PRD_ and end in
        /// .xml. Subfolders are not searched.
        /// </summary>
        public string[] GetFiles(string inputPath)
        {
            return Directory.GetFiles(inputPath, "PRD_" + "*" + ".xml");
        }

        /// <summary>
        /// This function will import XML producion receipt files
        /// </summary>
        /// <param name="filePath">The full path of the XML file</param>
        /// <param name="conn">The conenction to use</param>
        /// <returns>
        /// -1 when everything went OK
        /// </returns>
        public Int32 ImportProductionReceipt(string filePath, SboConnection conn)
        {
            // State read by the finally block to build the confirmation. errorNum and errorMsg
            // stay null on success. availableToProduce stays null until the stock check runs, and
            // the confirmation reports null as -1.
            int? errorNum = null;
            string errorMsg = null;
            int retVal = -1;
            double? availableToProduce = null;
            #region Interface logic
            //we special case file based interface, so we know the exact file being imported
            FileInfo currentFile = new FileInfo(filePath);
            try
            {
                if (!currentFile.Exists)
                    throw new FensanixException(FensanixErrors.FileNotFound(s_log, filePath));
                //all OK? Let's import it
                //Load the xml file
                XmlDocument xmlDoc = new XmlDocument();
                // A null resolver means external resources referenced from the file, such as a
                // DTD, are not fetched while loading.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(currentFile.FullName);
                // Takes the first ProductionReceipt element anywhere in the document. If there is
                // none, the indexer returns null and the FirstChild access below throws. That
                // exception reaches the catch and is reported with error number 0.
                XmlNode productionReceiptNode = xmlDoc.GetElementsByTagName(Definitions.PRODUCTION_RECEIPT_HEADER)[0];
                int? productionOrderDocNum = null;
                DateTime? bestBeforeDate = null;
                string batchNumber = null;
                string itemCode = null;
                string productionLine = null;
                double? quantity = null;
                string storageLocation = null;
                //read the values
                XmlNode currentNode = productionReceiptNode.FirstChild;
                // Walks only the direct children of the receipt element. Unknown element names
                // fall to the default case. When a name appears twice, the later value overwrites
                // the earlier one.
                while (currentNode != null)
                {
                    switch (currentNode.Name)
                    {
                        case Definitions.PRODUCTION_ORDER_DOC_NUM:
                            // Parsed with the current culture. Non-numeric text throws
                            // FormatException and fails the import.
                            productionOrderDocNum = Convert.ToInt32(currentNode.InnerText);
                            break;

                        case Definitions.BBD:
                            string datetmp = currentNode.InnerText;
                            if (String.IsNullOrEmpty(datetmp))
                            {
                                // Forgiving
                            }
                            else
                            {
                                // A null provider means the current culture is used. Any text not
                                // exactly in DATE_FORMAT throws FormatException.
                                bestBeforeDate = DateTime.ParseExact(datetmp, Definitions.DATE_FORMAT, null);
                            }
                            break;

                        case Definitions.BATCH_NUMBER:
                            batchNumber = currentNode.InnerText;
                            break;

                        case Definitions.ITEMCODE:
                            itemCode = currentNode.InnerText;
                            break;

                        case Definitions.PRODUCTION_LINE:
                            productionLine = currentNode.InnerText;
                            break;

                        case Definitions.QUANTITY:
                            // XmlConvert uses culture-independent XML number syntax, so 12.5 is
                            // accepted and 12,5 throws.
                            quantity = XmlConvert.ToDouble(currentNode.InnerText);
                            break;

                        default:
                            break;
                    }
                    currentNode = currentNode.NextSibling;
                }

                //validate the data
                if (!productionOrderDocNum.HasValue)
                {
                    // Required fields are checked in a fixed order: order number, quantity, item
                    // code, then production line. A file missing several of them reports only the
                    // first.
                    throw new FensanixException("The production order number was not present in the file.");
                }
                if (!quantity.HasValue)
                {
                    throw new FensanixException("The quantity was not present in the file.");
                }
                if (String.IsNullOrEmpty(itemCode))
                {
                    throw new FensanixException("The item code was not present in the file.");
                }
                if (String.IsNullOrEmpty(productionLine))
                {
                    throw new FensanixException("The production line was not present in the file.");
                }

                TordeniaItemAllConnectionsProvider itemInfoProv = new TordeniaItemAllConnectionsProvider(conn);
                TordeniaItemInfo itemInfo = itemInfoProv.GetItemInfo(itemCode);
                if (itemInfo == null)
                {
                    throw new FensanixException(String.Format("The item code '{0}' is not known.", itemCode));
                }
                // Batch number and best before date are mandatory only when the item's info has
                // the matching flag set. Otherwise empty values are passed on to production.
                if (itemInfo.HasBatchnumber && String.IsNullOrEmpty(batchNumber))
                {
                    throw new FensanixException("The batch number was not present in the file.");
                }
                if (itemInfo.HasBestBeforeDate && !bestBeforeDate.HasValue)
                {
                    throw new FensanixException("The best before date was not present in the file.");
                }

                int productionOrderKey = -1;
                string productionOrderType = "";
                //get the proddo doc
                String cmd = SboCommands.GetProductionOrderInfo(productionOrderDocNum.Value, conn.DbCultureInfo);
                // Only the first row is read. The production line table is left-joined, so the
                // output location can be null when no record matches the order's production line
                // code.
                using (ISboRecordset prodOrderRS = SboRecordsetHelper.RunQuery(s_log, cmd, conn))
                {
                    if (prodOrderRS.EoF)
                    {
                        throw new FensanixException(String.Format("The production order number '{0}' is not known.", productionOrderDocNum));
                    }
                    productionOrderKey = prodOrderRS.GetTypedValue<int>(SboCommonConsts.COL_DOC_ENTRY);
                    // Output location of the order's production line. It is passed to
                    // ProduceAndLock later.
                    storageLocation = prodOrderRS.GetTypedValue<string>(IMConsts.COL_OUTPUT_LOCATION_CODE);
                    productionOrderType = prodOrderRS.GetTypedValue<string>(SboCommonConsts.COL_TYPE);
                    // The file and the order must agree on production line and item code. Both
                    // comparisons are exact and case-sensitive.
                    if (productionLine != prodOrderRS.GetTypedValue<string>(IMConsts.COL_U_TORDENIA_PLCD))
                    {
                        throw new FensanixException(String.Format("The production line '{0}' in the file is not the same as the production line '{1}' on the production order.", productionLine, prodOrderRS.GetTypedValue<string>(IMConsts.COL_U_TORDENIA_PLCD)));
                    }
                    if (itemCode != prodOrderRS.GetTypedValue<string>(SboCommonConsts.COL_ITEM_CODE))
                    {
                        throw new FensanixException(String.Format("The item code '{0}' in the file is not the same as the item code '{1}' on the production order.", itemCode, prodOrderRS.GetTypedValue<string>(SboCommonConsts.COL_ITEM_CODE)));
                    }
                }

                TordeniaProductionOrderProvider tordeniaProductionOrderProvider = new TordeniaProductionOrderProvider(conn);

                TordeniaOseCompanyProvider oseCompanyProv = new TordeniaOseCompanyProvider(conn);
                TordeniaPrintReportProvider printReportProv = new TordeniaPrintReportProvider(conn);
                string stockMovementStorageLocationCode;
                // The boolean result and the location code from the out parameter both go to the
                // stock check. The code is also passed to ProduceAndLock.
                bool allLocationsMatch = oseCompanyProv.AreAllLogisticCarriersStoredOnOneStorageLocation(productionLine, out stockMovementStorageLocationCode);
                
                availableToProduce = tordeniaProductionOrderProvider.GetMaximumQuantityToProduce(productionOrderKey, quantity.Value, allLocationsMatch, stockMovementStorageLocationCode, itemInfo);
                // Fails when the provider returns no value or less than the requested quantity.
                // Example: a request for 10 with 7 available throws with "Only '7' can be
                // produced", and the confirmation reports 7. A null result shows 0 in the message
                // and -1 in the confirmation.
                if (!availableToProduce.HasValue || availableToProduce.Value < quantity.Value)
                {
                    throw new FensanixException(String.Format("There is not enough stock to produce. Only '{0}' can be produced.", availableToProduce.HasValue ? availableToProduce.Value : 0));
                }
                else
                {

                    if (tordeniaProductionOrderProvider.AutoMoveAllItemsLinkedToBom())
                    {
                        var activeProductsInProdLines = new System.Collections.ObjectModel.Collection<string>();

                        // For orders whose type is not D, the product codes on the order lines are
                        // collected. For type D, only the receipt's own item code is used.
                        if (productionOrderType != "D")
                        {
                            cmd = SboCommands.GetProductsFromProductionOrder(productionOrderKey);
                            using (var prodRs = SboRecordsetHelper.RunQuery(s_log, cmd, conn))
                            {
                                while (!prodRs.EoF)
                                {
                                    string productCode = prodRs.GetTypedValue<string>(Fensanix.Foundation.SlimScreen.Interfaces.Definitions.KnownDataSets.ProductDataSet.Columns.PRODUCT_CODE.Name);
                                    // Keeps each product code at most once in the list handed to
                                    // the move.
                                    if (!activeProductsInProdLines.Contains(productCode))
                                    {
                                        activeProductsInProdLines.Add(productCode);
                                    }
                                    prodRs.MoveNext();
                                }
                            }
                        }
                        else
                        {
                            activeProductsInProdLines.Add(itemCode);
                        }

                        TordeniaOseProductionLineProvider productionLineProv = new TordeniaOseProductionLineProvider(conn);
                        productionLineProv.MoveItemsFromInputToProductionLine(productionLine, activeProductsInProdLines, tordeniaProductionOrderProvider.AllowToMoveStockFromRestToProdLineLocation(), productionOrderKey);
                    }

                    // Batch number and best before date from the file are passed on as read.
                    // Either may be null when the item does not require it.
                    GeneratedBatchAndBestBeforeDateInfo gbbd = new GeneratedBatchAndBestBeforeDateInfo();
                    gbbd.BatchNumber = batchNumber;
                    gbbd.BestBeforeDate = bestBeforeDate;
                    //we can produce, let's produce here ...
                    InventoryItemInfo actInvItem = tordeniaProductionOrderProvider.ProduceAndLock(productionOrderKey, quantity.Value, 0, stockMovementStorageLocationCode, null, null, itemCode, storageLocation, null, gbbd, null, null, null);
                    if (actInvItem.LogisticUnitIdentKey.HasValue)
                    {
                        bool dummy;
                        // Prints the reports set up for the Produce event of this production line
                        // for the new logistic unit. The out flag is not read afterwards.
                        printReportProv.PrintReportsForEvent(TordeniaPrintReportEventType.Produce, productionLine, null, actInvItem.LogisticUnitIdentKey.Value, out dummy);
                    }

                    // Value reported after success. With 25 available and 10 produced, the
                    // confirmation shows 15.
                    availableToProduce = availableToProduce - quantity.Value;
                }
            }
            catch (Exception ex)
            {
                // Just logging for debug
                s_log.Error(ex);
                // A non-empty message marks the confirmation as unsuccessful.
                errorMsg = ex.Message;
                FensanixException prodEx = ex as FensanixException;
                if (prodEx != null)
                {
                    if (prodEx.Error != null)
                    {
                        // Errors without an error code, and non-Fensanix exceptions, are reported
                        // as error number 0.
                        errorNum = prodEx.Error.ErrorCode;
                    }
                    else
                    {
                        errorNum = 0;
                    }
                }
                else
                {
                    errorNum = 0;
                }

                // Rethrown so the caller sees the failure. The finally block still runs first and
                // writes the confirmation.
                throw ex;
            }
            finally
            {
                //create the confirmation
                try
                {
                    var xmlConfirmationDoc = new XmlDocument();
                    string confirmationFileName = null;

                    // Name is PRD_CONF_ followed by the local time down to milliseconds, then
                    // .XML.
                    confirmationFileName = String.Format("PRD_CONF_{0:yyyyMMddHHmmssfff}.XML", System.DateTime.Now);

                    //create the XML declaration node
                    var xmldecl = xmlConfirmationDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                    xmlConfirmationDoc.AppendChild(xmldecl);
                    var mainNode = xmlConfirmationDoc.CreateElement(Definitions.PRODUCTION_RECEIPT_CONFIRMATION_HEADER);
                    xmlConfirmationDoc.AppendChild(mainNode);
                    var node = xmlConfirmationDoc.CreateElement(Definitions.IMPORTED_FILE_NAME);
                    mainNode.AppendChild(node);
                    node.AppendChild(xmlConfirmationDoc.CreateTextNode(currentFile.Name));
                    node = xmlConfirmationDoc.CreateElement(Definitions.SUCCESSFUL);
                    mainNode.AppendChild(node);
                    // Y only when no error message was recorded.
                    node.AppendChild(xmlConfirmationDoc.CreateTextNode(String.IsNullOrEmpty(errorMsg) ? "Y" : "N"));
                    node = xmlConfirmationDoc.CreateElement(Definitions.AVAILABLE_TO_PRODUCE);
                    mainNode.AppendChild(node);
                    // Holds the remaining quantity after success. If the import stopped after the
                    // stock check, it holds the value from that check. It is -1 when the import
                    // failed before the check.
                    node.AppendChild(xmlConfirmationDoc.CreateTextNode(availableToProduce.HasValue ? XmlConvert.ToString(availableToProduce.Value) : "-1"));
                    node = xmlConfirmationDoc.CreateElement(Definitions.ERROR_NUMBER);
                    mainNode.AppendChild(node);
                    // ErrorNumber is left empty on success.
                    if (errorNum.HasValue)
                    {
                        node.AppendChild(xmlConfirmationDoc.CreateTextNode(errorNum.Value.ToString()));
                    }
                    node = xmlConfirmationDoc.CreateElement(Definitions.ERROR_MESSAGE);
                    mainNode.AppendChild(node);
                    // A null message produces an empty element on success.
                    node.AppendChild(xmlConfirmationDoc.CreateTextNode(errorMsg));
                    //and save it to the disk
                    GetOutputPath(conn);
                    // Creates the folder when it is missing and does nothing when it exists.
                    Directory.CreateDirectory(m_outputPath);
                    string confirmationFilePath = Path.Combine(m_outputPath, confirmationFileName);
                    // If a file with this name already exists, it is left untouched and no
                    // confirmation is written for this import.
                    if (!File.Exists(confirmationFilePath))
                    {
                        // Saved under a .tmp name and then renamed, so anything polling the folder
                        // sees the final name only once the file is complete.
                        xmlConfirmationDoc.Save(confirmationFilePath + ".tmp");
                        File.Move(confirmationFilePath + ".tmp", confirmationFilePath);
                    }
                }
                catch (Exception ex)
                {
                    // Failures while writing the confirmation are logged and swallowed.
                    s_log.Error(ex);
                }

            }
            #endregion
            // Reached only on success, where the value is always -1. Failures leave through the
            // rethrow.
            return retVal;
        }

        #endregion
    }
}
