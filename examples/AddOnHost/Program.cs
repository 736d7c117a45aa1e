using System;
using Fensanix.Foundation.Diagnostics;
using Fensanix.Foundation.SboGui;
using SAPbouiCOM;

namespace AddOnHost
{
    /// <summary>
    /// Starts the PriteDor add-on as SAP Business One would: connects the add-on to the running
    /// client (the stand-in Application), runs the plug-in, prints the menus built and passes the
    /// plug-in an item event.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            LogProvider.SetConsoleAppender("I");
            var application = new Application();
            var addOn = new SboAddOn(application, "PRITEDOR", "PriteDor");
            string pluginType = args.Length > 0 ? args[0] : "Fensanix.Sbo.Garratec.PriteDor.AddOnPlugin.TordeniaPriteDorAddOnPlugin, Fensanix.Sbo.Garratec.PriteDor.AddOnPlugin";
            SboAddOnPlugin plugin = addOn.RunPlugin(Type.GetType(pluginType, true));
            Console.WriteLine("Plug-in {0} is running. Menus:", plugin.GetType().FullName);
            Print(application.Menus, "  ");

            bool bubble = application.RaiseItemEvent("F_1", new ItemEvent { FormTypeEx = "65211", ItemUID = "1", EventType = "ItemPressed" });
            Console.WriteLine("Item event handed to the plug-in; SAP goes on with its own handling: {0}", bubble);
        }

        private static void Print(Menus menus, string indent)
        {
            foreach (MenuItem item in menus)
            {
                Console.WriteLine("{0}{1} ({2})", indent, item.String, item.UID);
                Print(item.SubMenus, indent + "  ");
            }
        }
    }
}
