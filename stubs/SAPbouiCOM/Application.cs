// Stand-in for the SAP Business One UI API: the running client with its menus and item events.
namespace SAPbouiCOM
{
    /// <summary>
    /// Raised for an event on an item of a form; setting bubbleEvent to false stops the client's
    /// own handling.
    /// </summary>
    public delegate void ItemEventHandler(string formUID, ItemEvent pVal, ref bool bubbleEvent);

    public class Application
    {
        /// <summary>
        /// The client's main menu holds the Modules menu, under which add-ons put theirs.
        /// </summary>
        public Application()
        {
            Menus = new Menus();
            Menus.Add("Modules", "Modules");
        }

        public Menus Menus { get; private set; }

        public event ItemEventHandler ItemEvent;

        /// <summary>
        /// What the client does when a user acts on an item: it tells every listener; the result
        /// says whether the client goes on with its own handling.
        /// </summary>
        public bool RaiseItemEvent(string formUID, ItemEvent pVal)
        {
            bool bubbleEvent = true;
            if (ItemEvent != null) ItemEvent(formUID, pVal, ref bubbleEvent);
            return bubbleEvent;
        }
    }
}
