// Stand-in for the warehouse add-on: the contract of a production receipt interface extension (ISBOPRDR).
using Fensanix.Foundation.Data.Sbo;

namespace Fensanix.Sbo.Garratec.Data.Extensions.Interfacing
{
    public interface ISboProductionReceiptInterface
    {
        /// <summary>
        /// The files in the input folder that the extension imports.
        /// </summary>
        string[] GetFiles(string inputPath);

        int ImportProductionReceipt(string filePath, SboConnection conn);
    }
}
