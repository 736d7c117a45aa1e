// Stand-in for the SAP Business One UI API: what happened on an item of a form.
namespace SAPbouiCOM
{
    public class ItemEvent
    {
        public string FormTypeEx { get; set; }

        public string ItemUID { get; set; }

        public string EventType { get; set; }

        public bool BeforeAction { get; set; }
    }
}
