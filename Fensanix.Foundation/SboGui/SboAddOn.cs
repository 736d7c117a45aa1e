using System;
using Fensanix.Foundation.Diagnostics;
using SAPbouiCOM;

namespace Fensanix.Foundation.SboGui
{
    /// <summary>
    /// An add-on connected to the running SAP Business One client: it runs a plug-in inside it,
    /// with its own menu under the Modules menu.
    /// </summary>
    public class SboAddOn
    {
        private static readonly ILog s_log = LogProvider.GetLogger(typeof(SboAddOn));
        public const string ModulesMenuUID = "Modules";

        [CLSCompliant(false)]
        public SboAddOn(Application application, string menuUID, string menuCaption)
        {
            Application = application;
            MenuUID = menuUID;
            MenuCaption = menuCaption;
        }

        [CLSCompliant(false)]
        public Application Application { get; private set; }

        public string MenuUID { get; private set; }

        public string MenuCaption { get; private set; }

        public SboAddOnPlugin Plugin { get; private set; }

        /// <summary>
        /// Creates the plug-in of the type (its constructor takes the add-on), initialises it,
        /// creates the add-on's menu and lets the plug-in add its items, then hands it SAP's
        /// item events.
        /// </summary>
        public SboAddOnPlugin RunPlugin(Type pluginType)
        {
            Plugin = (SboAddOnPlugin)Activator.CreateInstance(pluginType, this);
            s_log.InfoFormat("Initialising plug-in {0}", pluginType.FullName);
            Plugin.InitializePlugin();

            MenuItem rootMenuItem = Application.Menus.Item(ModulesMenuUID);
            MenuItem addOnMenuItem = rootMenuItem.SubMenus.Item(MenuUID) ?? rootMenuItem.SubMenus.Add(MenuUID, MenuCaption);
            Plugin.AddMenuItems(Application, rootMenuItem, addOnMenuItem);

            Application.ItemEvent += OnItemEvent;
            return Plugin;
        }

        private void OnItemEvent(string formUID, ItemEvent pVal, ref bool bubbleEvent)
        {
            var args = new ApplicationItemEventArgs(formUID, pVal);
            Plugin.OnItemEvent(args);
            bubbleEvent = args.BubbleEvent;
        }
    }
}
