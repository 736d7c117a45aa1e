/*
 * Checks that an add-on running the PriteDor plug-in initializes it, then adds its menu, then
 * passes it item events, in that order. It uses a subclass that records each call only after the
 * base plug-in has handled it.
 */
using System.Collections.Generic;
using Fensanix.Foundation.SboGui;
using Fensanix.Sbo.Garratec.PriteDor.AddOnPlugin;
using SAPbouiCOM;
using Xunit;

namespace Enterprise.Tests.AddOn
{
    public class PluginTests
    {
        /// <summary>
        /// The PriteDor plug-in, watched where the add-on calls it.
        /// </summary>
        public class WatchedPlugin : TordeniaPriteDorAddOnPlugin
        {
            public readonly List<string> Calls = new List<string>();

            public WatchedPlugin(SboAddOn addOn) : base(addOn) { }

            public override void InitializePlugin()
            {
                base.InitializePlugin();
                Calls.Add("init");
            }

            public override void AddMenuItems(Application application, MenuItem rootMenuItem, MenuItem addOnMenuItem)
            {
                base.AddMenuItems(application, rootMenuItem, addOnMenuItem);
                Calls.Add("menu " + rootMenuItem.UID + "/" + addOnMenuItem.UID);
            }

            public override void OnItemEvent(ApplicationItemEventArgs e)
            {
                base.OnItemEvent(e);
                Calls.Add("event " + e.FormUID + " " + e.ItemEvent.ItemUID);
            }
        }

        [Fact]
        public void AddOnInitialisesThePluginAddsItsMenuAndHandsItItemEvents()
        {
            var application = new Application();
            var addOn = new SboAddOn(application, "PRITEDOR", "PriteDor");
            // Only the plug-in's type is handed to the add-on; the returned object is cast back so
            // its recorded calls can be read.
            var plugin = (WatchedPlugin)addOn.RunPlugin(typeof(WatchedPlugin));

            Assert.True(application.RaiseItemEvent("F_1", new ItemEvent { ItemUID = "1" }));
            // The menu entry joins the root menu UID Modules and the add-on UID PRITEDOR given to
            // SboAddOn. The next assert checks that this sub-menu's caption is the add-on name.
            Assert.Equal(new[] { "init", "menu Modules/PRITEDOR", "event F_1 1" }, plugin.Calls);
            Assert.Equal("PriteDor", application.Menus.Item("Modules").SubMenus.Item("PRITEDOR").String);
        }
    }
}
