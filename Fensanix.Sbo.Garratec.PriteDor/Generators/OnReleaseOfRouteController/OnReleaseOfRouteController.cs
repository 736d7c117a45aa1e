/*
 * Ships the picklists of one route, provided the route is still open, not canceled and fully
 * packed. It checks the route with the GetPackedRoute query and then loads the route's packed
 * picklists with GetPackedPickListsForRoute. It groups the picklists by ShippingID and ships each
 * group in its own transaction scope. Failures are gathered into one message, and that message is
 * raised only after every group has been tried.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Transactions;
using Fensanix.Foundation;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.Sbo.BusinessObjects;
using Fensanix.Foundation.Data.Sbo.Providers;
using Fensanix.Foundation.Data.Sbo.Utilities;
using Fensanix.Foundation.Diagnostics;
using Fensanix.Sbo.Garratec.Data.Generators.OnReleaseOfRouteController;
using Fensanix.Sbo.Garratec.Data.Providers;

namespace Fensanix.Sbo.Garratec.PriteDor.Generators.OnReleaseOfRouteController {
	public class OnReleaseOfRouteController : SboProvider, IOnReleaseOfRouteController {
		public static class IDs {
			public const String ExtCode = @"RELRO-GR";
		}

		private static readonly ILog s_log = LogProvider.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		#region Constructors
		public OnReleaseOfRouteController() { }
		public OnReleaseOfRouteController(SboConnection conn) { Connection = conn; }
		#endregion

		/// <summary>
		/// Returns "The items are shipped." once any group commits. Throws FensanixException if at
		/// least one group failed, even when other groups were already shipped and committed.
		/// </summary>
		public String PerformActions(Dictionary<String, TordeniaParameterValue> parameters, Int32 routeDocKey) {
			String message = "No items where shipped.";
			String outError = "";
			// Passing false selects the strict route query, which rejects routes that still have
			// unpacked picklists or open proposals without an open picklist.
			String query = SboCommands.GetPackedRoute(routeDocKey, false, Connection.DbCultureInfo);

			using (var rs = SboRecordsetHelper.RunQuery(s_log, query, Connection)) {
				if(!rs.EoF) {
					query = SboCommands.GetPackedPickListsForRoute(routeDocKey, Connection.DbCultureInfo);

					// Example: rows (ShippingID 7, DocEntry 100), (7, 101) and (9, 102) give the
					// groups 7 → [100, 101] and 9 → [102], so two separate shipments are made.
					Dictionary<Int32, Collection<Int32>> pickListsForSelectedRoute = new Dictionary<Int32, Collection<Int32>>();

					using (var rsPL = SboRecordsetHelper.RunQuery(s_log, query, Connection)) {
						while (!rsPL.EoF) {
							Collection<Int32> pickListEntries = new Collection<Int32>();

							var shippingId = rsPL.GetTypedValue<Int32>("ShippingID");

							if (!pickListsForSelectedRoute.ContainsKey(shippingId)) {
								pickListEntries.Add(rsPL.GetTypedValue<Int32>("DocEntry"));
								pickListsForSelectedRoute.Add(shippingId, pickListEntries);
							} else {
								pickListsForSelectedRoute[shippingId].Add(rsPL.GetTypedValue<Int32>("DocEntry"));
							}

							rsPL.MoveNext();
						}
					}

					// Ship the groups of picklists
					if (pickListsForSelectedRoute.Count > 0) {
						foreach (var pickListsKey in pickListsForSelectedRoute.Keys) {
							try {
								Collection<Int32> pickListsToShip = pickListsForSelectedRoute[pickListsKey];

								// A new scope per group means a failed group rolls back only its
								// own shipment. Groups that already completed stay committed.
								using (TransactionScope scope = TordeniaDbConnection.GetNewTransactionScope()) {
									SboConnection.EnlistTransaction(Transaction.Current);

									var deliveryProvider = new TordeniaSalesDeliveryNoteProvider(SboConnection);									
									deliveryProvider.ShipAllItemsForPickList(pickListsToShip, (Dictionary<String, Object>)null, (DateTime?)null);
									
									message = "The items are shipped.";

									// Without Complete the scope rolls back on dispose, so the
									// message set just above would not match what was saved.
									scope.Complete();
								}
							} catch (Exception ex) {
								s_log.Error("", ex);
								outError += String.Format("Error shipping picklists for ID {0}: {1} \r\n", pickListsKey, ex.Message);
							}
						}

					}
				}
			}
			if (!String.IsNullOrEmpty(outError)) {
				throw new FensanixException(outError);
			}

			return message;
		}
	}
}
