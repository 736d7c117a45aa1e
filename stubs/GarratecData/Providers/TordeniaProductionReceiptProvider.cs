// Stand-in for the warehouse add-on: runs the registered production receipt interface (ISBOPRDR).
using System;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.Sbo.Providers;
using Fensanix.Foundation.Diagnostics;
using Fensanix.Sbo.Garratec.Data.BusinessObjects;
using Fensanix.Sbo.Garratec.Data.Extensions.Interfacing;

namespace Fensanix.Sbo.Garratec.Data.Providers
{
    public class TordeniaProductionReceiptProvider : SboProvider
    {
        private static readonly ILog s_log = LogProvider.GetLogger(typeof(TordeniaProductionReceiptProvider));

        public TordeniaProductionReceiptProvider(SboConnection conn)
            : base(conn)
        {
        }

        /// <summary>
        /// Imports the given file, or each file the interface finds in the input folder (config
        /// IM_I_PTH); a failed file is logged and the next one goes on. Files stay where they are.
        /// </summary>
        public void ImportProductionReceipt(string filePath = null)
        {
            var receiptInterface = TordeniaExtensionLoader.Create<ISboProductionReceiptInterface>(Connection, "ISBOPRDR");
            string[] files = { filePath };
            if (filePath == null)
            {
                TordeniaConfig config = new TordeniaConfigProvider(Connection).GetBO("IM_I_PTH");
                string inputPath = Convert.ToString(new TordeniaConvertorProvider(Connection).GetConvertor(config.ConvertorCode).ConvertStringToObject(config.ConfigValue));
                files = receiptInterface.GetFiles(inputPath);
            }

            foreach (string file in files)
            {
                try
                {
                    s_log.InfoFormat("Importing production receipt {0}", file);
                    receiptInterface.ImportProductionReceipt(file, SboConnection);
                }
                catch (Exception ex)
                {
                    s_log.Error(string.Format("Import of production receipt {0} failed: {1}", file, ex.Message), ex);
                }
            }
        }
    }
}
