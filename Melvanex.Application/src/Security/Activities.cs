/*
 * Defines the fixed catalogue of permission activities, grouped by aggregate in nested static
 * classes, and the three role sets that SecurityService checks with HashSet.Contains. Activity
 * equality and hashing use only the Id, so each set matches any Activity whose Guid equals one of
 * its members. The sets are built once during static initialization from the nested-class fields,
 * and AssetManagerSet starts as a copy of UserSet with extra entries added.
 * SecurityService.TryCanDo refuses an activity that is in no set for the caller's role, so
 * declaring a new field has no effect on it until the field is also listed in a set.
 */
using System;
using System.Collections.Generic;

namespace Melvanex.Application.Security {
    public static class Activities {
        /// <summary>
        /// Activities granted to the Admin role. The three sets are independent lists, not a
        /// hierarchy: AdminSet does not include UserSet. For example, DealAgg.CreateDeal,
        /// DealAgg.UpdateDeal and DealAgg.GetDealTopsStats are in UserSet but not here, so TryCanDo
        /// returns false for them when the caller is an Admin. Activities with the same name in
        /// different groups, such as SpaceAgg.ListTypes and DealAgg.ListTypes, have different
        /// Guids, so each one must be listed separately.
        /// </summary>
        public static HashSet<Activity> AdminSet = new HashSet<Activity>() {
            BrokerAgg.CreateBroker, BrokerAgg.ListBrokers, BrokerAgg.ReadBroker, BrokerAgg.ArchiveBroker, BrokerAgg.UpdateBroker, BrokerAgg.ListAssets,

            UserAgg.CreateUser, UserAgg.EditUser, UserAgg.ListUsers, UserAgg.DeleteUser, UserAgg.ViewUser, UserAgg.RoleManagement, UserAgg.ChangePassword, UserAgg.SendUserInvitation, UserAgg.GetUserInvitations,
            RoleAgg.ListRoles,

            AssetAgg.CreateAsset, AssetAgg.ReadAsset, AssetAgg.ArchiveAsset, AssetAgg.UpdateAsset, AssetAgg.UpdateAssetImage, AssetAgg.ListAssetObjects, AssetAgg.ReadStackingPlan, AssetAgg.ListSpaces, AssetAgg.ReadRanges,

            AssetObjectAgg.CreateAssetObject, AssetObjectAgg.UpdateAssetObject, AssetObjectAgg.ArchiveAssetObject, AssetObjectAgg.ReadAssetObject, AssetObjectAgg.ListFloors,

            FloorAgg.CreateFloor, FloorAgg.DeleteFloor, FloorAgg.ListSpaces, FloorAgg.ReadFloor, FloorAgg.UpdateFloor,

            SpaceAgg.CreateSpace, SpaceAgg.ReadSpace, SpaceAgg.DeleteSpace, SpaceAgg.UpdateSpace, SpaceAgg.ListTypes, SpaceAgg.ArchiveSpace, SpaceAgg.RestoreSpace,

            ClientAgg.CreateClient, ClientAgg.ListClients, ClientAgg.ReadClient, ClientAgg.ArchiveClient, ClientAgg.UpdateClient,

            DealAgg.ListDeals, DealAgg.ReadDeal, DealAgg.ListTypes, DealAgg.ListStages, DealAgg.ListDeadReasons, DealAgg.ListDeadOutcomes, DealAgg.AddComment, DealAgg.ListComments, DealAgg.ReadComment,
            DealAgg.SetStage, DealAgg.GetDealViewingStats, DealAgg.GetDealStageStats, DealAgg.DeadDeal, DealAgg.GetActivityStats, DealAgg.GetLeadUsers,
            
            LocaleAgg.ReadLocales,

            RepresentativeAgg.ListRepresentatives, RepresentativeAgg.ReadRepresentative, RepresentativeAgg.CreateRepresentative, RepresentativeAgg.UpdateRepresentative, RepresentativeAgg.DeleteRepresentative,

            ContractAgg.ListContracts, ContractAgg.ReadContract, ContractAgg.AddComment, ContractAgg.ListComments, ContractAgg.ReadComment, ContractAgg.GetStats,

            MasterContractAgg.CreateContract, MasterContractAgg.UpdateContract, MasterContractAgg.DeleteContract, MasterContractAgg.ReadContract, MasterContractAgg.ArchiveContract, MasterContractAgg.UnArchiveContract, MasterContractAgg.ListRenewalStrategies,

            Administrative.ReadCacheStats,

            MarketAgg.CreateMarket, MarketAgg.UpdateMarket, MarketAgg.DeleteMarket, MarketAgg.ListMarkets, MarketAgg.ReadMarket,

            MarketPlaceAgg.ListClients, MarketPlaceAgg.ReadClient, MarketPlaceAgg.ListDeals, MarketPlaceAgg.ListSpaces, MarketPlaceAgg.ReadSpace,

            RolloverAgg.ReadStatistic,

            LandlordAgg.CreateLandlord, LandlordAgg.ListLandlords
        };

        /// <summary>
        /// Activities for the User role, and also the base of AssetManagerSet, so anything added
        /// here is granted to asset managers too. This field must stay declared above
        /// AssetManagerSet. Static field initializers run in text order, and a still-null UserSet
        /// would make the HashSet copy constructor throw ArgumentNullException. That exception
        /// would fail initialization of the whole Activities type.
        /// </summary>
        public static HashSet<Activity> UserSet = new HashSet<Activity>() {
            AssetAgg.ReadAsset, AssetAgg.ListAssetObjects, AssetAgg.ReadStackingPlan, AssetAgg.ListSpaces, AssetAgg.ReadRanges,

            AssetObjectAgg.ReadAssetObject, AssetObjectAgg.ListFloors,

            BrokerAgg.ListAssets,

            ClientAgg.CreateClient, ClientAgg.ListClients, ClientAgg.ReadClient, ClientAgg.ArchiveClient, ClientAgg.UpdateClient,

            FloorAgg.ListSpaces, FloorAgg.ReadFloor,

            SpaceAgg.ReadSpace, SpaceAgg.ListTypes,

            DealAgg.CreateDeal, DealAgg.UpdateDeal, DealAgg.DeleteDeal, DealAgg.ListDeals, DealAgg.ReadDeal, DealAgg.ListTypes, DealAgg.ListStages, DealAgg.ListDeadReasons, DealAgg.ListDeadOutcomes,
            DealAgg.DeleteOption, DealAgg.UpdateOptions, DealAgg.AddComment, DealAgg.ListComments, DealAgg.ReadComment, DealAgg.SetStage, DealAgg.GetDealViewingStats, DealAgg.GetDealStageStats,
            DealAgg.DeadDeal,DealAgg.GetDealTopsStats, DealAgg.GetActivityStats, DealAgg.GetLeadUsers,


            LocaleAgg.ReadLocales,

            RepresentativeAgg.ListRepresentatives, RepresentativeAgg.ReadRepresentative, RepresentativeAgg.CreateRepresentative, RepresentativeAgg.UpdateRepresentative,
            RepresentativeAgg.DeleteRepresentative,

            UserAgg.EditUser, UserAgg.ViewUser, UserAgg.ListUsers,

            RoleAgg.ListRoles,

            ContractAgg.ListContracts, ContractAgg.ReadContract, ContractAgg.AddComment, ContractAgg.ListComments, ContractAgg.ReadComment, ContractAgg.GetStats,

            MasterContractAgg.ReadContract, MasterContractAgg.UpdateContract, MasterContractAgg.ListRenewalStrategies,

            MarketAgg.ListMarkets,

            MarketPlaceAgg.ListClients, MarketPlaceAgg.ReadClient, MarketPlaceAgg.ListDeals, MarketPlaceAgg.ListSpaces, MarketPlaceAgg.ReadSpace,

            RolloverAgg.ReadStatistic,

            LandlordAgg.ListLandlords
        };

        /// <summary>
        /// Starts as a copy of UserSet, taken once at type initialization, and then adds the listed
        /// entries. Entries already in UserSet, such as the five MarketPlaceAgg activities,
        /// LandlordAgg.ListLandlords and UserAgg.ListUsers, make HashSet.Add return false without
        /// error. The result is UserSet plus eleven new activities: CreateAsset, UpdateAssetImage,
        /// four space writes, ContractAgg.UpdateContract, three master-contract writes and
        /// CreateLandlord. Changes made to UserSet after initialization are not reflected here.
        /// </summary>
        public static HashSet<Activity> AssetManagerSet = new HashSet<Activity>(UserSet) {
            AssetAgg.CreateAsset, AssetAgg.UpdateAssetImage,

            SpaceAgg.CreateSpace, SpaceAgg.UpdateSpace, SpaceAgg.ArchiveSpace, SpaceAgg.RestoreSpace,

            ContractAgg.UpdateContract,

            MasterContractAgg.CreateContract, MasterContractAgg.ArchiveContract, MasterContractAgg.UnArchiveContract,

            MarketPlaceAgg.ListClients, MarketPlaceAgg.ReadClient, MarketPlaceAgg.ListDeals, MarketPlaceAgg.ListSpaces, MarketPlaceAgg.ReadSpace,

            LandlordAgg.CreateLandlord, LandlordAgg.ListLandlords,

            UserAgg.ListUsers
        };

        /// <summary>
        /// Broker activities. AdminSet holds all six; UserSet, and through its copy
        /// AssetManagerSet, holds only ListAssets.
        /// </summary>
        public static class BrokerAgg {
            /// <summary>
            /// Each Guid literal is parsed during type initialization. A malformed literal throws
            /// FormatException, which surfaces as TypeInitializationException on first use of the
            /// class. The Guid is the activity's whole identity, so it must differ from every other
            /// activity's Guid, or Contains would treat the two as the same permission.
            /// </summary>
            public static Activity CreateBroker = new Activity(Guid.Parse("9CB7538A-8E3D-4A59-8E95-81CC620CF9B8"));
            public static Activity ListBrokers = new Activity(Guid.Parse("33168A83-B00F-4040-B78B-72A15A8AA1A8"));
            public static Activity ReadBroker = new Activity(Guid.Parse("F5C43863-BD67-45B8-8539-A6E337AEEEB4"));
            public static Activity ArchiveBroker = new Activity(Guid.Parse("E6F65359-2E18-4B88-BAE0-7828B22D386A"));
            public static Activity UpdateBroker = new Activity(Guid.Parse("ABFB0034-1E92-4C8E-83CA-08621C1601FE"));
            public static Activity ListAssets = new Activity(Guid.Parse("7E2B4C19-5A3D-4F8E-9B61-C40D7A2E8F53"));
        }

        /// <summary>
        /// AdminSet holds all nine. UserSet and AssetManagerSet hold only EditUser, ViewUser and
        /// ListUsers, so creating and deleting users, role management, password change and
        /// invitations stay with Admin.
        /// </summary>
        public static class UserAgg {
            public static Activity CreateUser = new Activity(Guid.Parse("315DFD28-085C-40DF-9C20-2E624CF0C72D"));
            public static Activity EditUser = new Activity(Guid.Parse("350AD02C-EDF5-42DE-AC8E-67A9ACA37FC1"));
            public static Activity ListUsers = new Activity(Guid.Parse("BEA5A4C1-B4A4-4423-9445-EF803731A151"));
            public static Activity DeleteUser = new Activity(Guid.Parse("3459A6C8-A548-4E8B-A670-A780534DA437"));
            public static Activity ViewUser = new Activity(Guid.Parse("15E633E4-0094-4134-AD5B-E27FDEBD25DD"));
            public static Activity RoleManagement = new Activity(Guid.Parse("D06F20F7-2A8F-4A0E-B7BB-221F963D3426"));
            public static Activity ChangePassword = new Activity(Guid.Parse("60FC0ADA-B690-4810-9869-3BF4411EAEB1"));
            public static Activity SendUserInvitation = new Activity(Guid.Parse("A73D8489-53C2-4AB5-A383-142DFE25D148"));
            public static Activity GetUserInvitations = new Activity(Guid.Parse("415E992D-6C81-4324-9865-B2AB82ECFB85"));
        }

        /// <summary>
        /// ListRoles is in AdminSet and in UserSet, so all three role sets contain it.
        /// </summary>
        public static class RoleAgg {
            public static Activity ListRoles = new Activity(Guid.Parse("BEE4D38B-D156-46A8-BF5E-D41FE40D68A4"));
        }

        /// <summary>
        /// AdminSet holds all nine. UserSet holds the five read and list activities, and
        /// AssetManagerSet adds CreateAsset and UpdateAssetImage. That leaves UpdateAsset and
        /// ArchiveAsset in AdminSet alone.
        /// </summary>
        public static class AssetAgg {
            public static Activity CreateAsset = new Activity(Guid.Parse("D3A86F14-2C5B-4E97-A1B0-6F8E3C92D475"));
            public static Activity ReadAsset = new Activity(Guid.Parse("4B91E7C2-8D06-4A3F-B5E8-1C72F09A6D38"));
            public static Activity ArchiveAsset = new Activity(Guid.Parse("A0C5D83E-61F7-4B29-8E4A-D9B3275C1F06"));
            public static Activity UpdateAsset = new Activity(Guid.Parse("58F2A6B1-C3E9-4D70-9F15-B8A46E2D0C97"));
            public static Activity UpdateAssetImage = new Activity(Guid.Parse("9F50932C-05BB-4D93-B17E-645EDD10C031"));
            public static Activity ReadStackingPlan = new Activity(Guid.Parse("264D5A15-67F7-4342-9593-53F1E0FB9DCB"));
            public static Activity ListAssetObjects = new Activity(Guid.Parse("6C642165-24B3-4320-8850-E49AF9D45E03"));
            public static Activity ListSpaces = new Activity(Guid.Parse("74F2BF01-B022-4981-8931-5DA10B24F891"));
            public static Activity ReadRanges = new Activity(Guid.Parse("69D1DB73-A4D2-4454-98BB-6F2D2B3B2F05"));
        }

        /// <summary>
        /// Create, update and archive are only in AdminSet; the other two sets hold ReadAssetObject
        /// and ListFloors.
        /// </summary>
        public static class AssetObjectAgg {
            public static Activity CreateAssetObject = new Activity(Guid.Parse("CA01EF5D-A86E-4C54-921B-0B9ACEBC7A5B"));
            public static Activity UpdateAssetObject = new Activity(Guid.Parse("C235242B-12EF-4039-91FC-12DA48C72376"));
            public static Activity ArchiveAssetObject = new Activity(Guid.Parse("9B1283C8-8616-48C8-9380-65E29ABE0BD5"));
            public static Activity ListFloors = new Activity(Guid.Parse("72C43380-8440-480C-A18D-ECEE02E32BEC"));
            public static Activity ReadAssetObject = new Activity(Guid.Parse("6224D265-0E8C-4090-8F89-E25F71CE00D6"));

        }

        /// <summary>
        /// Creating, updating and deleting floors is Admin-only, while UserSet and AssetManagerSet
        /// hold ListSpaces and ReadFloor. FloorAgg.ListSpaces has its own Guid, separate from
        /// AssetAgg.ListSpaces.
        /// </summary>
        public static class FloorAgg {
            public static Activity CreateFloor = new Activity(Guid.Parse("891A050F-CF34-46F4-94B0-DDBA86498062"));
            public static Activity UpdateFloor = new Activity(Guid.Parse("12A7065A-5F44-41B3-9EE9-35BB55A0F568"));
            public static Activity DeleteFloor = new Activity(Guid.Parse("0138D4AC-7B9B-42C1-8082-4DAB6C31C818"));
            public static Activity ListSpaces = new Activity(Guid.Parse("14655B78-06A0-4179-9A16-5C887A4C19FE"));
            public static Activity ReadFloor = new Activity(Guid.Parse("C9F41EF2-A501-4156-B0DF-D6C137F913E3"));
        }

        /// <summary>
        /// UserSet holds ReadSpace and ListTypes, and AssetManagerSet adds create, update, archive
        /// and restore. DeleteSpace is therefore the one space activity that only AdminSet
        /// contains.
        /// </summary>
        public static class SpaceAgg {
            public static Activity CreateSpace = new Activity(Guid.Parse("9C0702A2-F656-4798-B1DE-05816F572F06"));
            public static Activity ReadSpace = new Activity(Guid.Parse("490E8969-86B3-4232-8CA3-72D2AE634FFF"));
            public static Activity DeleteSpace = new Activity(Guid.Parse("656475A2-DD54-4A12-9DC5-2948504B6997"));
            public static Activity UpdateSpace = new Activity(Guid.Parse("027AB89F-D0E4-4A43-BF28-B9A64BD95853"));
            public static Activity ListTypes = new Activity(Guid.Parse("072A03B7-6ACE-4773-A4F1-62AD37D8BCC8"));
            public static Activity ArchiveSpace = new Activity(Guid.Parse("2D9FB9BA-9844-4400-A13C-44693C838B16"));
            public static Activity RestoreSpace = new Activity(Guid.Parse("D0F37251-F110-420C-8626-D2BCF9C22B7C"));
        }

        /// <summary>
        /// All five client activities are in AdminSet and UserSet, and so in every role's set.
        /// </summary>
        public static class ClientAgg {
            public static Activity CreateClient = new Activity(Guid.Parse("3664A6C7-8EB3-4028-8EB6-74A4A600B854"));
            public static Activity ListClients = new Activity(Guid.Parse("52F41AAF-D762-4AB7-99BF-4A0C3E84E17A"));
            public static Activity ReadClient = new Activity(Guid.Parse("05D2B7AA-EE91-4F88-AE66-B18521AF6416"));
            public static Activity ArchiveClient = new Activity(Guid.Parse("ECA62F60-F389-478C-8E8B-CB315E6D0D1B"));
            public static Activity UpdateClient = new Activity(Guid.Parse("6A3D2119-0B26-4867-9B9D-2CFCB840A8C2"));
        }

        /// <summary>
        /// UserSet holds all 21 deal activities. AdminSet holds 15 of them, lacking CreateDeal,
        /// UpdateDeal, DeleteDeal, DeleteOption, UpdateOptions and GetDealTopsStats.
        /// </summary>
        public static class DealAgg {
            public static Activity CreateDeal = new Activity(Guid.Parse("510DE1CD-4DD8-4F04-85BB-BE2F7EC271AB"));
            public static Activity ListDeals = new Activity(Guid.Parse("08342398-A3E7-4DF0-ADC3-665F1A535BD2"));
            public static Activity ReadDeal = new Activity(Guid.Parse("ED4DD4E1-297C-4E68-B04F-D335DF9D1E81"));
            public static Activity DeleteDeal = new Activity(Guid.Parse("A63F1F82-A29F-4402-91EB-38639C8D3FB6"));
            public static Activity UpdateDeal = new Activity(Guid.Parse("3588C458-45B2-404E-BA2C-43B30586FDBF"));
            public static Activity ListTypes = new Activity(Guid.Parse("0EB28A48-ABD4-4CF2-9E88-CC0F0E74F1D5"));
            public static Activity ListStages = new Activity(Guid.Parse("0E420238-327A-4A93-88EF-DEC31EBDED4F"));
            public static Activity ListDeadReasons = new Activity(Guid.Parse("526B088C-FD87-4DD5-919E-5EECBABBC72E"));
            public static Activity ListDeadOutcomes = new Activity(Guid.Parse("2E0F087D-E952-4FD3-B221-40AE3E305021"));
            public static Activity DeleteOption = new Activity(Guid.Parse("06E8DF72-9F82-48F4-877D-0DB070569554"));
            public static Activity UpdateOptions = new Activity(Guid.Parse("248CE567-F596-4863-96C8-A7200B55ED72"));
            public static Activity AddComment = new Activity(Guid.Parse("E2370CF9-E152-4318-87CC-41143954327A"));
            public static Activity ListComments = new Activity(Guid.Parse("1973812D-C531-41D9-A983-793548B92427"));
            public static Activity ReadComment = new Activity(Guid.Parse("0F9BA6D6-E827-474E-AF96-7856E14807B6"));
            public static Activity SetStage = new Activity(Guid.Parse("E016606D-B89A-426C-BE20-3E2B787CA395"));
            public static Activity GetDealViewingStats = new Activity(Guid.Parse("0BFC9C39-2C24-4F4B-A278-2EB7814B99AA"));
            public static Activity GetDealStageStats = new Activity(Guid.Parse("3250AA9B-75A0-4796-B884-88495DAD611F"));
            public static Activity DeadDeal = new Activity(Guid.Parse("B6ECFBD3-00CD-4E25-961B-1DA7A5299ED6"));
            public static Activity GetDealTopsStats = new Activity(Guid.Parse("6DFE937C-0D78-4616-8A8E-23F12E953C70"));
            public static Activity GetActivityStats = new Activity(Guid.Parse("E14EABBA-FBEB-40D9-A727-4D79BE0ACCA1"));
            public static Activity GetLeadUsers = new Activity(Guid.Parse("AA5DD9CF-EEC6-4A21-8153-7EF1B35FA0F9"));
        }

        /// <summary>
        /// AdminSet and UserSet hold the same six read, comment and stats activities.
        /// AssetManagerSet also has UpdateContract, which AdminSet does not contain.
        /// </summary>
        public static class ContractAgg {
            public static Activity CreateContract = new Activity(Guid.Parse("A85338E4-79C1-401C-A752-677EC46507B2"));
            public static Activity UpdateContract = new Activity(Guid.Parse("5B0C1CAD-80B2-4B98-9634-7A80D4A8E3C7"));
            public static Activity ReadContract = new Activity(Guid.Parse("C0DEDD19-5429-4B9F-8911-18236ED4DC81"));
            public static Activity ListContracts = new Activity(Guid.Parse("6E8674D3-04F1-4A6D-96F1-C61479348872"));
            public static Activity AddComment = new Activity(Guid.Parse("D1EBD111-ACD1-44D8-8522-2DBE9200260B"));
            public static Activity ListComments = new Activity(Guid.Parse("8A5DC507-728C-4AA6-A5DA-665A92C3A7F0"));
            public static Activity GetStats = new Activity(Guid.Parse("C4D0C243-3A15-4FA8-A99A-74BD378918A4"));
            public static Activity ReadComment = new Activity(Guid.Parse("E1806C20-A4C7-49BF-A783-11420F984AFA"));
        }

        /// <summary>
        /// Separate from ContractAgg: the names repeat but the Guids differ. AdminSet holds all
        /// seven, and UserSet holds ReadContract, UpdateContract and ListRenewalStrategies.
        /// AssetManagerSet adds create, archive and unarchive, so DeleteContract stays Admin-only.
        /// </summary>
        public static class MasterContractAgg {
            public static Activity CreateContract = new Activity(Guid.Parse("08D6834B-43C8-4F90-A647-C72815C62748"));
            public static Activity UpdateContract = new Activity(Guid.Parse("CB9DB4BC-2A80-4F80-9B42-EFDEB54C91FA"));
            public static Activity ReadContract = new Activity(Guid.Parse("1EF7309D-E00B-4060-88E3-53E9A6D3045D"));
            public static Activity DeleteContract = new Activity(Guid.Parse("44F64C6A-E02C-4F07-972F-9E40E6B0A383"));
            public static Activity ArchiveContract = new Activity(Guid.Parse("5277BB3F-F00A-4E4C-90AA-DCED4EA37A46"));
            public static Activity UnArchiveContract = new Activity(Guid.Parse("F72D4AC5-D494-40EA-B7F2-C110BA1E2906"));
            public static Activity ListRenewalStrategies = new Activity(Guid.Parse("37F5E2C5-110B-40D7-830F-E76D89F2BBF4"));
        }

        /// <summary>
        /// ReadLocales is in every role's set.
        /// </summary>
        public static class LocaleAgg {
            public static Activity ReadLocales = new Activity(Guid.Parse("B38A66A5-D83E-4E98-8B16-265AA9410147"));
        }

        /// <summary>
        /// AdminSet and UserSet both hold all five representative activities, deletion included.
        /// </summary>
        public static class RepresentativeAgg {
            public static Activity CreateRepresentative = new Activity(Guid.Parse("A9E1089C-E2E2-433D-9661-6C5A76FF5132"));
            public static Activity ListRepresentatives = new Activity(Guid.Parse("D1605196-FDD3-4448-95AB-8C159EC729B8"));
            public static Activity ReadRepresentative = new Activity(Guid.Parse("683887BF-C821-4002-8FAD-B28B3905B045"));
            public static Activity DeleteRepresentative = new Activity(Guid.Parse("712DBF36-B674-42E7-AEBE-E0F7471F1907"));
            public static Activity UpdateRepresentative = new Activity(Guid.Parse("29524A93-64BA-4101-A1F2-130DB5CDDF3E"));
        }

        /// <summary>
        /// ReadCacheStats appears only in AdminSet.
        /// </summary>
        public static class Administrative {
            public static Activity ReadCacheStats = new Activity(Guid.Parse("BD4D703D-37E4-4519-8736-30A8536AA936"));
        }

        /// <summary>
        /// Only ListMarkets reaches UserSet and AssetManagerSet; the other four market activities
        /// are in AdminSet alone.
        /// </summary>
        public static class MarketAgg {
            public static Activity CreateMarket = new Activity(Guid.Parse("A9347220-A404-4AD0-98E1-C912DEC6D636"));
            public static Activity ListMarkets = new Activity(Guid.Parse("8A40CCD9-A785-4C0D-A528-EF0A57890D11"));
            public static Activity ReadMarket = new Activity(Guid.Parse("184D5D9C-DF2F-411A-B19C-E28A0A5078C0"));
            public static Activity DeleteMarket = new Activity(Guid.Parse("7754B256-07EF-4F31-8045-3CDC794153D6"));
            public static Activity UpdateMarket = new Activity(Guid.Parse("E601E64E-301D-4F72-958B-277981F065B3"));
        }

        /// <summary>
        /// These Guids differ from the ClientAgg, DealAgg and SpaceAgg activities with the same
        /// names, so being granted ClientAgg.ListClients does not grant MarketPlaceAgg.ListClients.
        /// All five are in every role's set.
        /// </summary>
        public static class MarketPlaceAgg {
            public static Activity ListClients = new Activity(Guid.Parse("CD8E4AB8-5069-4753-A4A9-8A7DB2EFA1F7"));
            public static Activity ReadClient = new Activity(Guid.Parse("EB165BB2-39EC-4AAC-939A-A76DE8CAFCD7"));
            public static Activity ListDeals = new Activity(Guid.Parse("50C3D93B-038C-4A20-9BFE-5035429FFB1C"));
            public static Activity ListSpaces = new Activity(Guid.Parse("FDEBD366-EF44-4024-A920-2A9DDD165D0D"));
            public static Activity ReadSpace = new Activity(Guid.Parse("D087F79A-8CB7-4244-B2BF-70A7EAD02C15"));
        }

        /// <summary>
        /// ReadStatistic is in AdminSet and UserSet, and so in all three sets.
        /// </summary>
        public static class RolloverAgg {
            public static Activity ReadStatistic = new Activity(Guid.Parse("6252D5AD-FF5B-44E2-ACEB-8E1DDF28A08B"));
        }

        /// <summary>
        /// ListLandlords is in every set. CreateLandlord is in AdminSet and AssetManagerSet but not
        /// in UserSet.
        /// </summary>
        public static class LandlordAgg {
            public static Activity CreateLandlord = new Activity(Guid.Parse("27B240AE-C4B3-429D-948B-805E06B26950"));
            public static Activity ListLandlords = new Activity(Guid.Parse("1389F6D4-2FB3-447D-ADDE-AFE7934E7D5E"));
        }
    }
}
