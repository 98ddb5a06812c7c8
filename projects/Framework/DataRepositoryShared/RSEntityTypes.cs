/*
 * Holds the fixed Guid identifiers that the rest of the program compares against to recognise
 * entity types and related ids. It also converts between a set of entity type ids and their
 * compressed counterparts. ToCompressedEntityType and FromCompressedEntityType are chains of
 * equality tests that map one id to another and return any unlisted id unchanged.
 * IsCompressedEntityType tests membership in the compressed set. IsCompressedSnapshotChange
 * combines that test with two snapshot field ids to classify a synchronization change. The class
 * holds no mutable state, so its members can be called in any order.
 */
using System;

namespace DataRepositoryShared
{
    /// <summary>
    /// Being a static class, it cannot be instantiated or inherited, and callers reach every member
    /// as RSEntityTypes.Name. Guid is a value type, so each read hands the caller a copy, and no
    /// caller can alter the stored identifiers through it.
    /// </summary>
    public static class RSEntityTypes
    {
        #region Other entities
        /// <summary>
        /// These two members are expression-bodied properties, not fields, so each read runs the
        /// Guid string constructor again and returns a fresh value. Guid equality compares the
        /// 128-bit value, so two reads still compare equal with == and work anywhere the readonly
        /// fields do. The only cost is parsing on every access.
        /// </summary>
        public static Guid RSMultiValueChoiceCollection => new Guid("65310524-b363-4f5c-bc1b-988c51741f28");
        /// <summary>
        /// This property also rebuilds its value on every read. A caller that compares against it
        /// inside a loop can read it once into a local and get the same result without parsing it
        /// again.
        /// </summary>
        public static Guid RSMultiValueChoiceValue => new Guid("cd9416f4-0f65-4e36-b5bb-ed53e8138910");
        #endregion
        /// <summary>
        /// From here on each id is a static readonly field, built once by the type initializer
        /// before the class is first used and never reassigned. No initializer reads another field,
        /// so reordering these lines changes no value. Changing a string changes the identity that
        /// every comparison against that field depends on.
        /// </summary>
        public static readonly Guid RSPrinter = new Guid("10797329-8504-4a2b-b97f-3ee0c73694d9");
        public static readonly Guid RSInstallation = new Guid("d5b1cad4-42b9-4e4a-8bf4-57a57cb601b3");
        /// <summary>
        /// The Guid constructor accepts hexadecimal digits in either case, so this upper-case
        /// string parses the same way as the lower-case strings around it. Equality never depends
        /// on how the text was written.
        /// </summary>
        public static readonly Guid RSEntityType = new Guid("CABC956E-29E5-4616-B224-25CCC336FB4D");
        public static readonly Guid RSComponentInstance = new Guid("0d652732-05ef-47a3-b0e9-3a0c82d404b0");
        public static readonly Guid RSServerInstance = new Guid("2d50cc93-7bd1-4d49-b648-745bb1a9ef29");
        public static readonly Guid RSForm = new Guid("0443179b-6004-4051-8eb5-e1cb79728764");
        public static readonly Guid RSFormData = new Guid("ed857c04-7827-4dfc-9674-a96ef45e6868");
        public static readonly Guid RSPythonLibrary = new Guid("ac6d8b62-0055-4689-b455-f5f9cd52c910");
        public static readonly Guid PageDiagnostic = new Guid("186d0abb-19e8-434f-b396-e3693bb0bae8");

        /// <summary>
        /// The methods at the end of the class tell types apart only by value, so two fields built
        /// from the same string cannot be distinguished by them. An entry added with a freshly
        /// generated value stays distinct from every existing one.
        /// </summary>
        public static readonly Guid RSReportPrintJobCollection = new Guid("f456589d-2105-4041-b6dd-d9fb6263ebb7");
        public static readonly Guid RSReportPrintJob = new Guid("4b84e6cf-3710-420e-9dcd-0a4f63d976fd");
        public static readonly Guid RSCategoryStatusInterval = new Guid("112f8bd0-f309-41fb-9d77-296f3fed5517");
        public static readonly Guid RSStationOnOffSignalAction = new Guid("ADA2D599-189D-4B5A-B5CA-118FEBEA0557");
        public static readonly Guid RSDiffAmountCounterSignalAction = new Guid("ADD4B254-ACA8-4239-9BAF-8D420E5ED28C");
        public static readonly Guid RSScrapSignalAction = new Guid("ddd47aad-6568-4e62-9d28-ab6a49d04957");
        public static readonly Guid RSResponseMessage = new Guid("38533054-B5CA-4BD6-B44B-CD9CC04EF864");
        public static readonly Guid RSAlertMessage = new Guid("6f6cf233-14e8-4a90-9c67-bd4b11402ed0");
        public static readonly Guid RSTimedPage = new Guid("2B217333-38B4-4492-B696-FD0C86A505DE");
        public static readonly Guid RSDataProxyItem = new Guid("4b1bcd46-c52f-4878-9846-e5b39307338f");
        public static readonly Guid RSViewModelProxyItem = new Guid("2b53f205-281a-4b24-a939-d07935765444");
        public static readonly Guid RSEventProxyItem = new Guid("86f83f13-fff5-472d-ac28-2927aa9398af");
        public static readonly Guid RSPageOpenedEvent = new Guid("6768436b-3008-451e-b4bf-1d654797e61c");
        public static readonly Guid RSChangedProducingUnitEvent = new Guid("7b2d9615-e201-496b-a170-badb2361e029");
        public static readonly Guid RSApplicationOpenedEvent = new Guid("23fe3670-ca6e-428b-9744-d6e72c339faa");
        public static readonly Guid RSApplicationClosedEvent = new Guid("6b9efee6-92b5-45d0-841b-755e86d26b13");
        public static readonly Guid RSReportOpenedEvent = new Guid("39b0c735-839b-4775-baa3-7087522ee299");
        public static readonly Guid RSObservableCollection = new Guid("4f4621df-faf7-4607-9c0f-789edf316f8d");
        public static readonly Guid RSRelayCommandWithParameter = new Guid("e034496b-0184-49e0-a17e-b7075487e070");
        public static readonly Guid RSRelayCommand = new Guid("0374933e-65df-4c64-89a2-cbd8a5c45b12");
        /// <summary>
        /// RSOrderUsage is one of the inputs ToCompressedEntityType recognises. It maps to
        /// RSCompressedOrderUsage, and FromCompressedEntityType maps that id back here, so this
        /// pair round-trips exactly.
        /// </summary>
        public static readonly Guid RSOrderUsage = new Guid("f7c681c7-730a-4255-b261-9457080bd8ce");
        public static readonly Guid RSReworkReasonFolder = new Guid("9a88f41e-b5ac-4991-a9c3-5c56f822181d");
        public static readonly Guid RSReworkReasonSchedule = new Guid("D81472BF-3BA9-4B0F-AF72-D39079681D97");
        public static readonly Guid RSReworkReason = new Guid("B98055B1-2DC8-43D8-B862-489F2C8809D4");
        /// <summary>
        /// This id and the next four are all inputs to ToCompressedEntityType. For example,
        /// RSProducingUnitScrap becomes RSCompressedScrap, and RSProducingUnitWorkTimeScrap becomes
        /// RSCompressedProducingUnitWorkTimeScrap. Each of the five has its own compressed id and
        /// comes back unchanged through FromCompressedEntityType.
        /// </summary>
        public static readonly Guid RSProducingUnitWorkTimeRework = new Guid("C6E29308-9EF7-48AE-97A5-BA458697127F");
        public static readonly Guid RSProducingUnitRework = new Guid("B290C289-2FEC-445E-B5C9-D1C04B65B7E1");
        public static readonly Guid RSProducingUnitWorkTimeScrap = new Guid("e3c41ae0-8d7c-415b-b5de-01a5ec375e94");
        public static readonly Guid RSProducingUnitScrap = new Guid("80723111-b244-4d0e-94c0-d122ecf35237");
        public static readonly Guid RSProducingUnitWorkTimeProducedUnit = new Guid("A24F8C22-1D6A-43DB-8BBA-49A95936B15E");
        public static readonly Guid RSScrapReasonFolder = new Guid("28b13bf8-dd92-4b70-ab28-9f69b76fc253");
        public static readonly Guid RSScrapReasonSchedule = new Guid("F84DD364-E73A-400E-AEC6-D782523F8BE0");
        public static readonly Guid RSScrapReason = new Guid("90E0B02F-A3F4-4FD6-9417-E65B6CFA4845");
        public static readonly Guid RSStopReasonFolder = new Guid("a5222cf2-5eff-4187-a087-7337e7e81251");
        public static readonly Guid RSStopReasonSchedule = new Guid("C1424421-3962-4EC6-90A9-8D613171C0EA");
        public static readonly Guid RSStopReason = new Guid("7F5047D3-3F3E-4E19-8277-3E85180DCF95");
        public static readonly Guid RSAndonReasonSchedule = new Guid("d68c9757-e706-400c-94e4-4104a55449c1");
        public static readonly Guid RSAndonReason = new Guid("e6da2f2c-69d8-4692-978d-ff5283f3c676");
        public static readonly Guid RSChangeOver = new Guid("cc5d6a5b-b35c-46c8-967b-e70ef7038a34");
        public static readonly Guid RSPage = new Guid("9CB3CB7E-9FBA-48D0-AC76-53D88CE78223");
        public static readonly Guid RSLocalizedPage = new Guid("1f6bd3ae-667a-413b-a120-3cf216979301");
        public static readonly Guid RSPageParameter = new Guid("151bea32-bbdf-4feb-9c24-2d1f1b1f77d3");
        public static readonly Guid RSPageHistory = new Guid("1ce65234-4693-4ae4-8c82-40c4349eee0d");
        public static readonly Guid RSLogItem = new Guid("f36db7f3-ab8f-440c-8ee4-1838443599a3");
        /// <summary>
        /// The ids named after scalar types, from here to RSDynamic, are plain values like every
        /// other field. No method in this class reads them, so editing them affects only code
        /// outside this class.
        /// </summary>
        public static readonly Guid RSBool = new Guid("be654e4f-06d7-4505-8601-9ef56a8b7e52");
        public static readonly Guid RSDouble = new Guid("0b370d98-373e-45ba-a4cf-4b9d3188ff4d");
        public static readonly Guid RSLong = new Guid("4acd38bd-bf87-4219-a55a-24f9fca2d43f");
        public static readonly Guid RSInt = new Guid("01e27530-18e8-45c8-b7b3-ebd397ae227b");
        public static readonly Guid RSDateTime = new Guid("38020894-77E3-11E0-8E56-22CE4824019B");
        public static readonly Guid RSString = new Guid("16a29460-4c99-42d3-af0f-2d77d369331e");
        public static readonly Guid RSGuid = new Guid("e4e9adc5-dd65-49c9-8427-6c444f5d6c56");
        public static readonly Guid RSDuration = new Guid("2c46c1bf-21ac-4da7-94e6-fdc54330e468");
        public static readonly Guid RSReferenceMany = new Guid("5c9abf4d-dcd8-4d96-8246-04ec5cf0bf54");
        public static readonly Guid RSReferenceSingle = new Guid("586cdb79-41db-47c2-b7d2-46e76603c20b");
        public static readonly Guid RSObject = new Guid("6d8afa6a-c5b7-4808-9e57-f603aaf03ff7");
        public static readonly Guid RSExpression = new Guid("c16b8855-dc0c-418f-bad9-4cc2ad0b96e6");
        public static readonly Guid RSDynamic = new Guid("4268916a-f2a6-4cd4-a04e-e0d06dd0cbc8");

        public static readonly Guid RSCustomField = new Guid("B34859CE-86C8-11E0-9C44-71214924019B");

        public static readonly Guid RSHTMLString = new Guid("a9f782ab-04bd-40e5-aa2f-a4f57f77eabf");
        public static readonly Guid RSXAMLString = new Guid("816a8efb-5faa-45e4-92e9-c14ce8d1d62a");
        public static readonly Guid RSPathString = new Guid("3d7512ca-336e-45ad-9f2d-359bfaa2e3da");

        public static readonly Guid RSFieldChangeHistorySetting = new Guid("088fdfd8-9126-49cb-9afc-3472097f9229");
        public static readonly Guid RSChangeHistoryItem = new Guid("d2b0b210-bb3e-4a87-804b-735c82d000ef");

        public static readonly Guid RSOEEDataItemFieldOverrideScript = new Guid("80a1483f-2826-4b43-b772-be2806c9eae7");
        public static readonly Guid RSOEETotalDataItem = new Guid("1a77f85c-8189-4b44-a234-fb7905b59997");

        public static readonly Guid RSEmptyEntity = new Guid("0d49b5ad-383f-4345-8ed1-7c0fd09a3b64");
        public static readonly Guid RSEmptyTimeSpanEntity = new Guid("655d2c5f-344f-4465-8d14-4e6751eae717");
        public static readonly Guid RSSection = new Guid("20289732-AE8E-4925-BD56-6010DE7CB1DE");
        public static readonly Guid RSOperatorWorkTime = new Guid("AA2D7F0F-A304-4548-A49E-F10B15B76A1C");
        public static readonly Guid RSTheme = new Guid("e6b247c6-6cba-4d43-8fb7-040d0678cff4");
        public static readonly Guid RSColor = new Guid("36b18fb5-b7ff-4c50-8b96-5e2e7371d3d8");

        #region System Message
        /// <summary>
        /// Regions only fold the editor view. They group this type id with ids whose names repeat
        /// it plus a suffix, and they have no effect on any value.
        /// </summary>
        public static readonly Guid RSSystemMessage = new Guid("78d31a0b-76a2-42fe-996a-68aec4e6a014");
        public static readonly Guid RSSystemMessage_TimeStamp = new Guid("89990d6a-987f-4681-9cc1-50181ae5d744");
        public static readonly Guid RSSystemMessage_Header = new Guid("c18450f3-5e0c-4784-b101-3f0e08addbde");
        public static readonly Guid RSSystemMessage_MessageType = new Guid("23d87976-e99c-4969-ab82-653b82e82e69");
        public static readonly Guid RSSystemMessage_Message = new Guid("86984f8b-d4a1-46bf-972e-98b7643a19d1");
        #endregion
        #region Message
        public static readonly Guid RSMessageReciever = new Guid("2e991b4d-7bcc-4284-a752-566ab5379878");
        public static readonly Guid RSAddress = new Guid("0542e0e2-44aa-4a9a-a85e-aeb92b8fc51a");
        public static readonly Guid RSMessage = new Guid("76b7ef0f-e7df-4ed2-ae84-862e1706b7bf");
        public static readonly Guid RSMessageRecieverBase = new Guid("3e87f8ee-09cd-4f0a-ac61-81facb875a2f");
        public static readonly Guid RSMessageOriginal = new Guid("23d177cc-243d-4930-9807-35f7303bfe3b");
        public static readonly Guid RSSMSQueueItem = new Guid("561A0A67-CEBC-48D7-B618-5B48419DF5EB");
        public static readonly Guid RSEmailQueueItem = new Guid("68A3A021-9DC2-4878-9100-9760BF27B6B1");
        #endregion
        #region ERP
        /// <summary>
        /// ToCompressedEntityType maps RSProductionOrder to RSCompressedProductionOrder, and
        /// FromCompressedEntityType maps it back to this id, so production orders round-trip
        /// unchanged through the pair.
        /// </summary>
        public static readonly Guid RSProductionOrder = new Guid("0e457049-c9c2-46d1-bc5e-58bc4cb28e07");
        #endregion
        #region Workflow
        public static readonly Guid RSWorkflow = new Guid("7CBACDBF-9B22-4D80-8C40-8A215414E5E1");
        public static readonly Guid RSWorkflowXmlString = new Guid("e7603cbc-6cf1-40ee-a2e6-6dfe2bbd0f8c");
        #endregion
        #region SystemEvent
        public static readonly Guid RSSystemEvent = new Guid("1A1920CF-106D-47D6-8974-FD8273A977F7");
        public static readonly Guid RSSystemEventWorkflowBinding = new Guid("221ce6e2-433f-4b6f-a871-29e69991449b");
        public static readonly Guid RSObservationActionWorkflowBinding = new Guid("c0e96304-9f5a-4fe1-819a-5946ee14b850");
        #endregion

        public static readonly Guid RSProductionFlowRule = new Guid("7524448d-0127-41c9-8737-71a31c01ed27");
        public static readonly Guid RSNodeRule = new Guid("af4d2bcb-e225-4f04-b0ac-c4876a156c50");
        public static readonly Guid RSLinkRule = new Guid("6f7bf43d-4697-4424-9c06-efb916dd7f9a");
        public static readonly Guid RSProductionFlowWeight = new Guid("f4630e8b-7935-4c36-b707-4989006db7c7");
        public static readonly Guid RSNodeWeight = new Guid("4d0b676d-a9a0-476b-b1a5-7acc4f1acd5d");
        public static readonly Guid RSLinkWeight = new Guid("8370b45c-fb2f-4401-88f7-6f2d539c5529");
        public static readonly Guid RSIntegrationImportEntities = new Guid("da96a5c0-bb71-4ca6-9da9-ee58c69103c8");
        public static readonly Guid RSLanguage = new Guid("34971409-b23d-443a-99a8-d272894cb6f9");
        public static readonly Guid RSLanguageString = new Guid("fa1623a9-8679-499c-97cd-82f07c5fe903");
        public static readonly Guid RSOperatorToolsConfiguration = new Guid("7387975e-e152-42d5-a398-fe788e959b92");
        public static readonly Guid RSSystemConfiguration = new Guid("da6bee7a-3c50-409c-a145-a1e6e6c7fd17");
        /// <summary>
        /// Ids named Type_Member are ordinary Guid fields like the rest. The underscore grouping is
        /// only a naming convention, and nothing in the code links these fields to the type id
        /// whose name they repeat.
        /// </summary>
        public static readonly Guid RSComponent = new Guid("080df630-dc6f-4721-89a0-35be6f98d7d0");
        public static readonly Guid RSComponent_ComponentCaptionField = new Guid("c621b512-8d2f-43a2-8ae3-7c863b2fddd6");
        public static readonly Guid RSComponent_ComponentDescriptionField = new Guid("012fad5e-9405-40de-ae60-373c43562ea0");
        public static readonly Guid RSComponent_ComponentSettingsReference = new Guid("a57dc487-c523-47e1-858f-2ef868a866aa");
        public static readonly Guid RSComponentSetting = new Guid("79086188-6d1e-41d3-9b21-94a1e99d9547");
        public static readonly Guid RSComponentSetting_Component = new Guid("9e52bc1c-f63f-41a7-973a-5d5ab15d106f");
        public static readonly Guid RSComponentSetting_SettingName = new Guid("34510505-74da-49c0-8b14-100eccb5929a");
        public static readonly Guid RSComponentSetting_SettingValue = new Guid("0db001e3-2e6a-4d87-97eb-4d9560a84c74");
        /// <summary>
        /// RSSystemManager and its suffixed ids follow the same convention: each is an independent
        /// constant, and no method in this class reads any of them.
        /// </summary>
        public static readonly Guid RSSystemManager = new Guid("718291f7-2d4e-4053-9446-dc3550d5676f");
        public static readonly Guid RSSystemManager_InstallationIDField = new Guid("61b0036b-a50f-409f-b569-f1bc0adffb20");
        public static readonly Guid RSSystemManager_CacheManagerReference = new Guid("b91bd056-cebb-411c-958f-b016c5a47f11");
        public static readonly Guid RSSystemManager_UserManagerReference = new Guid("58f6cf2b-3fbc-4bf2-9e24-4a1d97e135c8");
        public static readonly Guid RSSystemManager_DataManagersReference = new Guid("945d8f37-1294-44c6-a085-f818082867af");
        public static readonly Guid RSSystemManager_DefaultDataManagerReference = new Guid("af7a1aa2-3184-48bd-b836-0f45dba82371");
        public static readonly Guid RSSystemManager_PluginManagersReference = new Guid("b7d4a1f8-9207-47f8-a73c-753b16219be5");
        public static readonly Guid RSSystemManager_ComponentsReference = new Guid("fbc89b8f-7215-4a61-ade2-e4172ced84ca");
        public static readonly Guid RSCacheManager = new Guid("4e522925-e3ec-4fd1-a7e5-f37c0f44f5f4");
        public static readonly Guid RSCacheManager_SystemManagerReference = new Guid("b09c2692-cbea-498c-a76a-229b367a70ee");
        public static readonly Guid RSUserManager = new Guid("d8654a6a-3095-4e80-97cc-ce5eda4e1c15");
        public static readonly Guid RSUserManager_SystemManagerReference = new Guid("d3f9c9fd-aad6-4510-8dc8-0e0b83e100d8");
        public static readonly Guid RSDataManager = new Guid("40f0ce54-809d-42f6-8530-86650ffbed02");
        public static readonly Guid RSDataManager_SystemManagerReference = new Guid("95b895f5-c6e8-440a-8899-f3c0aa8a2f6e");
        public static readonly Guid RSDataManager_SystemManagerReferenceDefault = new Guid("fc937ca6-d50f-45df-bcfa-3c4ba9b2cbbd");
        public static readonly Guid RSPluginManager = new Guid("32cde61b-7b01-48a9-bd36-9feda93b2ece");
        public static readonly Guid RSPluginManager_SystemManagerReference = new Guid("dc120b6c-c00e-4179-8e73-12d104e3faac");
        public static readonly Guid RSDefinitionDataManager = new Guid("B8448074-E7A4-4115-BBE5-876DA3A5E487");
        public static readonly Guid RSDefinitonManager = new Guid("f5d131bc-b65d-469c-a9dc-5e82ed9c2460");
        public static readonly Guid RSServerSyncClient = new Guid("87ee8af8-522c-470b-a95e-325c7d5a4ef4");
        public static readonly Guid RSLastKnownEcexutionDate = new Guid("f2a97fc1-5923-4049-a90b-ef20558e213a");
        public static readonly Guid RSLastExecuted = new Guid("815600d3-0c46-4935-971b-b819c6a19093");
        public static readonly Guid RSHash = new Guid("96fa7643-9c37-4b8e-ac22-f3886ad4293e");
        public static readonly Guid RSDataStore = new Guid("fa53c22b-0f54-4c7d-8841-7cae4ea46e18");
        /// <summary>
        /// More ids carrying the RSEntityDefinition_ prefix appear near the end of the class, so
        /// the shared prefix does not keep them together in the source. Search by prefix when
        /// changing them.
        /// </summary>
        public static readonly Guid RSEntityDefinition = new Guid("71071d70-ab27-40a9-8690-f32ce6a6bc6b");
        public static readonly Guid RSEntityDefinition_Caption = new Guid("a97e7739-0841-4373-85af-9a9b0972d581");
        public static readonly Guid RSEntityDefinition_BaseTypeId = new Guid("15905af6-0360-4735-825f-aaa042f06126");
        public static readonly Guid RSEntityDefinition_ChildTypes = new Guid("8f5e278e-423c-40d5-87fc-ed98290d1445");
        public static readonly Guid RSEntityDefinition_Published = new Guid("3a79a7b2-7583-41d8-964b-53e1d1d2a4a2");
        public static readonly Guid RSEntityDefinition_IsReadOnly = new Guid("8a226685-59ce-496f-a213-c4fe59bc89be");
        public static readonly Guid RSEntityDefinition_IsDimension = new Guid("cebf364d-a260-4bcb-b819-94e9a5b386f5");
        public static readonly Guid RSEntityDefinition_FieldDefinitions = new Guid("bd7c368e-db87-4c6b-a64e-d8b45c46ec47");
        public static readonly Guid RSEntityDefinition_DataTypeChilds = new Guid("9ffab84e-0392-4852-aca9-58adf3082a46");
        public static readonly Guid RSGridViewSetting = new Guid("486f6f6d-1f01-4850-9ec6-de32249e8647");
        public static readonly Guid RSDetailViewSetting = new Guid("c14b94b9-ffbe-47d1-aa90-3d024850d144");
        public static readonly Guid RSFieldDefinition = new Guid("b688b029-870d-4459-a49e-143561236dd0");
        public static readonly Guid RSFieldDefinition_EntityTypeId = new Guid("83fc8228-9c2d-423b-a981-a95ba63f470f");
        public static readonly Guid RSFieldDefinition_DataTypeId = new Guid("7a242213-b926-4662-8c73-606dcecbb9b5");
        public static readonly Guid RSFieldDefinition_EndpointId = new Guid("aa4efa54-b781-4031-9f7d-66c8c5ffdf11");
        public static readonly Guid RSFieldDefinition_Caption = new Guid("b4aeb003-1e4b-4375-94f3-da3b288cb311");
        public static readonly Guid RSFieldDefinition_DestinationCaption = new Guid("55fbddf2-a9fa-4704-b92e-9fcf005e5820");
        public static readonly Guid RSFieldDefinition_IsReference = new Guid("a6672859-c10e-4a2d-a28e-e6c6f5d22b28");
        public static readonly Guid RSFieldDefinition_IsManyReference = new Guid("32a47cd0-6e91-465f-8003-4366160c492a");
        public static readonly Guid RSFieldDefinition_IsManyReferenceEndPoint = new Guid("0a18c20b-767b-4802-98e3-c9428ee49087");
        public static readonly Guid RSFieldDefinition_IsCaption = new Guid("7dd867e9-1cdd-438c-9b92-9ad6c2bd8172");
        public static readonly Guid RSFieldDefinition_IsRequired = new Guid("bc542185-c69d-47d2-a159-424ca59b3c8e");
        public static readonly Guid RSFieldDefinition_IsUnique = new Guid("52a4daa9-3dad-4b43-b00f-249b18d55612");
        public static readonly Guid RSFieldDefinition_IsCalculatedField = new Guid("19602550-0d63-48cd-bfae-d078bf50e99b");
        public static readonly Guid RSFieldDefinition_AutoGenerateField = new Guid("99dcb2b2-fc7c-4bc3-bcce-adbd51114791");
        public static readonly Guid RSFieldDefinition_CalculationQuery = new Guid("5373fbf9-aad8-4e1f-a940-014d87763d61");
        public static readonly Guid RSFieldDefinition_Published = new Guid("c940e6a4-3e39-42a8-8dd7-0f9ac08a9068");
        public static readonly Guid RSFieldDefinition_Category = new Guid("66450f5a-a422-49d4-88d6-5f44fa2e3bcf");
        public static readonly Guid RSFieldDefinition_GuiEditor = new Guid("8264b36b-5538-4371-8af8-573f3d293491");
        public static readonly Guid RSFieldDefinition_DefaultValue = new Guid("ec61ec5c-cc32-4acb-bd27-417d449b2989");
        public static readonly Guid RSFieldDefinition_IsReadOnly = new Guid("6be2c6bf-dda6-4324-8e83-36e06c17c290");
        public static readonly Guid RSFieldDefinition_Description = new Guid("f55adb9c-204f-4a2f-b20a-e3e04c113bb0");
        public static readonly Guid RSFieldDefinition_ExecutionType = new Guid("45983793-7121-4fc6-9d24-1b8ffb6b7470");
        public static readonly Guid RSFieldDefinition_IsAction = new Guid("0bc44f09-9eea-4349-b709-987cfc488056");
        public static readonly Guid RSFieldDefinition_IsWorkFlow = new Guid("21fbe685-b256-432a-86fb-61ea4c6fadbd");
        public static readonly Guid RSFieldDefinition_AutoGenerateFieldEndPoint = new Guid("697942a8-d4a1-46be-8827-bb4edaeef105");
        public static readonly Guid RSFieldDefinition_Order = new Guid("4a174c28-480f-4740-92a9-9e275b8c3afc");

        public static readonly Guid RSUser = new Guid("6aaa0a88-8288-400f-aa5d-e94cba08b380");
        public static readonly Guid RSUser_UserName = new Guid("5f11ee8e-d89e-4f11-a774-8a1347e05f87");
        public static readonly Guid RSUser_DisplayName = new Guid("2fdfdea2-be11-459c-85da-60ae50f2f696");
        public static readonly Guid RSUser_UserRoles = new Guid("dca6f12f-b651-4c7a-92e3-379ef891160e");
        public static readonly Guid RSUserRole = new Guid("22253f30-ebe0-40d9-84bc-5f986d25bc02");
        public static readonly Guid RSUserRole_Name = new Guid("4d31f704-4c12-45e4-9d54-1bf9a3ec452c");
        public static readonly Guid RSUserRole_RSUsers = new Guid("3483901a-917b-4ff2-9ac2-5938baf46bf4");
        public static readonly Guid RSUser_Password = new Guid("9f919bd5-c54d-409d-84fb-bce1b290d723");
        public static readonly Guid RSUserGroup = new Guid("273fb9ec-3f94-464b-b78d-85088f251286");
        public static readonly Guid RSStartSection = new Guid("c26f055e-62bf-4cbc-be56-b5c0e409d858");

        public static readonly Guid RSDataType = new Guid("A61D9494-86C8-11E0-A4BD-68214924019B");
        public static readonly Guid RSDataType_Caption = new Guid("c77bfd93-a22d-4dba-9c2b-e282f4e45bc4");
        /// <summary>
        /// RSProducingUnitWorkTime maps to RSCompressedProducingUnitWorkTime in
        /// ToCompressedEntityType and comes back to this id in FromCompressedEntityType.
        /// </summary>
        public static readonly Guid RSProducingUnitWorkTime = new Guid("90f6fccd-1e5e-4ccd-9081-8a3493b800ae");
        public static readonly Guid RSDimensionIntervalGroup = new Guid("14607b49-6eac-46bf-8598-0daf8e3dcdd9");
        public static readonly Guid RSDimensionInterval = new Guid("0226419c-17e9-4474-b5af-1390e011fa2d");
        public static readonly Guid RSDimensionInterval_IntervalStart = new Guid("0c2a18ad-d956-4fff-a54e-67c6036ed251");
        public static readonly Guid RSDimensionInterval_IntervalEnd = new Guid("b1a26a4b-5479-4d8d-be0b-e9fd642408f8");
        public static readonly Guid RSDimensionInterval_Year = new Guid("926ceff3-c28f-4de2-aec4-391736147362");
        public static readonly Guid RSDimensionInterval_Month = new Guid("d31d5dc9-bf45-4990-9259-dd7153d0985a");
        public static readonly Guid RSDimensionInterval_Week = new Guid("4b2e6456-581a-4064-9973-9d13195df61e");
        public static readonly Guid RSDimensionInterval_Day = new Guid("06defe42-7d27-4399-bb2c-e95ad1592962");
        public static readonly Guid RSDimensionInterval_Hour = new Guid("383fa75d-c9e7-457e-b844-dc325854a13c");
        public static readonly Guid RSDimensionInterval_Quarter = new Guid("9348b1a0-eb81-402b-bd1b-4155b3527b18");
        public static readonly Guid RSStandardSchedule = new Guid("dd22d7b5-555a-4ca8-867e-853a5672b028");
        public static readonly Guid RSScheduleTemplate = new Guid("677FA949-2FD2-4C07-B245-1582DCF96A53");
        public static readonly Guid RSScheduleInstance = new Guid("DD5DCEB6-9C2D-4BE2-802C-2D1B3969CF61");
        public static readonly Guid RSShift = new Guid("10BA8637-6EA1-4EB4-ACB0-44C9F4E8E95B");
        /// <summary>
        /// RSShiftInstance and RSShiftBreakInstance on the next line are mapped to
        /// RSCompressedShiftInstance and RSCompressedShiftBreak. The two template ids after them
        /// are not, so ToCompressedEntityType(RSShiftInstanceTemplate) returns
        /// RSShiftInstanceTemplate unchanged.
        /// </summary>
        public static readonly Guid RSShiftInstance = new Guid("CE051F70-060D-48E1-A24F-66EEF25A4C00");
        public static readonly Guid RSShiftBreakInstance = new Guid("74B40F65-FF2C-48BF-AB4D-7532409B0937");
        public static readonly Guid RSShiftInstanceTemplate = new Guid("bbd82535-3d7e-4eb0-9d32-b8ae92a6b21f");
        public static readonly Guid RSShiftBreakInstanceTemplate = new Guid("2b13d47a-0cdd-4641-b89d-39424b6e510a");

        public static readonly Guid RSDataOperationSettingOptimalCycleTime = new Guid("63b45bdf-30f1-4182-951d-08e2e87ec5ba");
        public static readonly Guid RSDataOperationSettingCycleTimeLimit = new Guid("77af1d50-6b87-44df-b5ac-5beac54cb918");
        public static readonly Guid RSDataOperationSettingUnitsPerCycle = new Guid("f269e5ac-5094-4afb-8cc7-00990477e00f");
        public static readonly Guid RSDataOperationSettingGoalValueOEE = new Guid("e2b87edc-898c-49b0-834d-41ef5ee568ef");
        public static readonly Guid RSDataOperationSettingSetupCycles = new Guid("2b189b43-8be0-4573-b93f-13d235c64f4d");

        public static readonly Guid RSInterval = new Guid("de852f0b-ca13-40d0-8389-05da15ffe7fa");
        public static readonly Guid RSInterval_IntervalStart = new Guid("fa9cc2e7-070d-4b6c-8b45-e6c9a16021b3");
        public static readonly Guid RSInterval_IntervalEnd = new Guid("89c6d82c-224f-4332-a555-ebe6594863a6");

        public static readonly Guid RSReference = new Guid("24bb49d8-f763-4135-b7cc-727a744f586d");
        public static readonly Guid RSMenuItem = new Guid("177d327c-86b3-11e0-bdb8-d0004924019b");
        public static readonly Guid RSReportTag = new Guid("0774d8ee-3f14-4ad1-85c9-3ec36af485ab");

        /// <summary>
        /// Of the producing-unit ids in this group, only RSProducingUnitCycle takes part in the
        /// compressed mappings. It becomes RSCompressedCycle, while RSPulseProducingUnit and
        /// RSProducingUnitConfiguration pass through unchanged.
        /// </summary>
        public static readonly Guid RSProducingUnit = new Guid("1bf7a312-b99c-4e98-8c99-08bbfc0c3145");
        public static readonly Guid RSPulseProducingUnit = new Guid("0251605c-8c95-4e46-871c-74527ab9eae6");
        public static readonly Guid RSProducingUnitConfiguration = new Guid("2b272050-8533-4178-9d73-d4cd920a1247");
        public static readonly Guid RSProducingUnit_Name = new Guid("fcbdf8d2-7f70-4354-911e-b9f3f8cbaa2c");
        public static readonly Guid RSProducingUnitCycle = new Guid("1145b0d6-10c6-409b-a70b-3230333bbf52");

        /// <summary>
        /// Obsolete makes every reference to this field raise a build warning naming its
        /// replacement. The value is the same string as RSOperatorToolClient, so anything compared
        /// against either name matches both. Moving a caller to the new name changes no identity.
        /// </summary>
        [Obsolete("RSTerminal is deprecated, please use RSOperatorToolClient instead.")]
        public static readonly Guid RSTerminal = new Guid("0b6c02bc-5720-44e9-853e-bebce631e1dd");

        /// <summary>
        /// Operator Tools client
        /// </summary>
        public static readonly Guid RSOperatorToolClient = new Guid("0b6c02bc-5720-44e9-853e-bebce631e1dd");

        /// <summary>
        /// This works the same way as the pair above. RSBigScreenTerminal and RSBigScreenClient are
        /// built from one string, so they compare equal, and only the warning on references tells
        /// them apart.
        /// </summary>
        [Obsolete("RSBigScreenTerminal is deprecated, please use RSBigScreenClient instead.")]
        public static readonly Guid RSBigScreenTerminal = new Guid("4E42DF11-1F29-466B-B281-E5C3C16571DC");

        /// <summary>
        /// Big Screen client
        /// </summary>
        public static readonly Guid RSBigScreenClient = new Guid("4E42DF11-1F29-466B-B281-E5C3C16571DC");
        
        /// <summary>
        /// Office Tools client.
        /// </summary>
        public static readonly Guid RSOfficeToolsClient = new Guid("020be30d-8ec9-4b46-8544-c0f8b457ba17");
        public static readonly Guid RSServerClient = new Guid("f561dc89-ea22-4379-b4af-89df26661454");
        public static readonly Guid RSIntegrationServerClient = new Guid("54019ad8-4b25-4893-9417-4c005f058c34");

        public static readonly Guid RSInterruptReason = new Guid("c2760840-149d-43d0-a508-22ee8fbcd5a6");
        public static readonly Guid RSInterruptReasonSchedule = new Guid("4e122e92-0a7d-4bfd-bab6-dd2330734e1c");
        public static readonly Guid RSInterruptReasonCategory = new Guid("C169CECF-0A32-4938-B217-A8702608AAF9");

        public static readonly Guid RSOperator = new Guid("2b3d7f19-66ec-4b7a-bf33-74223b21680f");
        public static readonly Guid RSProducingUnitStop = new Guid("47a712fb-2f2a-46b7-9989-3be9fcc89e2b");
        /// <summary>
        /// RSArticleUsage, two lines below, maps to RSCompressedArticleUsage and back again.
        /// RSArticle and RSArticleType are outside the mapping and are returned unchanged by both
        /// mapping methods.
        /// </summary>
        public static readonly Guid RSArticle = new Guid("27201f5f-3820-4860-bb60-2ed2f3d3b8f1");
        public static readonly Guid RSArticleType = new Guid("ec5fd64f-bb5d-4c3e-85f7-f917bfb3f7b4");
        public static readonly Guid RSArticleUsage = new Guid("FB309BB6-843D-4BDE-AB0F-169252468B55");
        public static readonly Guid RSIOInterface = new Guid("9aae426d-86db-42a2-b869-0cf7d7dbe326");
        public static readonly Guid RSIOInterfaceInput = new Guid("6b54ff63-54da-4b15-aa7e-daf1d464021e");
        public static readonly Guid RSIOInterfaceEnergyInput = new Guid("80c50997-cc1d-412f-a82e-e023da5dfb53");
        public static readonly Guid RSIOInterfaceOutput = new Guid("6aa7b6c9-d11d-491b-897b-7324688a8c24");
        public static readonly Guid RSIOInterfaceInputAction = new Guid("3dcde043-4f83-49df-8325-d26a9fb24998");
        public static readonly Guid RSIOInterfaceIOMetricAction = new Guid("7b4a0277-e62d-40cd-89d5-ac63a04735cc");
        public static readonly Guid RSCycleSignalAction = new Guid("af47c82f-1b42-422d-83be-a28d4e440391");
        public static readonly Guid RSOnOffInputAction = new Guid("F37B70F0-EA09-420A-8658-7982EF130000");
        public static readonly Guid RSIOInterfaceSetting = new Guid("f91c2657-9bdc-45ba-b605-07696958521a");
        public static readonly Guid RSIOInterfaceSetting_Type_IP = new Guid("1a07d53b-98e1-4db7-8a0c-32b3072f4243");
        public static readonly Guid RSIOInterfaceSetting_Type_FILE = new Guid("1322dfb0-866e-4669-8a7d-8f03aa87a14b");

        public static readonly Guid RSOEEDataItem = new Guid("4db6d28e-885d-4137-b98d-5a03cee7622d");

        public static readonly Guid RSCalculatedProductionUnit = new Guid("7982102d-e086-4e88-9d31-918e685e3d2f");
        public static readonly Guid RSCalculatedWorkTime = new Guid("f0f89462-cd1a-4bec-b4de-d2eab5e8cbd8");
        /// <summary>
        /// Both RSPulseProductionData and RSProductionData on the next line map to the single id
        /// RSCompressedProductionData. The reverse mapping can therefore recover only one of them,
        /// and it returns RSPulseProductionData.
        /// </summary>
        public static readonly Guid RSPulseProductionData = new Guid("c05fbf86-b86b-41ea-9c4b-0743c49e7c4b");
        public static readonly Guid RSProductionData = new Guid("48AE7752-4666-478E-94FA-EE4D1CA07F8D");
        public static readonly Guid RSStopItem = new Guid("ee07da23-8c5d-4f8a-952a-3a9655aed940");
        public static readonly Guid RSComment = new Guid("069f1550-33db-4545-aada-df6d00b9843c");
        public static readonly Guid RSArticleOperationSetting = new Guid("5888f90c-3c19-492d-b7d0-2738b5922c4a");
        public static readonly Guid RSProductionDateSettingType = new Guid("9cd14384-de74-404a-bdd6-1a60f8a63e28");
        public static readonly Guid RSStopItemCollection = new Guid("ddd26448-8d9d-492e-9be1-e3c1fd1466de");
        public static readonly Guid RSSetupStatusInterval = new Guid("fb412d14-9beb-48db-86a5-18414f78ee02");
        public static readonly Guid RSTimeFilters = new Guid("9e11eab5-4a16-4ed0-bcf5-f196ce761e5e");
        /// <summary>
        /// RSCategorizedStop is the first input ToCompressedEntityType checks, and it maps to
        /// RSCompressedStop. The three suffixed ids after it are separate constants and are not
        /// mapped.
        /// </summary>
        public static readonly Guid RSCategorizedStop = new Guid("D68984AC-485D-420A-9E92-30290E46EE8C");
        public static readonly Guid RSCategorizedStop_IntervalStart = new Guid("6f856111-421d-4c2f-a78d-0de0ee83ebd6");
        public static readonly Guid RSCategorizedStop_IntervalEnd = new Guid("bee2427a-8c0c-4ee6-8482-35cea7b41bcc");
        public static readonly Guid RSCategorizedStop_ProducingUnit = new Guid("87ab6cc3-f61b-48e8-af56-b4ed20a55af8");
        public static readonly Guid RSDimensionPropertyModel = new Guid("BF21899B-6AD4-4561-B8A5-4C0F9418C576");
        public static readonly Guid RSDimensionModel = new Guid("42D279C2-2423-44CF-9A96-60FD292D3CC0");
        public static readonly Guid RSGraphContent = new Guid("2370F529-3848-4FCA-9401-AB930E4B690E");
        public static readonly Guid RSEntityGraphContent = new Guid("a8e6c068-d4fc-4ddd-abf7-ba0346df44f3");
        public static readonly Guid RSReportView = new Guid("49F804A1-CEDC-4A92-8486-555DD1BEDDA7");
        public static readonly Guid RSReportTemplate = new Guid("5BD890D7-249C-48A6-A8C0-DC992C01F523");
        public static readonly Guid RSBlockFlagReportTemplate = new Guid("9474f124-fedb-4e9b-82ae-7bc8c5a38bd1");
        public static readonly Guid RSReleaseFlagReportTemplate = new Guid("0726f872-fb25-4a0c-b844-647e5b1dff33");
        public static readonly Guid RSScreenComponentModel = new Guid("4bb2f037-a7ed-488e-9314-c0a90b2f3dd4");
        public static readonly Guid RSScreenComponent = new Guid("ae523c9a-6950-4d48-af05-0c1c0e611d12");
        public static readonly Guid RSScreen = new Guid("28b7bb95-e0e9-43e9-922c-334f115cad63");
        public static readonly Guid RSReportFilter = new Guid("C5E842E9-0169-458D-B914-8D6017DB6691");
        public static readonly Guid RSReportFilterLink = new Guid("E7352F27-5C73-4F69-B4C8-7F74B54CE31E");
        public static readonly Guid RSReportCollection = new Guid("bbb884f1-6e48-4a64-8c40-f6f1adc96e5d");
        public static readonly Guid RSReportFilterSettings = new Guid("0DB4E80D-061B-49E6-ABD3-463B6EC6D782");
        public static readonly Guid RSXamlDocument = new Guid("92E3574E-E5AD-4944-A9C1-C1423F427501");
        public static readonly Guid RSHtmlLink = new Guid("02ad80ae-5d10-4ba9-9e6c-e40df661cc71");
        public static readonly Guid RSImage = new Guid("3defb11a-3aef-42f9-9af5-5b502011b992");
        public static readonly Guid RSLocalizedString = new Guid("b80ef518-9efb-49b3-8780-2f5d2e44224a");
        public static readonly Guid RSPythonString = new Guid("ac5839fe-0c27-4f65-8447-3fc3a893298e");
        public static readonly Guid RSPythonScript = new Guid("1C87C65F-BAC4-4F0F-A873-90FD3513CCE6");
        public static readonly Guid RSPythonScriptJob = new Guid("2025fedb-fc3f-4945-9877-7e5ee164c25b");
        public static readonly Guid RSQualityReport = new Guid("4E1B5A8D-4376-43E8-8982-835659DB8895");
        public static readonly Guid RSQualityReportItem = new Guid("13563B9C-F8F2-445E-87C9-DE1283C98D9B");
        public static readonly Guid RSQualityReportTemplate = new Guid("3B0D805D-7486-490A-B269-83026F4B83A6");
        public static readonly Guid RSPart = new Guid("821E8776-AFDE-42F2-BE73-DD35EA465230");
        public static readonly Guid RSPackage = new Guid("f3dd7ed2-44c8-42d1-a8a0-eee093f8a803");

        public static readonly Guid RSCustomPage = new Guid("E4805740-003B-4CC4-A629-8D0FB22648C4");

        public static readonly Guid RSViewModelCommand = new Guid("6BEA5243-FCA4-4CAD-816E-DC56565837DB");
        public static readonly Guid RSViewModelBase = new Guid("9219B791-2775-4E82-AE07-F1FCEE462EA3");
        public static readonly Guid EntitySaveOverride = new Guid("c6236b2a-de02-4a83-a4e4-d6620dfe28b7");

        public static readonly Guid KompetensSkiftLag = new Guid("7f0e801d-e356-42d0-86ea-343255247e38");
        public static readonly Guid Sensor = new Guid("24ee6899-1cf0-4ca3-92a2-8923287aad69");

        public static readonly Guid LoadPriority = new Guid("8928628B-6CE7-4E44-9552-EC6D16998ADB");
        public static readonly Guid LoadPriority_EntityType = new Guid("C5A0FF7D-1453-4045-8556-5716DEDC5D37");
        public static readonly Guid LoadPriority_ReturnNoResult = new Guid("60A19DA7-1E73-4D95-B462-69F0916C4C0A");
        public static readonly Guid LoadPriority_PriorityType = new Guid("25C48862-767E-4483-A394-BE16B5DE64B0");
        public static readonly Guid LoadPriority_PostInit = new Guid("42FD4374-4ED5-4579-8B04-668C0F74D330");
        public static readonly Guid LoadPriority_PreInit = new Guid("FEEDDB5A-6B72-49A7-B894-DF956C9FC6DC");
        public static readonly Guid LoadPriority_OnDemand = new Guid("6a38e5e7-f56b-4748-8b29-e201684cee3e");
        public static readonly Guid LoadPriority_All = new Guid("6cd87356-f117-4c2e-8a6b-c18f36b1e078");
        public static readonly Guid LoadPriority_Script = new Guid("d20c32c0-5881-42dc-8651-bfd052da95bf");
        public static readonly Guid LoadPriority_BigObjects = new Guid("6c1d8aee-f266-49bf-a2d0-e17587323b86");
        public static readonly Guid SystemModule_Server = new Guid("5f8db270-a9d7-43ee-926b-4e4e5c45f794");
        public static readonly Guid SystemModule_BigScreen = new Guid("eb3e8dff-0f8d-4d22-a92a-37df72c48e90");
        public static readonly Guid SystemModule_OfficeTools = new Guid("5f8db270-a9d7-43ee-926b-4e4e5c45f794");
        public static readonly Guid SystemModule_OperatorTools = new Guid("8725a257-c6ed-48b8-9ca8-f3800ec10309");
        public static readonly Guid RSScrapBase = new Guid("856a5cc4-555c-4f61-9181-1471597993d9");
        public static readonly Guid RSProductionLogEntry = new Guid("3001fb5b-a270-40fc-b1da-fd606697b3d0");
        public static readonly Guid RSWeightReport = new Guid("23d73a27-7781-47dd-84e7-aad31ae3c0b3");
        public static readonly Guid ClientStatistics = new Guid("d1471858-f626-4d29-b48d-dd1704dcab81");
        /// <summary>
        /// These ids extend the RSEntityDefinition_ group started higher up. Like the earlier ones,
        /// they are plain constants that no method here reads.
        /// </summary>
        public static readonly Guid RSEntityDefinition_Methods = new Guid("95549cdd-aa06-4f21-a451-721c65a5e55d");
        public static readonly Guid RSEntityDefinition_Parameters = new Guid("09e51c9c-3534-4821-9e7f-465b8d9aa85d");
        public static readonly Guid RSEntityDefinition_MethodDataTypes = new Guid("3e626118-301f-469c-899d-02b5705ed252");
        public static readonly Guid RSEntityDefinition_MethodParametersDataTypes = new Guid("b13342c2-a0d9-4a7a-b7c7-cbfd821d79f2");

        public static readonly Guid RSVoid = new Guid("EEEB91B0-1790-4A4F-80B4-D0662247B97E");

        /// <summary>
        /// RSMethodDefinition and RSMethodParameterDefinition below each sit beside their suffixed
        /// ids by convention only. Nothing in this class ties the members of either group together.
        /// </summary>
        public static readonly Guid RSMethodDefinition = new Guid("c2fac47c-66ed-4443-8008-574c17a13a59");
        public static readonly Guid RSMethodDefinition_ReturnDataType = new Guid("dceb3837-bedd-41c8-9505-e7fed7a9e66e");
        public static readonly Guid RSMethodDefinition_Caption = new Guid("8d78b858-9d82-4938-90fd-c3e21776ab82");
        public static readonly Guid RSMethodDefinition_MethodBody = new Guid("b8cb3b5e-d5b3-491c-980e-3ca7d2ed3912");
        public static readonly Guid RSMethodDefinition_EntityDefinition = new Guid("241130e9-cbd5-444b-a535-197fad8296b2");
        public static readonly Guid RSMethodDefinition_GenerateCommand = new Guid("0249a681-5145-4420-8e1e-57d6708c7ac5");

        public static readonly Guid RSMethodParameterDefinition = new Guid("e4f9ac8d-908e-48d1-8f7c-33d3f396ddb6");
        public static readonly Guid RSMethodParameterDefinition_MethodDefinition = new Guid("ac9c714d-a97e-47a4-8f2d-b162250b2cbc");
        public static readonly Guid RSMethodParameterDefinitionn_Caption = new Guid("0a02e716-8da3-40a7-862d-b796ab4fc314");
        public static readonly Guid RSMethodParameterDefinition_DataType = new Guid("d940c4db-ae6a-498e-8eae-d3f9e54ee04d");
        public static readonly Guid RSMethodParameterDefinition_Position = new Guid("6d1e7f9f-96a0-4e39-9d51-2b9dcd07da83");

        public static readonly Guid RSStation = new Guid("73368b78-fdc7-47d5-97a6-37ac83b0209e");
        public static readonly Guid RSStreamOperation = new Guid("f8c9f493-38df-47b6-ad42-5774cd5ac69f");
        public static readonly Guid RSStreamOperationsView = new Guid("5deeea2f-c404-494c-af94-23eaa45da700");

        public static readonly Guid RSGraph = new Guid("f04a0135-76d8-4d67-b0ef-58e309d104b8");
        public static readonly Guid RSArticleFlow = new Guid("84236c8d-b6da-4110-b0c4-7e62cfd28947");
        public static readonly Guid RSNode = new Guid("d17de03b-5a8d-49fd-8166-f4e314e117cd");
        public static readonly Guid RSNodeLink = new Guid("007d5d2a-c8c4-4dfd-80a0-11b6af818cdf");
        public static readonly Guid RSAutomaticLink = new Guid("4c3cccd0-f324-4ae0-827f-4b830541be2a");
        public static readonly Guid ProductionFlowGraph = new Guid("53777d4d-eeb0-4b0a-bc11-9844b8bda217");
        public static readonly Guid PlanningGroupNode = new Guid("bec958ee-356c-449a-98a4-8929cc83f5e4");
        public static readonly Guid ProducingUnitNode = new Guid("c358c415-4523-4fa4-8c6f-d6bc7bae77cf");
        public static readonly Guid ProductionFlowLink = new Guid("9817cc26-e1e9-497e-91a7-8438cc850977");
        public static readonly Guid RSOnScreenKeyboard = new Guid("b4f60591-eea1-49cd-b32c-f117a8b8e7ed");
        public static readonly Guid RSMetricDefinition = new Guid("c3c34aae-0f6e-40de-9090-a5e25d4cee85");
        public static readonly Guid RSWeekDay = new Guid("02ca265b-91fa-4ebe-879f-1d5bfdfae9cd");
        public static readonly Guid RSWebServiceIoGateway = new Guid("b31580cc-9410-452d-a5d8-e93b32ed0375");
        public static readonly Guid RSWebServiceIoGatewayInput = new Guid("189f0fdc-bbeb-45b4-b55d-e1cc7452832d");
        public static readonly Guid RSExtendedCycleSignalAction = new Guid("a0842e43-6f8c-417e-84e0-6833ee402e53");
        public static readonly Guid RSReadMeItem = new Guid("1b445b9a-63c5-445a-8539-159814d13ba0");
        public static readonly Guid OPMenuManualStopHandling = new Guid("119ddc03-25f4-4487-82ca-b9ee0d03a277");
        public static readonly Guid RSMobilePage = new Guid("c2d2a72c-e176-448a-9eee-4a3f1489e87f");
        public static readonly Guid RSMobileMenu = new Guid("a4be3d2a-b581-4dc2-ba18-33708f4fa639");
        public static readonly Guid RSMobilePayloadCalculator = new Guid("0daae28c-f7aa-4e3c-92ab-e793ce88adf4");
        public static readonly Guid ProductFeature = new Guid("ba0928df-f6bc-44ea-9c83-9e1523d365f3");
        public static readonly Guid ProductFeatureSetting = new Guid("1c85bf5b-c0cd-4192-a0b6-272ef8119d2f");
        public static readonly Guid OperatorToolsHeaderField = new Guid("0b776f7f-8ee8-4acf-810a-6c5d861a497e");
        public static readonly Guid RSProduct = new Guid("8c11dd45-5611-4fb6-867b-08de2d26e3f5");
        public static readonly Guid GeneratedSettingItem = new Guid("c4287167-081f-41ff-9bf9-b564bba1311e");
        public static readonly Guid MenuSettingItem = new Guid("f6a7bf62-c7fd-4ebc-8b83-cc6af78b1752");
        public static readonly Guid SettingMenu = new Guid("eb92d2a7-7d63-4322-8497-ef7bdb8daeba");
        public static readonly Guid SettingCategoryItem = new Guid("b46b4025-4550-472a-8198-1fea2f97b0ed");
        public static readonly Guid RSNpsItem = new Guid("bff1dca3-e73a-4648-86f1-172face6b2fe");
        public static readonly Guid RawValueParser = new Guid("28fe889e-e260-49cd-9539-f24f4dbcda68");
        public static readonly Guid SummaryValueParser = new Guid("8e6adbe8-8001-4c5f-800e-f3f51d4c2738");
        public static readonly Guid RSIoTInputValueParser = new Guid("b636200c-5571-4fbb-9be9-679efd03f25f");
        public static readonly Guid PowerSource = new Guid("efdba573-8467-4a48-b94e-bd1a6bede895");
        public static readonly Guid ElectricityPrice = new Guid("be6e4b34-9a15-49a2-abc7-438124b533dc");
        public static readonly Guid CO2e = new Guid("d279550c-59c7-4aaa-afca-03ee6bd3aef3");
        public static readonly Guid MQTTDataTag = new Guid("47320308-7129-4614-909a-2299411ed8b1");
        public static readonly Guid RSDataPackage = new Guid("029ed7ed-be37-44fb-81ac-3bce010e8f66");
        public static readonly Guid RSDataPackage_Data = new Guid("01912d57-f18b-49b4-a2e9-bdcc61c3ccba");


        /// <summary>
        /// The compressed ids from here on are the outputs of ToCompressedEntityType and the inputs
        /// of FromCompressedEntityType. RSCompressedBase itself appears in neither mapping nor in
        /// IsCompressedEntityType. Both mappings therefore return it unchanged, and the membership
        /// test returns false for it.
        /// </summary>
        public static readonly Guid RSCompressedBase = new Guid("8b5eff13-4bac-5e6f-8f3a-4d7d1e4e4e42");
        /// <summary>
        /// RSCompressedStop is the first id tested by FromCompressedEntityType and
        /// IsCompressedEntityType, so for this input both methods return after a single comparison.
        /// </summary>
        public static readonly Guid RSCompressedStop = new Guid("7c4e8f12-3a9b-4d6e-8f1a-2b5c9d0e3f41");
        public static readonly Guid RSCompressedShiftInstance = new Guid("8d5f9013-4bac-5e7f-902b-3c6dae1f4042");
        public static readonly Guid RSCompressedShiftBreak = new Guid("9e609124-5cbd-6f80-a13c-4d7ebf025153");
        public static readonly Guid RSCompressedCycle = new Guid("af712235-6dce-7081-b24d-5e8fc0626264");
        public static readonly Guid RSCompressedScrap = new Guid("b0823346-7edf-8192-c35e-6f9fd1737375");
        public static readonly Guid RSCompressedRework = new Guid("c1934457-8fe0-92a3-d46f-7090e4848486");
        public static readonly Guid RSCompressedProducingUnitWorkTime = new Guid("d2a45568-90f1-a3b4-e570-8181f5959597");
        public static readonly Guid RSCompressedOrderUsage = new Guid("e3b56679-a102-b4c5-f681-9292a6a6a6a8");
        public static readonly Guid RSCompressedArticleUsage = new Guid("f4c6778a-b213-c5d6-0792-a3a3b7b7b7b9");
        /// <summary>
        /// FromCompressedEntityType maps this id to RSProducingUnitCycle. ToCompressedEntityType
        /// never returns it, because RSProducingUnitCycle compresses to RSCompressedCycle instead.
        /// This id is recognised only on the way back and in the membership test.
        /// </summary>
        public static readonly Guid RSCompressedWorkTimeCycle = new Guid("05d7889b-c324-d6e7-18a3-b4b4c8c8c8ca");
        public static readonly Guid RSCompressedProducingUnitWorkTimeScrap = new Guid("16e899ac-d435-e7f8-29b4-c5c5d9d9d9db");
        public static readonly Guid RSCompressedProducingUnitWorkTimeRework = new Guid("27f9aabd-e546-f809-3ac5-d6d6eaeaebec");
        public static readonly Guid RSCompressedProducingUnitWorkTimeProducedUnit = new Guid("380abbce-f657-091a-4bd6-e7e7fbfbfbfd");
        public static readonly Guid RSCompressedProductionOrder = new Guid("491bccef-0768-1a2b-5ce7-f8f80c0c0c0e");
        /// <summary>
        /// This is the single compressed target for both production-data types.
        /// FromCompressedEntityType turns it into RSPulseProductionData, so RSProductionData does
        /// not survive a round trip.
        /// </summary>
        public static readonly Guid RSCompressedProductionData = new Guid("5a2cddf0-1879-2b3c-6df8-09091d1d1d1f");

        /// <summary>
        /// Field ID for compressed entity data.
        /// </summary>
        public static readonly Guid RSCompressedEntityData = new Guid("6b3deef1-298a-3c4d-7e09-1a1a2e2e2e20");

        /// <summary>
        /// Field ID for compressed entity delete messages.
        /// </summary>
        public static readonly Guid RSCompressedEntityDelete = new Guid("7c4eff02-3a9b-4d5e-9f2b-3c6d0f3f3f31");

        /// <summary>
        /// Determines whether a field ID indicates a compressed snapshot message.
        /// </summary>
        public static bool IsCompressedSnapshotField(Guid fieldId)
        {
            // The method returns true only for the two field ids declared just above and false for
            // every other value. It has no failure case and reads no state besides those two
            // readonly fields.
            return fieldId == RSCompressedEntityData || fieldId == RSCompressedEntityDelete;
        }

        /// <summary>
        /// Determines whether a ChangeBase carries a compressed snapshot.
        /// </summary>
        public static bool IsCompressedSnapshotChange(DataRepositoryShared.Syncronization.ChangeBase change)
        {
            // A null change is classed as not a snapshot instead of throwing. Callers can
            // therefore pass a change they have not checked for null.
            if (change == null)
                return false;

            // The entity type is obtained through CompressedEntityChange.GetEntityTypeId. This
            // check runs first, so a change on an uncompressed type returns false even if it
            // carries a new entity or one of the snapshot field ids.
            var entityTypeId = CompressedEntityChange.GetEntityTypeId(change);
            if (!IsCompressedEntityType(entityTypeId))
                return false;

            // A change carrying a NewEntity counts as a snapshot whatever its FieldID. For
            // example, a change on RSCompressedStop with a new entity and any field id returns
            // true here without reaching the field test.
            if (change.NewEntity != null)
                return true;

            // Without a new entity, the field id decides the result. A change on RSCompressedCycle
            // whose FieldID is RSCompressedEntityDelete returns true, while one naming any other
            // field returns false.
            return IsCompressedSnapshotField(change.FieldID);
        }

        // Mapping between uncompressed type → compressed type
        public static Guid ToCompressedEntityType(Guid entityTypeId)
        {
            // Each test compares by value and returns on the first match. Any id on none of these
            // lines, including every compressed id, comes back unchanged, so applying the method
            // twice gives the same result as applying it once. For example, RSShiftBreakInstance
            // yields RSCompressedShiftBreak, and RSShiftBreakInstanceTemplate yields itself.
            if (entityTypeId == RSCategorizedStop) return RSCompressedStop;
            if (entityTypeId == RSShiftInstance) return RSCompressedShiftInstance;
            if (entityTypeId == RSShiftBreakInstance) return RSCompressedShiftBreak;
            if (entityTypeId == RSProducingUnitCycle) return RSCompressedCycle;
            if (entityTypeId == RSProducingUnitScrap) return RSCompressedScrap;
            if (entityTypeId == RSProducingUnitRework) return RSCompressedRework;
            if (entityTypeId == RSProducingUnitWorkTime) return RSCompressedProducingUnitWorkTime;
            if (entityTypeId == RSOrderUsage) return RSCompressedOrderUsage;
            if (entityTypeId == RSArticleUsage) return RSCompressedArticleUsage;
            if (entityTypeId == RSProducingUnitWorkTimeProducedUnit) return RSCompressedProducingUnitWorkTimeProducedUnit;
            if (entityTypeId == RSProducingUnitWorkTimeScrap) return RSCompressedProducingUnitWorkTimeScrap;
            if (entityTypeId == RSProducingUnitWorkTimeRework) return RSCompressedProducingUnitWorkTimeRework;
            if (entityTypeId == RSProductionOrder) return RSCompressedProductionOrder;
            // This line and the next send two different inputs to one output, so the mapping is
            // not one-to-one. RSProductionData becomes RSCompressedProductionData, which
            // FromCompressedEntityType turns into RSPulseProductionData rather than
            // RSProductionData.
            if (entityTypeId == RSPulseProductionData) return RSCompressedProductionData;
            if (entityTypeId == RSProductionData) return RSCompressedProductionData;
            // An unknown type is passed through unchanged, with no exception and no sentinel.
            // Callers cannot tell from the result alone whether any mapping took place, unless
            // they compare it with the input.
            return entityTypeId;
        }

        // Mapping between compressed type → uncompressed type
        public static Guid FromCompressedEntityType(Guid compressedEntityTypeId)
        {
            // This method mirrors the forward mapping with one extra input. It has 15 tests, while
            // ToCompressedEntityType has 14 distinct outputs, and the extra input is
            // RSCompressedWorkTimeCycle. The first match wins, and unlisted ids, including every
            // uncompressed type, come back unchanged.
            if (compressedEntityTypeId == RSCompressedStop) return RSCategorizedStop;
            if (compressedEntityTypeId == RSCompressedShiftInstance) return RSShiftInstance;
            if (compressedEntityTypeId == RSCompressedShiftBreak) return RSShiftBreakInstance;
            if (compressedEntityTypeId == RSCompressedCycle) return RSProducingUnitCycle;
            if (compressedEntityTypeId == RSCompressedScrap) return RSProducingUnitScrap;
            if (compressedEntityTypeId == RSCompressedRework) return RSProducingUnitRework;
            if (compressedEntityTypeId == RSCompressedProducingUnitWorkTime) return RSProducingUnitWorkTime;
            if (compressedEntityTypeId == RSCompressedOrderUsage) return RSOrderUsage;
            if (compressedEntityTypeId == RSCompressedArticleUsage) return RSArticleUsage;
            // Both RSCompressedCycle and this id decode to RSProducingUnitCycle. In this
            // direction, two compressed ids therefore share one uncompressed type.
            if (compressedEntityTypeId == RSCompressedWorkTimeCycle) return RSProducingUnitCycle;
            if (compressedEntityTypeId == RSCompressedProducingUnitWorkTimeProducedUnit) return RSProducingUnitWorkTimeProducedUnit;
            if (compressedEntityTypeId == RSCompressedProducingUnitWorkTimeScrap) return RSProducingUnitWorkTimeScrap;
            if (compressedEntityTypeId == RSCompressedProducingUnitWorkTimeRework) return RSProducingUnitWorkTimeRework;
            if (compressedEntityTypeId == RSCompressedProductionOrder) return RSProductionOrder;
            // This test decodes only to the pulse variant. A change whose type was compressed from
            // RSProductionData therefore comes back typed as RSPulseProductionData.
            if (compressedEntityTypeId == RSCompressedProductionData) return RSPulseProductionData;
            // As in the forward mapping, an unknown id is returned as is. For example,
            // RSShiftInstance passed in here is returned unchanged because it is not a compressed
            // id.
            return compressedEntityTypeId;
        }

        /// <summary>
        /// The membership test covers the same 15 ids that FromCompressedEntityType recognises. A
        /// new compressed type must be added here as well as to both mappings. Otherwise
        /// IsCompressedSnapshotChange rejects its changes and the mappings pass it through
        /// unchanged.
        /// </summary>
        public static bool IsCompressedEntityType(Guid entityTypeId)
        {
            // Short-circuit evaluation stops at the first equal id. For RSCompressedStop the first
            // comparison already yields true. An uncompressed id such as RSCategorizedStop runs
            // all 15 comparisons and yields false.
            return entityTypeId == RSCompressedStop
                || entityTypeId == RSCompressedShiftInstance
                || entityTypeId == RSCompressedShiftBreak
                || entityTypeId == RSCompressedCycle
                || entityTypeId == RSCompressedScrap
                || entityTypeId == RSCompressedRework
                || entityTypeId == RSCompressedProducingUnitWorkTime
                || entityTypeId == RSCompressedOrderUsage
                || entityTypeId == RSCompressedArticleUsage
                || entityTypeId == RSCompressedWorkTimeCycle
                || entityTypeId == RSCompressedProducingUnitWorkTimeScrap
                || entityTypeId == RSCompressedProducingUnitWorkTimeRework
                || entityTypeId == RSCompressedProducingUnitWorkTimeProducedUnit
                || entityTypeId == RSCompressedProductionOrder
                || entityTypeId == RSCompressedProductionData;
        }
    }
}
