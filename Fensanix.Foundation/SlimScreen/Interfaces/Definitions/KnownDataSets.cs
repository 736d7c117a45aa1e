namespace Fensanix.Foundation.SlimScreen.Interfaces.Definitions
{
    /// <summary>
    /// A column of a known data set; its name is a plain identifier.
    /// </summary>
    public class DataSetColumn
    {
        public DataSetColumn(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    /// <summary>
    /// The data sets whose column names the screens and queries share.
    /// </summary>
    public static class KnownDataSets
    {
        public static class ProductDataSet
        {
            public static class Columns
            {
                public static readonly DataSetColumn PRODUCT_CODE = new DataSetColumn("ProductCode");
                public static readonly DataSetColumn PRODUCT_DESCRIPTION = new DataSetColumn("ProductDescription");
            }
        }
    }
}
