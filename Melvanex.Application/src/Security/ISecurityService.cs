/*
 * Permission checks by Activity. The CanDo pair returns nothing, and the TryCanDo pair answers
 * with a bool. Each pair also has a form that takes a target object, which must be a class
 * implementing IBrokerSpecific. GetAllowedUIActivities lists the UI activities permitted.
 */
using System.Collections.Generic;
using System.Security.Claims;
using System.Web;
using Melvanex.Application.DTO.ClientAgg;
using Melvanex.Domain.Aggregates;
using Melvanex.Domain.Aggregates.AssetAgg;
using Melvanex.Domain.Aggregates.ClientAgg;
using Melvanex.Domain.Aggregates.ContractAgg;
using Melvanex.Domain.Aggregates.DealAgg;
using Melvanex.Domain.Aggregates.UserAgg;

namespace Melvanex.Application.Security
{
    public interface ISecurityService
    {
        void CanDo(Activity activity);
        void CanDo<T>(Activity activity, T target) where T : class, IBrokerSpecific;

        bool TryCanDo(Activity activity);
        bool TryCanDo<T>(Activity activity, T target) where T : class, IBrokerSpecific;

        IEnumerable<UIActivity> GetAllowedUIActivities();
    }
}
