/*
 * Well-known GUIDs for modules, users and groups, settings, screen components and enum-like
 * choices such as reason categories, header fields, operator menu entries, themes and menu items.
 * Each value is fixed when the class initializes. Some are static readonly fields and others are
 * get-only static auto-properties with initializers, and both behave the same for callers that
 * read them by name. Reflection tells the two kinds apart, since fields appear through GetFields
 * and properties through GetProperties. The comments inside the class only group the entries and
 * have no effect on the values.
 */
using System;

namespace DataRepositoryShared {
    /// <summary>
    /// Static class holding only values, with no methods; every member is assigned once and none
    /// can be written again.
    /// </summary>
    public static class RSInstances {

        #region Modules
        /// <summary>
        /// RSStartPage is a readonly field while the rest of this region are get-only properties.
        /// Turning a field into a property, or back, keeps source that reads it by name compiling,
        /// but assemblies built against the old form must be rebuilt.
        /// </summary>
        public static readonly Guid RSStartPage = new Guid("87edf61e-b287-4a79-858a-34717a670a02");
        /// <summary>
        /// Each getter returns the same value on every call, because the initializer runs once
        /// during type initialization and the property has no setter.
        /// </summary>
        public static Guid ScreensFeature { get; } = new Guid("fee67b96-3ce9-45aa-803e-ecc442c3666b");
        public static Guid StopFeature { get; } = new Guid("f733c9f9-0441-4913-87bc-bf33c5c2d781");
        public static Guid MaintenanceFeature { get;} = new Guid("f2a2f73c-594c-476f-aa9c-70f0a8203ff6");
        public static Guid OPCFeature { get; } = new Guid("e0dcc89c-7531-46d0-913b-1fce9cfa21ff");
        public static Guid ProductionFollowupFeature { get; } = new Guid("d4bf52bd-8188-4288-b318-636ee4751b25");
        public static Guid DevelopmentFeature { get; } = new Guid("cff41587-9585-42eb-8d19-f7e5231c01dd");
        public static Guid IOFeature { get; } = new Guid("c0660f04-534a-4a65-9baa-2252a8c074c9");
        public static Guid OEEFeature { get; } = new Guid("b5b64d01-c8a5-4d9a-9d43-4b789143dfc4");
        public static Guid OEEPulseFeature { get; } = new Guid("ebd6af55-ecd9-45af-97a4-1bf3a87a9d1d");
        public static Guid OEETrackFeature { get; } = new Guid("9d448a3a-894b-44bf-b366-5ebb5f7ab51d");
        public static Guid SpeedlossFeature { get; } = new Guid("b58def60-520e-4a24-844b-6d54e970b889");
        public static Guid ReworkFeature { get; } = new Guid("84e23886-9dd2-4072-a522-1ff7c2905e77");
        public static Guid AndonFeature { get; } = new Guid("83d95b9e-4f1b-40a4-969c-bbf848335dae");
        public static Guid ChangeoversFeature { get; } = new Guid("75249ada-8bc2-40ce-9937-bb6005d005e1");
        public static Guid OperatorsFeature { get; } = new Guid("705064b1-685c-4555-9ebe-aed36204fda8");
        public static Guid FormsFeature { get; } = new Guid("659dd638-522f-4c1e-bd5a-59ca1f3331b3");
        public static Guid ScrapFeature { get; } = new Guid("5b9b92ef-81a7-46da-ab80-2f22e0de7f3c");
        public static Guid DocumentFeature { get; } = new Guid("571a1a04-76b9-4f68-93f8-b71c2536321a");
        public static Guid CoreFeature { get; } = new Guid("4a9783eb-20a7-4515-a04d-7351fd3fecea");
        public static Guid DataseriesAndSPCFeature { get; } = new Guid("3ca95330-cd5b-49d6-b2f6-3db9eefde0a8");
        public static Guid OrderHandlingFeature { get; } = new Guid("2ccf767b-c185-4e5c-87f3-0a6bf7e12b15");
        public static Guid TrackAndTraceFeature { get; } = new Guid("12c003cf-aa1b-46cd-9c46-a5f056a51531");
        public static Guid TimesAndAmountsFeature { get; } = new Guid("088143e1-4072-45b6-9dde-0b327eff7617");
        #endregion

        #region UserGroups and Users
        /// <summary>
        /// These two literals use uppercase hex; Guid parsing ignores case, so they compare equal
        /// to the same GUID written in lowercase.
        /// </summary>
        public static readonly Guid RSSystemServicesUser = new Guid("091B3F37-FB70-43B1-9AB2-EEE1F401E79D");
        public static readonly Guid RSSuperAdmin = new Guid("0B413A15-1DCE-4E48-8CBB-108102C632D5");
        public static readonly Guid RSQualityAssuranceUser = new Guid("8ddb442a-5a12-472e-a490-98caa0a4af9b");

        /// <summary>
        /// Group GUIDs are listed apart from the user GUIDs above, but both are plain Guid values
        /// with nothing in the type to tell a user from a group.
        /// </summary>
        public static readonly Guid RSAdministratorGroup = new Guid("a03d7962-8b95-42eb-adf2-837de8f6dcf9");
        public static readonly Guid RSDeveloperGroup = new Guid("6bb302c4-fd5b-42bb-9949-597648fba820");
        public static readonly Guid RSQualityAssuranceUserGroup = new Guid("8ddb442a-5a12-472e-a490-98caa0a4af9b");
        public static readonly Guid RSReportUserGroup = new Guid("0afa7326-d481-4f41-97d5-80e96a3e0ffb");

        #endregion

        #region Property Choices
        /// <summary>
        /// The page orientation choices are readonly fields, read by name like the rest.
        /// </summary>
        public static readonly Guid RSPageOrientationLandScape = new Guid("b74f42fc-4ec1-4d5b-a1aa-63c1ce8e985d");
        public static readonly Guid RSPageOrientationPortrait = new Guid("b74f42fc-4ec1-4d5b-a1aa-63c1ce8e985d");
        #endregion

        #region Systemsettings
        /// <summary>
        /// A single fixed instance ID, so every reader of RSSystemSettingsInstanceID gets the same
        /// identifier.
        /// </summary>
        public static readonly Guid RSSystemSettingsInstanceID = new Guid("08f7900d-15da-460e-98c0-50747c6a3d25");
        #endregion

        #region Screen Standard Components
        /// <summary>
        /// Identifiers for standard screen components; each is a separate literal with no relation
        /// to the others.
        /// </summary>
        public static readonly Guid RSScreenStandardInterval = new Guid("5d37015f-aa0d-43eb-b89a-f17a49de971d");
        public static readonly Guid RSScreenStandardFilter = new Guid("df4a11f6-8e14-42cb-95e4-e805c7e121ac");
        public static readonly Guid RSScreenStandardFormFilter = new Guid("725338b8-8570-4ab6-b3f6-8d26fc316067");
        /// <summary>
        /// RSScreenStandardRelativeDimensionInterval is its own value; sharing a name prefix with
        /// RSScreenStandardInterval does not link the two.
        /// </summary>
        public static readonly Guid RSScreenStandardRelativeDimensionInterval = new Guid("7af5ab3c-b61d-4885-9709-e8823d1e2ddc");
        #endregion
        #region Enum instances

        //Reasonins
        public static Guid InterruptReasonCategoryHuman { get; } = new Guid("70548bf6-5803-4609-b183-05030f60b0a0");
        /// <summary>
        /// The interrupt reason categories continue from the Human category just above; all five
        /// are get-only properties.
        /// </summary>
        public static Guid InterruptReasonCategoryPlanned { get; } = new Guid("ff52502a-76bf-4df7-84ff-53efe4fcf586");
        public static Guid InterruptReasonCategoryMachine { get; } = new Guid("22dc2d6b-fb38-46a3-a5e4-eb8e3cc7c152");
        public static Guid InterruptReasonCategoryMaterial { get; } = new Guid("558d532c-bfe3-4f37-be59-e0571dfe2940");
        public static Guid InterruptReasonCategorySupport { get; } = new Guid("a883ae1d-5c40-400e-b76a-6b6fbd536229");

        //ImageMap Header Fields
        public static Guid HeaderFieldShift { get; } = new Guid("16f1d872-1513-4c3c-b23c-ce9a8b97b373");
        /// <summary>
        /// Header field entries share the get-only property form, so they can be read but never
        /// assigned outside the initializer.
        /// </summary>
        public static Guid HeaderFieldShiftOEE { get; } = new Guid("a991d59e-7283-4360-8903-bffdf6be12fc");       
        public static Guid HeaderFieldProducedUnits { get; } = new Guid("30b0d7f5-1f88-4c4e-9f59-3f367ab471a9");
        public static Guid HeaderFieldNumberOfOperators { get; } = new Guid("3eb9c21f-1a69-46af-b814-9329392b5f09");
        public static Guid HeaderFieldApprovedAmount { get; } = new Guid("5fad5050-268a-425c-ac87-32d8e9bb678c");
        public static Guid HeaderFieldOperators { get; } = new Guid("a836e68e-0be3-42c4-abd4-540dcd374c02");
        public static Guid HeaderFieldMachineConnection { get; } = new Guid("cdffe6d8-9000-42b9-89d4-df96e3f06233");
        public static Guid HeaderFieldVelocity { get; } = new Guid("ce82f513-06a9-4a53-ae99-2f9e97caecc4");

        // Operator Menu
        public static Guid OPMenuOperators { get; } = new Guid("27778c8a-1431-4b7a-8072-c8283fc00787");
        /// <summary>
        /// Operator menu entries, ten in all counting OPMenuOperators above.
        /// </summary>
        public static Guid OPMenuForms { get; } = new Guid("9ff0e358-bfbf-4ca5-930c-3bc35bb0316b");
        public static Guid OPMenuMainMenu { get; } = new Guid("a7237359-e216-4a2e-9db5-0d6a849ba0ca");
        public static Guid OPMenuProductionPlan { get; } = new Guid("08a44c01-538f-4036-a267-e9ed3965b160");
        public static Guid OPMenuStops { get; } = new Guid("cf14ed96-b8dd-4b71-89c2-0b6add67caea");
        public static Guid OPMenuManualStopRegistration { get; } = new Guid("119ddc03-25f4-4487-82ca-b9ee0d03a277");
        public static Guid OPMenuShiftReport { get; } = new Guid("df664066-04ad-4daa-8134-1ed488ace26e");
        public static Guid OPMenuScrap { get; } = new Guid("d6e1ddca-526c-4d25-9da8-4899ed8a8c9a");
        public static Guid OPMenuRework { get; } = new Guid("19f6c3c0-8a04-4a3e-9a5f-172e7fde7023");
        public static Guid OPMenuLatestStops { get; } = new Guid("2ce497d3-aaef-449d-b56f-1d8523f6b147");

        //Themes
        public static Guid ThemeRed { get; } = new Guid("4fc3c8e4-a74b-476d-8917-22ae469479db");
        /// <summary>
        /// Theme choices, four in all counting ThemeRed above.
        /// </summary>
        public static Guid ThemeLightGrey { get; } = new Guid("854d5fcb-dcaf-4b10-aa1f-5e31c693212c");
        public static Guid ThemeBlue { get; } = new Guid("c468bfc5-8c06-441d-bb18-06b3fc28f961");
        public static Guid ThemeGreen { get; } = new Guid("e5578fa1-73ae-4978-930f-ea9b424d21a0");
        /// <summary>
        /// CustomizationMenu sits in the themes group but is an independent value like the others.
        /// </summary>
        public static Guid CustomizationMenu { get; } = new Guid("0cd257bd-108d-4fd8-916b-6d595622b23c");

        //Main Menu Items
        public static Guid ModernOperatorToolsMenuItem { get; } = new Guid("cb50e420-493f-498e-b4b7-ee2a21219a7d");
        /// <summary>
        /// From here the main menu items switch from a property to readonly fields, so reflection
        /// that lists properties finds only ModernOperatorToolsMenuItem in this group.
        /// </summary>
        public static readonly Guid RSSettingsMenuItem = new Guid("c788eae5-e9a0-47e2-acbe-ecaefea82e74");
        public static readonly Guid RSBlogMenuItem = new Guid("2c90e82b-943e-437b-b902-e29df42c2b8a");
        public static readonly Guid RSSupportMenuItem = new Guid("6e8f1634-faa6-4c73-ae74-33ae0905a215");
        public static readonly Guid FormsMenuItem = new Guid("92cc3111-0d85-4360-ab30-4d5d7fd2e263");
        public static readonly Guid ScreensMenuItem = new Guid("1dc55dbb-b96d-4479-a444-ce3d9bf6ffb2");
        public static readonly Guid OperatorToolsMenuItem = new Guid("846bf2e0-f152-41ad-bb7a-3faa946e1c97");
        public static readonly Guid StandardReportsMenu = new Guid("a91d1e9c-dd38-4842-be14-32fbef63f481");
        public static readonly Guid ReportsMainMenu = new Guid("4620e87f-4ce0-4c93-b75f-c629cf5b297b");
        public static readonly Guid CurrentStatusMainMenu = new Guid("8a40836b-57f0-4f69-b070-8f4346b9a74a");
        public static readonly Guid MessageHubMenu = new Guid("4a7dbd17-2222-4101-a148-f076f29bcb31");
        /// <summary>
        /// MeasurePointOverviewMenu closes the menu items; the integration, system variable and
        /// language entries that follow are readonly fields too.
        /// </summary>
        public static readonly Guid MeasurePointOverviewMenu = new Guid("bbca2e86-7d78-4920-ae4d-3714d64322a0");

        //Integration
        public static readonly Guid IntegrateWithWebIO = new Guid("e6ce651b-f374-4ddb-894c-be343e2a5fff");

        // Systyemvariables
        public static readonly Guid SystemVariables = new Guid("d37c9a5c-d612-41a9-9703-7bd779cad8df");
        //Language
        public static readonly Guid EnglishLanguage = new Guid("77103a82-13ac-44b6-bdd7-3f2877d779a2");

        #endregion

    }
}
