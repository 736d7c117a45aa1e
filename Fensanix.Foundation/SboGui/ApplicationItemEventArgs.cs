using System;
using SAPbouiCOM;

namespace Fensanix.Foundation.SboGui
{
    /// <summary>
    /// An item event of SAP Business One as the add-on hands it to its plug-in; clearing
    /// BubbleEvent stops SAP's own handling.
    /// </summary>
    public class ApplicationItemEventArgs : EventArgs
    {
        public ApplicationItemEventArgs(string formUID, ItemEvent itemEvent)
        {
            FormUID = formUID;
            ItemEvent = itemEvent;
            BubbleEvent = true;
        }

        public string FormUID { get; private set; }

        [CLSCompliant(false)]
        public ItemEvent ItemEvent { get; private set; }

        public bool BubbleEvent { get; set; }
    }
}
