// Stand-in for the warehouse add-on: the contract of a production issue interface extension (ISBOPRDI).
using Fensanix.Foundation.Data.Sbo;

namespace Fensanix.Sbo.Garratec.Data.Extensions.Interfacing
{
    public interface ISboProductionIssueInterface
    {
        /// <summary>
        /// True when the extension finds its files itself: it is then called once, without a file.
        /// </summary>
        bool CustomFileProcessing { get; }

        /// <summary>
        /// The files in the input folder that the extension imports.
        /// </summary>
        string[] GetFiles(string inputPath);

        int ImportProductionIssue(string filePath, SboConnection conn, ISboProductionIssueInterfaceImportState callback);
    }
}
