/*
 * Declares a fixed list of UI activities, each a UIActivity identified by a constant GUID, and
 * three sets that group them, named for administrators, users and asset managers. Static fields
 * are initialised in the order they are written. This order means every activity exists before any
 * set that refers to it is built, and UserSet is complete before AssetManagerSet copies it. Moving
 * a set above the activities it lists would fill that set with nulls.
 */
using System;
using System.Collections.Generic;

namespace Melvanex.Application.Security
{
    public static class UIActivities
    {
        /// <summary>
        /// Each GUID is parsed from a literal, so an activity keeps the same identity on every run.
        /// A malformed literal would make Guid.Parse throw during type initialisation, and then
        /// every later access to UIActivities would fail.
        /// </summary>
        public static UIActivity Authenticated = new UIActivity(Guid.Parse("B5D0DE74-5A23-4B15-98EC-2CD44348F4E3"));

        public static UIActivity HomeView = new UIActivity(Guid.Parse("390E3425-970F-4DDF-9ED1-CC39B1F30E50"));
        public static UIActivity UsersView = new UIActivity(Guid.Parse("7A1781A1-E26A-4993-8BC5-09EFAF9D5DE8"));
        public static UIActivity BrokersView = new UIActivity(Guid.Parse("58B4A88A-6728-4DA3-9F3D-0546ABDB4560"));
        public static UIActivity AssetsView = new UIActivity(Guid.Parse("D8D389D1-F92A-40A8-ABE5-CC3639D3CFD6"));
        public static UIActivity AssetsManage = new UIActivity(Guid.Parse("AD46C0DF-7009-4EA3-91F6-01C4133FD38C"));
        public static UIActivity BrokersManage = new UIActivity(Guid.Parse("934871FF-A6DE-4B2C-B863-A378A4A414C8"));
        public static UIActivity ClientsManage = new UIActivity(Guid.Parse("D00F82C9-A412-4010-833A-F78F0DFD10DD"));
        public static UIActivity MarketsManage = new UIActivity(Guid.Parse("EC030392-3F90-41ED-B2C0-1DB68E8D330B"));
        public static UIActivity DashboardView = new UIActivity(Guid.Parse("F9A0998B-6192-4A7A-92A0-A4215653D552"));
        public static UIActivity AddHeaderMenu = new UIActivity(Guid.Parse("D89B9CC5-74E9-4422-8C97-CE7AEE6641B5"));
        public static UIActivity AddDealMenuItem = new UIActivity(Guid.Parse("525D35DC-3468-45E7-ACD6-75D08E98B59B"));
        public static UIActivity AddTenantMenuItem = new UIActivity(Guid.Parse("C7426353-ACC9-42C3-8F09-1CF420401873"));
        public static UIActivity AddUnitMenuItem = new UIActivity(Guid.Parse("877CA21B-D3A6-467F-8FB4-C51AA4060420"));
        public static UIActivity AddAssetMenuItem = new UIActivity(Guid.Parse("7D88C1A7-B5D5-4DD7-9B0C-14D54AAE1D9F"));
        public static UIActivity AddUserMenuItem = new UIActivity(Guid.Parse("DDFE22FE-407A-41E1-B632-64822A5F572A"));
        public static UIActivity AddBrokerMenuItem = new UIActivity(Guid.Parse("6DE0562C-869B-41A0-957A-E3456B650BD6"));
        public static UIActivity GlobalSpacesView = new UIActivity(Guid.Parse("FDC3067A-800A-40DE-8649-36A0147A47AE"));
        public static UIActivity GlobalTenantsView = new UIActivity(Guid.Parse("D085962C-C7C5-4112-B3B1-0352746700C4"));
        public static UIActivity GlobalDealsView = new UIActivity(Guid.Parse("E72F23AA-0CF3-44CE-87BA-6E824E52EB7D"));
        public static UIActivity AreaPorfolio = new UIActivity(Guid.Parse("E7A3E647-E359-41E0-9503-AD2244D1084F"));
        public static UIActivity AreaMarketplace = new UIActivity(Guid.Parse("B42B1047-E75D-4D24-BC0C-8CEF14BB0608"));
        /// <summary>
        /// AreaCompetetiveInsights and the two CompetetiveInsights activities below it belong to
        /// none of the three sets in this class.
        /// </summary>
        public static UIActivity AreaCompetetiveInsights = new UIActivity(Guid.Parse("38827724-AFA8-420D-AFB4-02CAFBB8FB9C"));
        public static UIActivity MarketplaceDashboard = new UIActivity(Guid.Parse("6C44468E-5FB7-46F2-B3A2-4851C6B13994"));
        public static UIActivity MarketplaceUnits = new UIActivity(Guid.Parse("27E430DD-16ED-44A9-B289-DFCD07636DA0"));
        public static UIActivity MarketplaceDeals = new UIActivity(Guid.Parse("35BC64A4-D393-47C4-84BF-B7F5F1E80141"));
        public static UIActivity MarketplaceClients = new UIActivity(Guid.Parse("7815D5EC-A624-4657-9CB4-EF7C3BEEFBB0"));
        public static UIActivity CompetetiveInsightsCompetitions = new UIActivity(Guid.Parse("91CD8B67-7F11-48A1-A3E7-DDECC4AFA57C"));
        public static UIActivity CompetetiveInsightsBuildings = new UIActivity(Guid.Parse("98A4E4B5-6CA0-4435-B15A-063F3F570A1F"));

        /// <summary>
        /// Holds 15 activities, including the broker, user and market management entries that
        /// UserSet lacks. Membership tests on these sets depend on how Activity implements Equals
        /// and GetHashCode.
        /// </summary>
        public static HashSet<UIActivity> AdminSet = new HashSet<UIActivity>
            {
                Authenticated,
                HomeView,
                BrokersView,
                BrokersManage,
                UsersView,
                AssetsView,
                AssetsManage,
                MarketsManage,
                DashboardView,
                GlobalSpacesView,
                GlobalTenantsView,
                AddHeaderMenu,
                AddUserMenuItem,
                AddBrokerMenuItem,
                AddAssetMenuItem
            };
        
        /// <summary>
        /// Holds 16 activities. Unlike AdminSet, it includes the deal, marketplace, client and
        /// portfolio entries but no broker or user management.
        /// </summary>
        public static HashSet<UIActivity> UserSet = new HashSet<UIActivity>
            {
                Authenticated,
                HomeView,
                AssetsView,
                ClientsManage,
                DashboardView,
                AddHeaderMenu,
                AddDealMenuItem,
                GlobalSpacesView,
                GlobalTenantsView,
                GlobalDealsView,
                AreaPorfolio,
                AreaMarketplace,
                MarketplaceDashboard,
                MarketplaceUnits,
                MarketplaceDeals,
                MarketplaceClients,
            };
        /// <summary>
        /// Starts as a copy of UserSet, so later changes to UserSet do not reach it. AssetsView is
        /// already in the copy, so adding it again changes nothing. The three menu items bring the
        /// set to 19 entries.
        /// </summary>
        public static HashSet<UIActivity> AssetManagerSet = new HashSet<UIActivity>(UserSet)
            {
                AssetsView,
                AddTenantMenuItem,
                AddUnitMenuItem,
                AddAssetMenuItem,
            };
    }
    /// <summary>
    /// Adds only a constructor that passes the GUID on to Activity; identity and equality come from
    /// Activity.
    /// </summary>
    public class UIActivity : Activity
    {
        public UIActivity(Guid id) : base(id) { }

    }
}
