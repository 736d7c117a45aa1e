/*
 * Hooks this add-on into the SBO host: initialization runs the base setup first, then the
 * permission, menu-action, master-data and form steps in that fixed order, and menu building is
 * handed on to the base class.
 */
#region using Directives

using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.SboGui;

using SAPbouiCOM;
using System.Transactions;

#endregion using Directives
namespace Fensanix.Sbo.Garratec.PriteDor.AddOnPlugin {

    public class TordeniaPriteDorAddOnPlugin : SboAddOnPlugin {

        public TordeniaPriteDorAddOnPlugin(SboAddOn addOn) : base(addOn) { }

        public override void InitializePlugin() {
            base.InitializePlugin();

            AddUpdateUserPermissions();
            RegisterMenuItemEventActions();
            LoadMasterData();
            RegisterForms();
        }

        private void RegisterForms() {
        }

        private void LoadMasterData() {
        }

        private void AddUpdateUserPermissions() {
            // The scope comes from TordeniaDbConnection; calling Complete before disposal lets the
            // transaction commit, whereas disposing without it rolls the work back.
            using (TransactionScope scope = TordeniaDbConnection.GetNewTransactionScope()) {
                scope.Complete();
            }
        }

        private void RegisterMenuItemEventActions() {
        }

        #region Methods overriden from base class

        /// <summary>
        /// Marks this override as not CLS-compliant, which compilers checking CLS compliance
        /// require for members exposing such interop parameter types.
        /// </summary>
        [System.CLSCompliant(false)]
        public override void AddMenuItems(Application application, MenuItem rootMenuItem, MenuItem addOnMenuItem) {
            base.AddMenuItems(application, rootMenuItem, addOnMenuItem);
        }

        public override void OnItemEvent(ApplicationItemEventArgs e) {
        }
        #endregion Methods overriden from base class
    }
}
