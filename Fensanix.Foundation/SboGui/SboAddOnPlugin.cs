using System;
using SAPbouiCOM;

namespace Fensanix.Foundation.SboGui
{
    /// <summary>
    /// A plug-in that an add-on runs: initialised first, then asked for its menu items, then
    /// handed the item events.
    /// </summary>
    public abstract class SboAddOnPlugin
    {
        protected SboAddOnPlugin(SboAddOn addOn)
        {
            AddOn = addOn;
        }

        public SboAddOn AddOn { get; private set; }

        public virtual void InitializePlugin()
        {
        }

        [CLSCompliant(false)]
        public virtual void AddMenuItems(Application application, MenuItem rootMenuItem, MenuItem addOnMenuItem)
        {
        }

        public virtual void OnItemEvent(ApplicationItemEventArgs e)
        {
        }
    }
}
