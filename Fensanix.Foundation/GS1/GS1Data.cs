namespace Fensanix.Foundation.GS1
{
    /// <summary>
    /// The GS1 application identifier values read from a barcode.
    /// </summary>
    public class GS1Data
    {
        /// <summary>
        /// AI 01.
        /// </summary>
        public string GTIN { get; set; }

        /// <summary>
        /// AI 10.
        /// </summary>
        public string LotNumber { get; set; }
    }
}
