/*
 * Turns a production-receipt input CSV into an output CSV and SEM pair. The input's first line is
 * a production order number, and a same-named SEM file must sit beside it. ImportProductionReceipt
 * looks the order up and gets its batch number and a new logistic unit SSCC. It packs these into
 * SboProductionReceiptExportData for ExportDataAsCSV. That method names both outputs from the
 * order's DocEntry and a token of the input SEM name, and writes them to the configured output
 * directory. GetParams loads the printer name and report key into static fields shared by all
 * instances.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.Sbo.Providers;
using Fensanix.Foundation.Data.Sbo.Utilities;
using Fensanix.Foundation.Diagnostics;
using Fensanix.Sbo.Garratec.Data;
using Fensanix.Sbo.Garratec.Data.BusinessObjects;
using Fensanix.Sbo.Garratec.Data.DataObjects;
using Fensanix.Sbo.Garratec.Data.Extensions.Interfacing;
using Fensanix.Sbo.Garratec.Data.Providers;
using Fensanix.Foundation;

namespace Fensanix.Sbo.Garratec.PriteDor.Extensions.Interfacing
{
    public class SboProductionReceiptInterface : ISboProductionReceiptInterface
    {
        private static readonly ILog s_log = LogProvider.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        private static int s_reportKey;
        private static string s_windowsPrinterName = null;

        /// <summary>
        /// Of these constants, only the two file name formats, the delimiter and the underscore are
        /// used in this class.
        /// </summary>
        public static class Defs
        {
            public const string CSVFileNameFormat = "OF_OUT_{0}_{1}.CSV";
            public const string SEMFileNameFormat = "OF_OUT_{0}_{1}.SEM";
            public const int poNrLength = 6;
            public const int IncrementLength = 10;
            public const char Delimiter = ';';
            public const char Asterisk = '*';
            public const char Underscore = '_';
        }

        /// <summary>
        /// Carries the values gathered in ImportProductionReceipt to ExportDataAsCSV; LUID is
        /// filled but not written to the output row.
        /// </summary>
        private class SboProductionReceiptExportData
        {
            public int DocEntry { get; set; }
            public string SSCC { get; set; }
            public int LUID { get; set; }
            public string ItemCode { get; set; }
            public string ItemDescription { get; set; }
            public string BatchNumber { get; set; }
        }

        public static class IDs
        {
            /// <summary>
            /// Same code under which the program in AddUpdateData registers this type.
            /// </summary>
            public const string ExtCode = "PRDRE-GR";
            public const string ExtParamWindowsPrinterName = "WPRNAME";
            public const string ExtParamReportKey = "REP_K";
        }

        /// <summary>
        /// Searches only the top level of inputPath, not subdirectories.
        /// </summary>
        public string[] GetFiles(string inputPath)
        {
            List<string> files = new List<string>();
            files.AddRange(Directory.GetFiles(inputPath, "*.csv"));
            return files.ToArray();
        }

        /// <summary>
        /// Import file
        /// </summary>
        public int ImportProductionReceipt(string filePath, SboConnection conn)
        {
            FileInfo fileInfo = new FileInfo(filePath);
            if (!fileInfo.Exists) throw new FensanixException(FensanixErrors.FileNotFound(s_log, filePath));

            // Swaps the last three characters for "SEM", so "in/a.csv" becomes "in/a.SEM"; assumes
            // a three-character extension, as GetFiles' pattern supplies.
            string filePathSEM = filePath.Substring(0, filePath.Length - 3) + "SEM";
            FileInfo fileInfoSEM = new FileInfo(filePathSEM);
            // The SEM file acts as a signal that the CSV is ready; without it the CSV is skipped
            // with an info log rather than an error.
            if (!fileInfoSEM.Exists)
            {
                s_log.Info(string.Format("SEM-file not found, skipping CSV-file {0}", filePath));
                return -1;
            }

            using (TextReader tr = new StreamReader(filePath))
            {
                // Loads the cached extension parameters before the file contents are processed.
                GetParams(conn);
                var csvPO = tr.ReadLine();
                int po;
                // An empty file makes ReadLine return null, which TryParse rejects, so it also
                // ends in this exception.
                if (!Int32.TryParse(csvPO, out po)) throw new FensanixException("The production order number is not numeric.");

                int poDocEntry = -1;
                string itemCode = null;
                string itemName = null;

                // The query is built from the order number and the connection's culture and must
                // return DocEntry, ItemCode and ItemName columns.
                string query = SboCommands.GetProductionOrderInfo(po, conn.DbCultureInfo);
                using (var rs = SboRecordsetHelper.RunQuery(s_log, query, conn))
                {
                    // No row means no such production order, which aborts the import.
                    if (rs.EoF) throw new FensanixException(string.Format("The production order number {0} is not known.", po));

                    poDocEntry = rs.GetTypedValue<int>("DocEntry");
                    itemCode = rs.GetTypedValue<string>("ItemCode");
                    itemName = rs.GetTypedValue<string>("ItemName");
                }

                var poProv = new TordeniaProductionOrderProvider(conn);
                // Only BatchNumber from this result is used further.
                GeneratedBatchAndBestBeforeDateInfo batch = poProv.GetBatchAndBestBeforeDate(poDocEntry);

                var luidProv = new TordeniaLogisticUnitIDProvider(conn);
                string sscc;
                int luid = luidProv.GenerateNewLogisticUnitSSCC(null, out sscc);

                var exportData = new SboProductionReceiptExportData
                {
                    DocEntry = poDocEntry,
                    ItemCode = itemCode,
                    ItemDescription = itemName,
                    SSCC = sscc,
                    LUID = luid,
                    BatchNumber = batch.BatchNumber
                };

                // The input SEM is deleted only after both output files are written, so the same
                // CSV is skipped on later runs; if export throws, the SEM stays and the CSV
                // remains eligible.
                if (ExportDataAsCSV(exportData, conn, filePathSEM)) 
                    fileInfoSEM.Delete();
            }

            return -1;
        }

        /// <summary>
        /// Used for both output writers; with Encoding.UTF8, StreamWriter writes a byte order mark
        /// at the start of each new file.
        /// </summary>
        public Encoding Encoding = Encoding.UTF8;

        private bool ExportDataAsCSV(SboProductionReceiptExportData exportData, TordeniaDbConnection conn, string inputSemFilePath)
        {
            try
            {
                TordeniaConfigProvider configProv = new TordeniaConfigProvider(conn);
                // The date-time part is the fourth token after splitting the signal-file name on
                // underscores and dots, e.g. "OF_IN_5_20240101.SEM" gives "20240101".
                string inputFileDateTime = Path.GetFileName(inputSemFilePath).Split(Defs.Underscore, '.')[3];

                // The output directory comes from config key "IM_O_PTH", whose ConvertorCode picks
                // the convertor that turns the stored string into the path.
                TordeniaConfig outputIntConfigValue = configProv.GetBO("IM_O_PTH");
                // get convertor
                TordeniaConvertorProvider convProvider = new TordeniaConvertorProvider(conn);
                var outputConvertor = convProvider.GetConvertor(outputIntConfigValue.ConvertorCode);
                string outputIntFilePath = Convert.ToString(outputConvertor.ConvertStringToObject(outputIntConfigValue.ConfigValue));

                // With DocEntry 42 and name token "T", the files become "OF_OUT_42_T.CSV" and
                // "OF_OUT_42_T.SEM".
                string csvFileFullPath = Path.Combine(outputIntFilePath, string.Format(Defs.CSVFileNameFormat, exportData.DocEntry, inputFileDateTime));
                string semFilePath = Path.Combine(outputIntFilePath, string.Format(Defs.SEMFileNameFormat, exportData.DocEntry, inputFileDateTime));

                StringBuilder csvRowData = new StringBuilder();
                IFormatProvider culture = null;
                // Every field, the last included, is followed by ';', giving one row like
                // "42;A100;Widget;S1;B7;" with no line break; a null field throws here and is
                // wrapped by the catch below.
                csvRowData.Append(exportData.DocEntry.ToString(culture));
                csvRowData.Append(Defs.Delimiter);
                csvRowData.Append(exportData.ItemCode.ToString(culture));
                csvRowData.Append(Defs.Delimiter);
                csvRowData.Append(exportData.ItemDescription.ToString(culture));
                csvRowData.Append(Defs.Delimiter);
                csvRowData.Append(exportData.SSCC.ToString(culture));
                csvRowData.Append(Defs.Delimiter);
                csvRowData.Append(exportData.BatchNumber.ToString(culture));
                csvRowData.Append(Defs.Delimiter);

                // false overwrites any existing file of the same name.
                using (var file = new StreamWriter(csvFileFullPath, false, Encoding))
                {
                    file.Write(csvRowData);
                }

                using (var file = new StreamWriter(semFilePath, false, Encoding))
                {
                    file.Write(csvRowData);
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing config entry, a bad split token or an IO error,
                // surfaces as FensanixException with the original as inner exception.
                throw new FensanixException("The export of the CSV file has failed", ex);
            }
        }
        /// <summary>
        /// Values are cached in static fields and reloaded only while the printer name is null or
        /// empty, so an empty stored name means the parameters are queried on every import.
        /// </summary>
        private static void GetParams(TordeniaDbConnection conn)
        {
            if (string.IsNullOrEmpty(s_windowsPrinterName))
            {
                //Get the value of all External parameters of the report extension.
                var paramProv = new TordeniaParameterValueProvider(conn);
                var dicResult = paramProv.GetParameterValuesAsDictionary("ISBOPRDR", true, true);

                s_windowsPrinterName = TordeniaParameterValueProvider.GetParameterValue<string>(dicResult, IDs.ExtParamWindowsPrinterName);
                s_reportKey = TordeniaParameterValueProvider.GetParameterValue<int>(dicResult, IDs.ExtParamReportKey);
            }
        }
    }
}
