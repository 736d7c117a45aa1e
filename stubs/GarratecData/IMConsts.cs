// Stand-in for the warehouse add-on: the table, column and configuration codes its interfaces use.
namespace Fensanix.Foundation.SlimScreen.Interfaces.Definitions
{
    public static class IMConsts
    {
        public const string TAB_TORDENIA_OSPL = "TORDENIA_OSPL";
        public const string COL_CODE = "Code";
        public const string COL_OUTPUT_LOCATION_CODE = "OutputLocationCode";
        public const string COL_U_TORDENIA_PLCD = "U_TORDENIA_PLCD";
        /// <summary>
        /// Configuration code of the interfaces' output folder.
        /// </summary>
        public const string CODE_IM_O_PTH = "IM_O_PTH";
    }
}
