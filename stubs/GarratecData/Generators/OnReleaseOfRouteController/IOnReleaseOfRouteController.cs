// Stand-in for the warehouse add-on: the contract of the extension run when a route is released (RR_C).
using System.Collections.Generic;
using Fensanix.Foundation.Data.Sbo.BusinessObjects;

namespace Fensanix.Sbo.Garratec.Data.Generators.OnReleaseOfRouteController
{
    public interface IOnReleaseOfRouteController
    {
        /// <summary>
        /// Acts on the released route (TORDENIA_RTHE.DocEntry) and returns the message shown to the user.
        /// </summary>
        string PerformActions(Dictionary<string, TordeniaParameterValue> parameters, int routeDocKey);
    }
}
