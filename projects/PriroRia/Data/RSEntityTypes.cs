// ReSharper disable once CheckNamespace
namespace PriroRia.Data
{
    /// <summary>
    /// Holds named System.Guid values, one per public static field, and nothing else. There are no
    /// methods and no lookup from a value back to its name. Being a static class, it cannot be
    /// instantiated or inherited, so callers read members as RSEntityTypes.Name. With no static
    /// constructor, the runtime runs all the field initializers at some point before the first
    /// field is read, and it does so once per application domain even when several threads touch
    /// the class at the same time.
    /// </summary>
    public static class RSEntityTypes
    {
        /// <summary>
        /// Each initializer calls the Guid(string) constructor, which parses the 36-character
        /// hyphenated form used on every line here. If one string were malformed, for example with
        /// a hex digit dropped, the constructor would throw FormatException. The runtime would wrap
        /// that in TypeInitializationException, and every later access to any member of this class
        /// would fail, not only the broken one. A C# const cannot hold a Guid, so these are plain
        /// static fields. That keeps them out of switch case labels and attribute arguments, which
        /// accept only constants.
        /// </summary>
        public static System.Guid Butler = new System.Guid("9270b6a7-9fda-4deb-8ffe-99e3a29bee5f");
        /// <summary>
        /// No initializer reads another field. The order of the lines therefore changes only when
        /// each value is built, never what it is, and members can be moved or regrouped without
        /// changing any stored value.
        /// </summary>
        public static System.Guid ButlerJob = new System.Guid("dc4f7e7d-5a54-455e-b163-c21c99bbc85e");
        public static System.Guid ButlerJobDescription = new System.Guid("cc02b434-f5f6-40cc-ab88-0402e0c9d779");
        public static System.Guid RSInstallation = new System.Guid("d5b1cad4-42b9-4e4a-8bf4-57a57cb601b3");
        /// <summary>
        /// This literal is uppercase while most of its neighbours are lowercase. Guid parsing
        /// ignores the letter case of hex digits, so "CABC956E-29E5-4616-B224-25CCC336FB4D" yields
        /// the same 16 bytes as the all-lowercase spelling. Equality checks against values parsed
        /// from either form succeed.
        /// </summary>
        public static System.Guid RSEntityType = new System.Guid("CABC956E-29E5-4616-B224-25CCC336FB4D");
        /// <summary>
        /// Guid is a struct, so reading a member copies its 16 bytes into the caller's variable. A
        /// caller that stores the value keeps that copy, independent of the field it came from.
        /// </summary>
        public static System.Guid RSComponentInstance = new System.Guid("0d652732-05ef-47a3-b0e9-3a0c82d404b0");
        public static System.Guid RSServerInstance = new System.Guid("2d50cc93-7bd1-4d49-b648-745bb1a9ef29");
        /// <summary>
        /// Equality through == or Equals compares the full 16-byte value, and GetHashCode is
        /// computed from that value. These members therefore work as Dictionary or HashSet keys,
        /// and any Guid parsed from the same text, in either letter case, finds the same entry.
        /// </summary>
        public static System.Guid RSArticleType = new System.Guid("ec5fd64f-bb5d-4c3e-85f7-f917bfb3f7b4");
        
        /// <summary>
        /// Not every name in this class carries the RS prefix. Callers bind to each exact
        /// identifier, so renaming a member breaks every use of it at compile time while the stored
        /// value stays the same.
        /// </summary>
        public static System.Guid PageDiagnostic = new System.Guid("186d0abb-19e8-434f-b396-e3693bb0bae8");

        /// <summary>
        /// Blank lines between groups are only layout. The compiler treats every field alike, and
        /// nothing in the class records which group a member sits in or links members that sit
        /// together.
        /// </summary>
        public static System.Guid RSReportPrintJobCollection = new System.Guid("f456589d-2105-4041-b6dd-d9fb6263ebb7");
        public static System.Guid RSReportPrintJob = new System.Guid("4b84e6cf-3710-420e-9dcd-0a4f63d976fd");
        public static System.Guid RSCategoryStatusInterval = new System.Guid("112f8bd0-f309-41fb-9d77-296f3fed5517");
        public static System.Guid RSStationOnOffSignalAction = new System.Guid("ADA2D599-189D-4B5A-B5CA-118FEBEA0557");
        public static System.Guid RSDiffAmountCounterSignalAction = new System.Guid("ADD4B254-ACA8-4239-9BAF-8D420E5ED28C");
        public static System.Guid RSScrapSignalAction = new System.Guid("ddd47aad-6568-4e62-9d28-ab6a49d04957");
        
        public static System.Guid RSResponseMessage = new System.Guid("38533054-B5CA-4BD6-B44B-CD9CC04EF864");
        public static System.Guid RSAlertMessage = new System.Guid("6f6cf233-14e8-4a90-9c67-bd4b11402ed0");
        public static System.Guid RSTimedPage = new System.Guid("2B217333-38B4-4492-B696-FD0C86A505DE");

        /// <summary>
        /// The three ProxyItem members are separate values. Apart from the shared word in their
        /// names, nothing here relates one to another, and none is computed from the others.
        /// </summary>
        public static System.Guid RSDataProxyItem = new System.Guid("4b1bcd46-c52f-4878-9846-e5b39307338f");
        public static System.Guid RSViewModelProxyItem = new System.Guid("2b53f205-281a-4b24-a939-d07935765444");
        public static System.Guid RSEventProxyItem = new System.Guid("86f83f13-fff5-472d-ac28-2927aa9398af");

        public static System.Guid RSObservableCollection = new System.Guid("4f4621df-faf7-4607-9c0f-789edf316f8d");
        public static System.Guid RSRelayCommandWithParameter = new System.Guid("e034496b-0184-49e0-a17e-b7075487e070");
        public static System.Guid RSRelayCommand = new System.Guid("0374933e-65df-4c64-89a2-cbd8a5c45b12");
        
        public static System.Guid RSOrderUsage = new System.Guid("f7c681c7-730a-4255-b261-9457080bd8ce");
        
        /// <summary>
        /// RSReworkReasonSchedule.ToString() returns "d81472bf-3ba9-4b0f-af72-d39079681d97" in
        /// lowercase, not the uppercase text written here. An ordinal string comparison between the
        /// two spellings reports them unequal, while comparing the parsed Guid values reports them
        /// equal. Text read back from storage should therefore be parsed to Guid before it is
        /// compared with these members.
        /// </summary>
        public static System.Guid RSReworkReasonSchedule = new System.Guid("D81472BF-3BA9-4B0F-AF72-D39079681D97");
        public static System.Guid RSReworkReason = new System.Guid("B98055B1-2DC8-43D8-B862-489F2C8809D4");
        public static System.Guid RSProducingUnitWorkTimeRework = new System.Guid("C6E29308-9EF7-48AE-97A5-BA458697127F");
        public static System.Guid RSProducingUnitRework = new System.Guid("B290C289-2FEC-445E-B5C9-D1C04B65B7E1");

        /// <summary>
        /// The ProducingUnitWorkTime members here and in the rework group above use related names,
        /// but each holds its own independent value. Picking the wrong one compiles without error
        /// and simply matches different data.
        /// </summary>
        public static System.Guid RSProducingUnitWorkTimeScrap = new System.Guid("e3c41ae0-8d7c-415b-b5de-01a5ec375e94");
        public static System.Guid RSProducingUnitScrap = new System.Guid("80723111-b244-4d0e-94c0-d122ecf35237");
        public static System.Guid RSProducingUnitWorkTimeProducedUnit = new System.Guid("A24F8C22-1D6A-43DB-8BBA-49A95936B15E");


        public static System.Guid RSScrapReasonSchedule = new System.Guid("F84DD364-E73A-400E-AEC6-D782523F8BE0");
        public static System.Guid RSScrapReason = new System.Guid("90E0B02F-A3F4-4FD6-9417-E65B6CFA4845");
        
        public static System.Guid RSStopReasonSchedule = new System.Guid("C1424421-3962-4EC6-90A9-8D613171C0EA");
        public static System.Guid RSStopReason = new System.Guid("7F5047D3-3F3E-4E19-8277-3E85180DCF95");
        
        public static System.Guid RSPage = new System.Guid("9CB3CB7E-9FBA-48D0-AC76-53D88CE78223");
        public static System.Guid RSPageParameter = new System.Guid("151bea32-bbdf-4feb-9c24-2d1f1b1f77d3");
        public static System.Guid RSPageHistory = new System.Guid("1ce65234-4693-4ae4-8c82-40c4349eee0d");
        public static System.Guid RSLogItem = new System.Guid("f36db7f3-ab8f-440c-8ee4-1838443599a3");


        /// <summary>
        /// The members from RSBool through RSFieldChangeHistorySetting carry the names of primitive
        /// and text kinds, but each is only a Guid. Nothing in this class ties RSBool to
        /// System.Boolean or RSInt to System.Int32. Any such mapping has to live in code that reads
        /// these fields.
        /// </summary>
        public static System.Guid RSBool = new System.Guid("be654e4f-06d7-4505-8601-9ef56a8b7e52");
        public static System.Guid RSDouble = new System.Guid("0b370d98-373e-45ba-a4cf-4b9d3188ff4d");
        public static System.Guid RSLong = new System.Guid("4acd38bd-bf87-4219-a55a-24f9fca2d43f");
        public static System.Guid RSInt = new System.Guid("01e27530-18e8-45c8-b7b3-ebd397ae227b");
        /// <summary>
        /// RSDateTime and RSCustomField are written in uppercase among lowercase neighbours. As
        /// with the other mixed-case literals, this changes nothing about the parsed value.
        /// </summary>
        public static System.Guid RSDateTime = new System.Guid("38020894-77E3-11E0-8E56-22CE4824019B");
        public static System.Guid RSString = new System.Guid("16a29460-4c99-42d3-af0f-2d77d369331e");
        public static System.Guid RSGuid = new System.Guid("e4e9adc5-dd65-49c9-8427-6c444f5d6c56");
        public static System.Guid RSReferenceMany = new System.Guid("5c9abf4d-dcd8-4d96-8246-04ec5cf0bf54");
        public static System.Guid RSReferenceSingle = new System.Guid("586cdb79-41db-47c2-b7d2-46e76603c20b");
        public static System.Guid RSObject = new System.Guid("6d8afa6a-c5b7-4808-9e57-f603aaf03ff7");
        public static System.Guid RSExpression = new System.Guid("c16b8855-dc0c-418f-bad9-4cc2ad0b96e6");
        public static System.Guid RSDynamic = new System.Guid("4268916a-f2a6-4cd4-a04e-e0d06dd0cbc8");
        public static System.Guid RSCustomField = new System.Guid("B34859CE-86C8-11E0-9C44-71214924019B");
        public static System.Guid RSHTMLString = new System.Guid("a9f782ab-04bd-40e5-aa2f-a4f57f77eabf");
        public static System.Guid RSXAMLString = new System.Guid("816a8efb-5faa-45e4-92e9-c14ce8d1d62a");
        public static System.Guid RSPathString = new System.Guid("3d7512ca-336e-45ad-9f2d-359bfaa2e3da");
        public static System.Guid RSFieldChangeHistorySetting = new System.Guid("088fdfd8-9126-49cb-9afc-3472097f9229");

        /// <summary>
        /// RSChangeHistoryItem is declared apart from RSFieldChangeHistorySetting. Where a member
        /// appears in the file has no effect on how it is found, since every use goes through its
        /// name.
        /// </summary>
        public static System.Guid RSChangeHistoryItem = new System.Guid("d2b0b210-bb3e-4a87-804b-735c82d000ef");
        
        public static System.Guid RSOEEDataItemFieldOverrideScript = new System.Guid("80a1483f-2826-4b43-b772-be2806c9eae7");
        
        public static System.Guid RSEmptyEntity = new System.Guid("0d49b5ad-383f-4345-8ed1-7c0fd09a3b64");
        public static System.Guid RSEmptyTimeSpanEntity = new System.Guid("655d2c5f-344f-4465-8d14-4e6751eae717");



        /// <summary>
        /// RSSection and RSStartSection, declared much further down, are two unrelated values
        /// despite the shared word. Code that needs both must reference each by its own name.
        /// </summary>
        public static System.Guid RSSection = new System.Guid("20289732-AE8E-4925-BD56-6010DE7CB1DE");

        public static System.Guid RSOperatorWorkTime = new System.Guid("AA2D7F0F-A304-4548-A49E-F10B15B76A1C");
        
        public static System.Guid RSColor = new System.Guid("36b18fb5-b7ff-4c50-8b96-5e2e7371d3d8");

        public static System.Guid RSSystemMessage = new System.Guid("78d31a0b-76a2-42fe-996a-68aec4e6a014");
        /// <summary>
        /// Names with an underscore, such as RSSystemMessage_TimeStamp, repeat the name of an
        /// earlier member as a prefix. That link exists only in the identifiers: the Guid after the
        /// underscore is not derived from RSSystemMessage's value and cannot be computed from it.
        /// </summary>
        public static System.Guid RSSystemMessage_TimeStamp = new System.Guid("89990d6a-987f-4681-9cc1-50181ae5d744");
        public static System.Guid RSSystemMessage_Header = new System.Guid("c18450f3-5e0c-4784-b101-3f0e08addbde");
        public static System.Guid RSSystemMessage_MessageType = new System.Guid("23d87976-e99c-4969-ab82-653b82e82e69");
        public static System.Guid RSSystemMessage_Message = new System.Guid("86984f8b-d4a1-46bf-972e-98b7643a19d1");
        
        public static System.Guid RSMessageReciever = new System.Guid("2e991b4d-7bcc-4284-a752-566ab5379878");
        public static System.Guid RSAddress = new System.Guid("0542e0e2-44aa-4a9a-a85e-aeb92b8fc51a");
        public static System.Guid RSMessage = new System.Guid("76b7ef0f-e7df-4ed2-ae84-862e1706b7bf");
        public static System.Guid RSMessageRecieverBase = new System.Guid("3e87f8ee-09cd-4f0a-ac61-81facb875a2f");
        public static System.Guid RSMessageOriginal = new System.Guid("23d177cc-243d-4930-9807-35f7303bfe3b");
        /// <summary>
        /// RSSMSQueueItem and RSEmailQueueItem are uppercase literals like several others. Their
        /// ToString output will be lowercase, so logs or stored text show a different spelling from
        /// what appears here.
        /// </summary>
        public static System.Guid RSSMSQueueItem = new System.Guid("561A0A67-CEBC-48D7-B618-5B48419DF5EB");
        public static System.Guid RSEmailQueueItem = new System.Guid("68A3A021-9DC2-4878-9100-9760BF27B6B1");
        
        public static System.Guid RSProductionOrder = new System.Guid("0e457049-c9c2-46d1-bc5e-58bc4cb28e07");
        
        public static System.Guid RSWorkflow = new System.Guid("7CBACDBF-9B22-4D80-8C40-8A215414E5E1");
        /// <summary>
        /// RSWorkflowXmlString belongs to the workflow group only by name. Its value is as
        /// unrelated to RSWorkflow's as any other pair in the class.
        /// </summary>
        public static System.Guid RSWorkflowXmlString = new System.Guid("e7603cbc-6cf1-40ee-a2e6-6dfe2bbd0f8c");
        
        public static System.Guid RSSystemEvent = new System.Guid("1A1920CF-106D-47D6-8974-FD8273A977F7");
        public static System.Guid RSSystemEventWorkflowBinding = new System.Guid("221ce6e2-433f-4b6f-a871-29e69991449b");
        
        public static System.Guid RSIntegrationImportEntities = new System.Guid("da96a5c0-bb71-4ca6-9da9-ee58c69103c8");
        
        public static System.Guid RSLanguage = new System.Guid("34971409-b23d-443a-99a8-d272894cb6f9");
        public static System.Guid RSLanguageString = new System.Guid("fa1623a9-8679-499c-97cd-82f07c5fe903");
        public static System.Guid RSOperatorToolsConfiguration = new System.Guid("7387975e-e152-42d5-a398-fe788e959b92");
        
        public static System.Guid RSSystemConfiguration = new System.Guid("da6bee7a-3c50-409c-a145-a1e6e6c7fd17");

        /// <summary>
        /// The component group pairs a base member with three RSComponent_ members.
        /// RSComponentSetting below follows the same pattern with three RSComponentSetting_ members
        /// of its own.
        /// </summary>
        public static System.Guid RSComponent = new System.Guid("080df630-dc6f-4721-89a0-35be6f98d7d0");
        public static System.Guid RSComponent_ComponentCaptionField = new System.Guid("c621b512-8d2f-43a2-8ae3-7c863b2fddd6");
        public static System.Guid RSComponent_ComponentDescriptionField = new System.Guid("012fad5e-9405-40de-ae60-373c43562ea0");
        public static System.Guid RSComponent_ComponentSettingsReference = new System.Guid("a57dc487-c523-47e1-858f-2ef868a866aa");
                
        public static System.Guid RSComponentSetting = new System.Guid("79086188-6d1e-41d3-9b21-94a1e99d9547");
        public static System.Guid RSComponentSetting_Component = new System.Guid("9e52bc1c-f63f-41a7-973a-5d5ab15d106f");
        public static System.Guid RSComponentSetting_SettingName = new System.Guid("34510505-74da-49c0-8b14-100eccb5929a");
        public static System.Guid RSComponentSetting_SettingValue = new System.Guid("0db001e3-2e6a-4d87-97eb-4d9560a84c74");

        
        /// <summary>
        /// RSSystemManager has seven members with its prefix directly after it. RSCacheManager,
        /// RSUserManager, RSDataManager and RSPluginManager each have a SystemManagerReference
        /// member of their own, and those hold values distinct from the RSSystemManager_ members
        /// that point the other way.
        /// </summary>
        public static System.Guid RSSystemManager = new System.Guid("718291f7-2d4e-4053-9446-dc3550d5676f");
        public static System.Guid RSSystemManager_InstallationIDField = new System.Guid("61b0036b-a50f-409f-b569-f1bc0adffb20");
        public static System.Guid RSSystemManager_CacheManagerReference = new System.Guid("b91bd056-cebb-411c-958f-b016c5a47f11");
        public static System.Guid RSSystemManager_UserManagerReference = new System.Guid("58f6cf2b-3fbc-4bf2-9e24-4a1d97e135c8");
        public static System.Guid RSSystemManager_DataManagersReference = new System.Guid("945d8f37-1294-44c6-a085-f818082867af");
        public static System.Guid RSSystemManager_DefaultDataManagerReference = new System.Guid("af7a1aa2-3184-48bd-b836-0f45dba82371");
        public static System.Guid RSSystemManager_PluginManagersReference = new System.Guid("b7d4a1f8-9207-47f8-a73c-753b16219be5");
        public static System.Guid RSSystemManager_ComponentsReference = new System.Guid("fbc89b8f-7215-4a61-ade2-e4172ced84ca");

        public static System.Guid RSCacheManager = new System.Guid("4e522925-e3ec-4fd1-a7e5-f37c0f44f5f4");
        public static System.Guid RSCacheManager_SystemManagerReference = new System.Guid("b09c2692-cbea-498c-a76a-229b367a70ee");
        
        public static System.Guid RSUserManager = new System.Guid("d8654a6a-3095-4e80-97cc-ce5eda4e1c15");
        public static System.Guid RSUserManager_SystemManagerReference = new System.Guid("d3f9c9fd-aad6-4510-8dc8-0e0b83e100d8");

        public static System.Guid RSDataManager = new System.Guid("40f0ce54-809d-42f6-8530-86650ffbed02");
        public static System.Guid RSDataManager_SystemManagerReference = new System.Guid("95b895f5-c6e8-440a-8899-f3c0aa8a2f6e");
        /// <summary>
        /// RSDataManager_SystemManagerReferenceDefault and
        /// RSSystemManager_DefaultDataManagerReference are separate fields with separate values.
        /// Neither is kept in step with the other by anything in this class.
        /// </summary>
        public static System.Guid RSDataManager_SystemManagerReferenceDefault = new System.Guid("fc937ca6-d50f-45df-bcfa-3c4ba9b2cbbd");

        public static System.Guid RSPluginManager = new System.Guid("32cde61b-7b01-48a9-bd36-9feda93b2ece");
        public static System.Guid RSPluginManager_SystemManagerReference = new System.Guid("dc120b6c-c00e-4179-8e73-12d104e3faac");


        public static System.Guid RSDataStore = new System.Guid("fa53c22b-0f54-4c7d-8841-7cae4ea46e18");

        /// <summary>
        /// Members with the RSEntityDefinition_ prefix are not all here.
        /// RSEntityDefinition_Methods, RSEntityDefinition_Parameters and the two MethodDataTypes
        /// members are declared near the end. A search by prefix finds them all, whereas reading
        /// only this group would miss them.
        /// </summary>
        public static System.Guid RSEntityDefinition = new System.Guid("71071d70-ab27-40a9-8690-f32ce6a6bc6b");
        public static System.Guid RSEntityDefinition_Caption = new System.Guid("a97e7739-0841-4373-85af-9a9b0972d581");
        public static System.Guid RSEntityDefinition_BaseTypeId = new System.Guid("15905af6-0360-4735-825f-aaa042f06126");
        public static System.Guid RSEntityDefinition_ChildTypes = new System.Guid("8f5e278e-423c-40d5-87fc-ed98290d1445");
        public static System.Guid RSEntityDefinition_Published = new System.Guid("3a79a7b2-7583-41d8-964b-53e1d1d2a4a2");
        public static System.Guid RSEntityDefinition_IsReadOnly = new System.Guid("8a226685-59ce-496f-a213-c4fe59bc89be");
        public static System.Guid RSEntityDefinition_IsDimension = new System.Guid("cebf364d-a260-4bcb-b819-94e9a5b386f5");
        public static System.Guid RSEntityDefinition_FieldDefinitions = new System.Guid("bd7c368e-db87-4c6b-a64e-d8b45c46ec47");
        public static System.Guid RSEntityDefinition_DataTypeChilds = new System.Guid("9ffab84e-0392-4852-aca9-58adf3082a46");

        public static System.Guid RSGridViewSetting = new System.Guid("486f6f6d-1f01-4850-9ec6-de32249e8647");
        public static System.Guid RSDetailViewSetting = new System.Guid("c14b94b9-ffbe-47d1-aa90-3d024850d144");

        /// <summary>
        /// RSFieldDefinition is followed by the 25 members from RSFieldDefinition_EntityTypeId
        /// through RSFieldDefinition_Order. Adding one more means adding another field with a
        /// freshly generated Guid; no list or count in this class has to change.
        /// </summary>
        public static System.Guid RSFieldDefinition = new System.Guid("b688b029-870d-4459-a49e-143561236dd0");
        public static System.Guid RSFieldDefinition_EntityTypeId = new System.Guid("83fc8228-9c2d-423b-a981-a95ba63f470f");
        public static System.Guid RSFieldDefinition_DataTypeId = new System.Guid("7a242213-b926-4662-8c73-606dcecbb9b5");
        public static System.Guid RSFieldDefinition_EndpointId = new System.Guid("aa4efa54-b781-4031-9f7d-66c8c5ffdf11");
        public static System.Guid RSFieldDefinition_Caption = new System.Guid("b4aeb003-1e4b-4375-94f3-da3b288cb311");
        public static System.Guid RSFieldDefinition_DestinationCaption = new System.Guid("55fbddf2-a9fa-4704-b92e-9fcf005e5820");
        public static System.Guid RSFieldDefinition_IsReference = new System.Guid("a6672859-c10e-4a2d-a28e-e6c6f5d22b28");
        public static System.Guid RSFieldDefinition_IsManyReference = new System.Guid("32a47cd0-6e91-465f-8003-4366160c492a");
        public static System.Guid RSFieldDefinition_IsManyReferenceEndPoint = new System.Guid("0a18c20b-767b-4802-98e3-c9428ee49087");
        public static System.Guid RSFieldDefinition_IsCaption = new System.Guid("7dd867e9-1cdd-438c-9b92-9ad6c2bd8172");
        public static System.Guid RSFieldDefinition_IsRequired = new System.Guid("bc542185-c69d-47d2-a159-424ca59b3c8e");
        public static System.Guid RSFieldDefinition_IsUnique = new System.Guid("52a4daa9-3dad-4b43-b00f-249b18d55612");
        public static System.Guid RSFieldDefinition_IsCalculatedField = new System.Guid("19602550-0d63-48cd-bfae-d078bf50e99b");
        public static System.Guid RSFieldDefinition_AutoGenerateField = new System.Guid("99dcb2b2-fc7c-4bc3-bcce-adbd51114791");
        public static System.Guid RSFieldDefinition_CalculationQuery = new System.Guid("5373fbf9-aad8-4e1f-a940-014d87763d61");
        /// <summary>
        /// RSFieldDefinition_Published and RSEntityDefinition_Published share a suffix but hold
        /// different values. The same is true of the two IsReadOnly members and the Caption
        /// members, so code has to pick by the full name.
        /// </summary>
        public static System.Guid RSFieldDefinition_Published = new System.Guid("c940e6a4-3e39-42a8-8dd7-0f9ac08a9068");
        public static System.Guid RSFieldDefinition_Category = new System.Guid("66450f5a-a422-49d4-88d6-5f44fa2e3bcf");
        public static System.Guid RSFieldDefinition_GuiEditor = new System.Guid("8264b36b-5538-4371-8af8-573f3d293491");
        public static System.Guid RSFieldDefinition_DefaultValue = new System.Guid("ec61ec5c-cc32-4acb-bd27-417d449b2989");
        public static System.Guid RSFieldDefinition_IsReadOnly = new System.Guid("6be2c6bf-dda6-4324-8e83-36e06c17c290");
        public static System.Guid RSFieldDefinition_Description = new System.Guid("f55adb9c-204f-4a2f-b20a-e3e04c113bb0");
        public static System.Guid RSFieldDefinition_ExecutionType = new System.Guid("45983793-7121-4fc6-9d24-1b8ffb6b7470");
        public static System.Guid RSFieldDefinition_IsAction = new System.Guid("0bc44f09-9eea-4349-b709-987cfc488056");
        public static System.Guid RSFieldDefinition_IsWorkFlow = new System.Guid("21fbe685-b256-432a-86fb-61ea4c6fadbd");
        public static System.Guid RSFieldDefinition_AutoGenerateFieldEndPoint = new System.Guid("697942a8-d4a1-46be-8827-bb4edaeef105");
        public static System.Guid RSFieldDefinition_Order = new System.Guid("4a174c28-480f-4740-92a9-9e275b8c3afc");


        /// <summary>
        /// RSUser_UserRoles and RSUserRole_RSUsers name each other's prefixes, yet they remain two
        /// unrelated values. Nothing here keeps the pair consistent if one is changed.
        /// </summary>
        public static System.Guid RSUser = new System.Guid("6aaa0a88-8288-400f-aa5d-e94cba08b380");
        public static System.Guid RSUser_UserName = new System.Guid("5f11ee8e-d89e-4f11-a774-8a1347e05f87");
        public static System.Guid RSUser_DisplayName = new System.Guid("2fdfdea2-be11-459c-85da-60ae50f2f696");
        public static System.Guid RSUser_UserRoles = new System.Guid("dca6f12f-b651-4c7a-92e3-379ef891160e");

        public static System.Guid RSUserRole = new System.Guid("22253f30-ebe0-40d9-84bc-5f986d25bc02");
        public static System.Guid RSUserRole_Name = new System.Guid("4d31f704-4c12-45e4-9d54-1bf9a3ec452c");
        public static System.Guid RSUserRole_RSUsers = new System.Guid("3483901a-917b-4ff2-9ac2-5938baf46bf4");

        /// <summary>
        /// RSUser_Password is declared after the RSUserRole group rather than with the other
        /// RSUser_ members. Its place in the file has no effect on how callers reach it.
        /// </summary>
        public static System.Guid RSUser_Password = new System.Guid("9f919bd5-c54d-409d-84fb-bce1b290d723");
        public static System.Guid RSStartSection = new System.Guid("c26f055e-62bf-4cbc-be56-b5c0e409d858");
        /// <summary>
        /// RSDataType is written in uppercase while RSDataType_Caption beside it is lowercase.
        /// Letter case never affects the parsed value.
        /// </summary>
        public static System.Guid RSDataType = new System.Guid("A61D9494-86C8-11E0-A4BD-68214924019B");
        public static System.Guid RSDataType_Caption = new System.Guid("c77bfd93-a22d-4dba-9c2b-e282f4e45bc4");
        public static System.Guid RSProducingUnitWorkTime = new System.Guid("90f6fccd-1e5e-4ccd-9081-8a3493b800ae");

        public static System.Guid RSDimensionIntervalGroup = new System.Guid("14607b49-6eac-46bf-8598-0daf8e3dcdd9");


        /// <summary>
        /// RSDimensionInterval is followed by eight members with its prefix. They cover a start, an
        /// end and six calendar units, each with its own independent value.
        /// </summary>
        public static System.Guid RSDimensionInterval = new System.Guid("0226419c-17e9-4474-b5af-1390e011fa2d");
        public static System.Guid RSDimensionInterval_IntervalStart = new System.Guid("0c2a18ad-d956-4fff-a54e-67c6036ed251");
        public static System.Guid RSDimensionInterval_IntervalEnd = new System.Guid("b1a26a4b-5479-4d8d-be0b-e9fd642408f8");
        public static System.Guid RSDimensionInterval_Year = new System.Guid("926ceff3-c28f-4de2-aec4-391736147362");
        public static System.Guid RSDimensionInterval_Month = new System.Guid("d31d5dc9-bf45-4990-9259-dd7153d0985a");
        public static System.Guid RSDimensionInterval_Week = new System.Guid("4b2e6456-581a-4064-9973-9d13195df61e");
        public static System.Guid RSDimensionInterval_Day = new System.Guid("06defe42-7d27-4399-bb2c-e95ad1592962");
        public static System.Guid RSDimensionInterval_Hour = new System.Guid("383fa75d-c9e7-457e-b844-dc325854a13c");
        public static System.Guid RSDimensionInterval_Quarter = new System.Guid("9348b1a0-eb81-402b-bd1b-4155b3527b18");

        public static System.Guid RSScheduleTemplate = new System.Guid("677FA949-2FD2-4C07-B245-1582DCF96A53");
        public static System.Guid RSScheduleInstance = new System.Guid("DD5DCEB6-9C2D-4BE2-802C-2D1B3969CF61");
        public static System.Guid RSShift = new System.Guid("10BA8637-6EA1-4EB4-ACB0-44C9F4E8E95B");
        public static System.Guid RSShiftInstance = new System.Guid("CE051F70-060D-48E1-A24F-66EEF25A4C00");
        public static System.Guid RSShiftBreakInstance = new System.Guid("74B40F65-FF2C-48BF-AB4D-7532409B0937");


        /// <summary>
        /// RSInterval_IntervalStart and RSDimensionInterval_IntervalStart end with the same word
        /// but are different Guids. Comparing a value against one will not match the other.
        /// </summary>
        public static System.Guid RSInterval = new System.Guid("de852f0b-ca13-40d0-8389-05da15ffe7fa");
        public static System.Guid RSInterval_IntervalStart = new System.Guid("fa9cc2e7-070d-4b6c-8b45-e6c9a16021b3");
        public static System.Guid RSInterval_IntervalEnd = new System.Guid("89c6d82c-224f-4332-a555-ebe6594863a6");
        public static System.Guid RSReference = new System.Guid("24bb49d8-f763-4135-b7cc-727a744f586d");
        public static System.Guid RSMenuItem = new System.Guid("177d327c-86b3-11e0-bdb8-d0004924019b");
        public static System.Guid RSProducingUnit = new System.Guid("1bf7a312-b99c-4e98-8c99-08bbfc0c3145");
        public static System.Guid RSPulseProducingUnit = new System.Guid("0251605c-8c95-4e46-871c-74527ab9eae6");

        /// <summary>
        /// RSProducingUnit_Name follows RSPulseProducingUnit rather than RSProducingUnit itself.
        /// The prefix in the name, not the position, is what relates it to RSProducingUnit.
        /// </summary>
        public static System.Guid RSProducingUnit_Name = new System.Guid("fcbdf8d2-7f70-4354-911e-b9f3f8cbaa2c");


        public static System.Guid RSProducingUnitCycle = new System.Guid("1145b0d6-10c6-409b-a70b-3230333bbf52");
        public static System.Guid RSTerminal = new System.Guid("0b6c02bc-5720-44e9-853e-bebce631e1dd");
        public static System.Guid RSBigScreenTerminal = new System.Guid("4E42DF11-1F29-466B-B281-E5C3C16571DC");

        public static System.Guid RSInterruptReason = new System.Guid("c2760840-149d-43d0-a508-22ee8fbcd5a6");
        public static System.Guid RSInterruptReasonSchedule = new System.Guid("4e122e92-0a7d-4bfd-bab6-dd2330734e1c");
        public static System.Guid RSInterruptReasonCategory = new System.Guid("C169CECF-0A32-4938-B217-A8702608AAF9");
        public static System.Guid RSOperator = new System.Guid("2b3d7f19-66ec-4b7a-bf33-74223b21680f");
        public static System.Guid RSProducingUnitStop = new System.Guid("47a712fb-2f2a-46b7-9989-3be9fcc89e2b");
        public static System.Guid RSArticle = new System.Guid("27201f5f-3820-4860-bb60-2ed2f3d3b8f1");
        public static System.Guid RSArticleUsage = new System.Guid("FB309BB6-843D-4BDE-AB0F-169252468B55");

        public static System.Guid RSIOInterface = new System.Guid("9aae426d-86db-42a2-b869-0cf7d7dbe326");
        public static System.Guid RSIOInterfaceInput = new System.Guid("6b54ff63-54da-4b15-aa7e-daf1d464021e");
        public static System.Guid RSIOInterfaceOutput = new System.Guid("6aa7b6c9-d11d-491b-897b-7324688a8c24");
        public static System.Guid RSIOInterfaceInputAction = new System.Guid("3dcde043-4f83-49df-8325-d26a9fb24998");
        public static System.Guid RSCycleSignalAction = new System.Guid("af47c82f-1b42-422d-83be-a28d4e440391");
        public static System.Guid RSOnOffInputAction = new System.Guid("F37B70F0-EA09-420A-8658-7982EF130000");
        public static System.Guid RSIOInterfaceSetting = new System.Guid("f91c2657-9bdc-45ba-b605-07696958521a");
        /// <summary>
        /// RSIOInterfaceSetting_Type_IP has two underscores. Callers must use the identifier
        /// exactly as it stands, and its value is no more related to RSIOInterfaceSetting's than
        /// any other prefixed member's.
        /// </summary>
        public static System.Guid RSIOInterfaceSetting_Type_IP = new System.Guid("1a07d53b-98e1-4db7-8a0c-32b3072f4243");
        public static System.Guid RSOEEDataItem = new System.Guid("4db6d28e-885d-4137-b98d-5a03cee7622d");
        public static System.Guid RSCalculatedProductionUnit = new System.Guid("7982102d-e086-4e88-9d31-918e685e3d2f");
        public static System.Guid RSCalculatedWorkTime = new System.Guid("f0f89462-cd1a-4bec-b4de-d2eab5e8cbd8");
        public static System.Guid RSPulseProductionData = new System.Guid("c05fbf86-b86b-41ea-9c4b-0743c49e7c4b");
        /// <summary>
        /// RSProductionData and RSPulseProductionData, like RSProducingUnit and
        /// RSPulseProducingUnit, come in pairs whose only link is the shared wording. Each pair
        /// holds two distinct values.
        /// </summary>
        public static System.Guid RSProductionData = new System.Guid("48AE7752-4666-478E-94FA-EE4D1CA07F8D");
        public static System.Guid RSStopItem = new System.Guid("ee07da23-8c5d-4f8a-952a-3a9655aed940");
        public static System.Guid RSStopItemCollection = new System.Guid("ddd26448-8d9d-492e-9be1-e3c1fd1466de");
        public static System.Guid RSSetupStatusInterval = new System.Guid("fb412d14-9beb-48db-86a5-18414f78ee02");
        public static System.Guid RSTimeFilters = new System.Guid("9e11eab5-4a16-4ed0-bcf5-f196ce761e5e");

        public static System.Guid RSCategorizedStop = new System.Guid("D68984AC-485D-420A-9E92-30290E46EE8C");

        public static System.Guid RSDimensionPropertyModel = new System.Guid("BF21899B-6AD4-4561-B8A5-4C0F9418C576");
        public static System.Guid RSDimensionModel = new System.Guid("42D279C2-2423-44CF-9A96-60FD292D3CC0");

        public static System.Guid RSGraphContent = new System.Guid("2370F529-3848-4FCA-9401-AB930E4B690E");
        public static System.Guid RSEntityGraphContent = new System.Guid("a8e6c068-d4fc-4ddd-abf7-ba0346df44f3");

        /// <summary>
        /// The report members here and RSReportPrintJob and RSReportPrintJobCollection near the top
        /// share the Report word but sit in different groups. Layout groups do not bound which
        /// members belong together.
        /// </summary>
        public static System.Guid RSReportView = new System.Guid("49F804A1-CEDC-4A92-8486-555DD1BEDDA7");
        public static System.Guid RSReportTemplate = new System.Guid("5BD890D7-249C-48A6-A8C0-DC992C01F523");
        public static System.Guid RSReportFilter = new System.Guid("C5E842E9-0169-458D-B914-8D6017DB6691");
        public static System.Guid RSReportFilterLink = new System.Guid("E7352F27-5C73-4F69-B4C8-7F74B54CE31E");

        public static System.Guid RSReportCollection = new System.Guid("bbb884f1-6e48-4a64-8c40-f6f1adc96e5d");

        public static System.Guid RSReportFilterSettings = new System.Guid("0DB4E80D-061B-49E6-ABD3-463B6EC6D782");

        public static System.Guid RSXamlDocument = new System.Guid("92E3574E-E5AD-4944-A9C1-C1423F427501");

        public static System.Guid RSHtmlLink = new System.Guid("02ad80ae-5d10-4ba9-9e6c-e40df661cc71");

        public static System.Guid RSImage = new System.Guid("3defb11a-3aef-42f9-9af5-5b502011b992");

        /// <summary>
        /// RSLocalizedString, RSPythonString and the earlier RSHTMLString, RSXAMLString and
        /// RSPathString are all plain Guids. Any link between them and actual text formats lies
        /// outside this class.
        /// </summary>
        public static System.Guid RSLocalizedString = new System.Guid("b80ef518-9efb-49b3-8780-2f5d2e44224a");
        public static System.Guid RSPythonString = new System.Guid("ac5839fe-0c27-4f65-8447-3fc3a893298e");

        public static System.Guid RSPythonScript = new System.Guid("1C87C65F-BAC4-4F0F-A873-90FD3513CCE6");

        public static System.Guid RSQualityReport = new System.Guid("4E1B5A8D-4376-43E8-8982-835659DB8895");
        public static System.Guid RSQualityReportItem = new System.Guid("13563B9C-F8F2-445E-87C9-DE1283C98D9B");
        public static System.Guid RSQualityReportTemplate = new System.Guid("3B0D805D-7486-490A-B269-83026F4B83A6");

        public static System.Guid RSPart = new System.Guid("821E8776-AFDE-42F2-BE73-DD35EA465230");

        public static System.Guid RSCustomPage = new System.Guid("E4805740-003B-4CC4-A629-8D0FB22648C4");

        public static System.Guid RSViewModelCommand = new System.Guid("6BEA5243-FCA4-4CAD-816E-DC56565837DB");
        public static System.Guid RSViewModelBase = new System.Guid("9219B791-2775-4E82-AE07-F1FCEE462EA3");

        /// <summary>
        /// EntitySaveOverride, KompetensSkiftLag and Sensor carry no RS prefix. Callers refer to
        /// them by these exact identifiers.
        /// </summary>
        public static System.Guid EntitySaveOverride = new System.Guid("c6236b2a-de02-4a83-a4e4-d6620dfe28b7");
        
        public static System.Guid KompetensSkiftLag = new System.Guid("7f0e801d-e356-42d0-86ea-343255247e38");
        public static System.Guid Sensor = new System.Guid("24ee6899-1cf0-4ca3-92a2-8923287aad69");
        
        /// <summary>
        /// LoadPriority is followed by the eight LoadPriority_ members that come after it. They are
        /// separate fields, not an enum, so the compiler does not limit a variable to these values
        /// and cannot check a switch over them for completeness.
        /// </summary>
        public static System.Guid LoadPriority = new System.Guid("8928628B-6CE7-4E44-9552-EC6D16998ADB");
        public static System.Guid LoadPriority_EntityType = new System.Guid("C5A0FF7D-1453-4045-8556-5716DEDC5D37");
        public static System.Guid LoadPriority_ReturnNoResult = new System.Guid("60A19DA7-1E73-4D95-B462-69F0916C4C0A");
        public static System.Guid LoadPriority_PriorityType = new System.Guid("25C48862-767E-4483-A394-BE16B5DE64B0");
        public static System.Guid LoadPriority_PostInit = new System.Guid("42FD4374-4ED5-4579-8B04-668C0F74D330");
        public static System.Guid LoadPriority_PreInit = new System.Guid("FEEDDB5A-6B72-49A7-B894-DF956C9FC6DC");
        public static System.Guid LoadPriority_OnDemand = new System.Guid("6a38e5e7-f56b-4748-8b29-e201684cee3e");
        public static System.Guid LoadPriority_All = new System.Guid("6cd87356-f117-4c2e-8a6b-c18f36b1e078");
        public static System.Guid LoadPriority_Script = new System.Guid("d20c32c0-5881-42dc-8651-bfd052da95bf");

        /// <summary>
        /// The two SystemModule_ members have no base member named SystemModule in this class. The
        /// prefix is shared only between the two of them.
        /// </summary>
        public static System.Guid SystemModule_OfficeTools = new System.Guid("5f8db270-a9d7-43ee-926b-4e4e5c45f794");
        public static System.Guid SystemModule_OperatorTools = new System.Guid("8725a257-c6ed-48b8-9ca8-f3800ec10309");
        public static System.Guid RSScrapBase = new System.Guid("856a5cc4-555c-4f61-9181-1471597993d9");
        public static System.Guid RSProductionLogEntry = new System.Guid("3001fb5b-a270-40fc-b1da-fd606697b3d0");
        public static System.Guid RSWeightReport = new System.Guid("23d73a27-7781-47dd-84e7-aad31ae3c0b3");
        public static System.Guid ClientStatistics = new System.Guid("d1471858-f626-4d29-b48d-dd1704dcab81");

        /// <summary>
        /// RSEntityDefinition_Methods and RSEntityDefinition_Parameters continue the
        /// RSEntityDefinition_ members declared earlier. Because no initializer depends on another,
        /// declaring them this far away changes nothing about their values.
        /// </summary>
        public static System.Guid RSEntityDefinition_Methods = new System.Guid("95549cdd-aa06-4f21-a451-721c65a5e55d");
        public static System.Guid RSEntityDefinition_Parameters = new System.Guid("09e51c9c-3534-4821-9e7f-465b8d9aa85d");

        public static System.Guid RSEntityDefinition_MethodDataTypes = new System.Guid("3e626118-301f-469c-899d-02b5705ed252");
        public static System.Guid RSEntityDefinition_MethodParametersDataTypes = new System.Guid("b13342c2-a0d9-4a7a-b7c7-cbfd821d79f2");
        
        /// <summary>
        /// RSVoid holds an ordinary Guid value like its neighbours. As with RSBool and the other
        /// kind names, nothing in this class ties it to System.Void.
        /// </summary>
        public static System.Guid RSVoid = new System.Guid("EEEB91B0-1790-4A4F-80B4-D0662247B97E");

        /// <summary>
        /// RSMethodDefinition is followed by five members with its prefix.
        /// RSMethodParameterDefinition then has four members whose names point back at it,
        /// including RSMethodParameterDefinition_MethodDefinition.
        /// </summary>
        public static System.Guid RSMethodDefinition = new System.Guid("c2fac47c-66ed-4443-8008-574c17a13a59");
        public static System.Guid RSMethodDefinition_ReturnDataType = new System.Guid("dceb3837-bedd-41c8-9505-e7fed7a9e66e");
        public static System.Guid RSMethodDefinition_Caption = new System.Guid("8d78b858-9d82-4938-90fd-c3e21776ab82");
        public static System.Guid RSMethodDefinition_MethodBody = new System.Guid("b8cb3b5e-d5b3-491c-980e-3ca7d2ed3912");
        public static System.Guid RSMethodDefinition_EntityDefinition = new System.Guid("241130e9-cbd5-444b-a535-197fad8296b2");
        public static System.Guid RSMethodDefinition_GenerateCommand = new System.Guid("0249a681-5145-4420-8e1e-57d6708c7ac5");

        public static System.Guid RSMethodParameterDefinition = new System.Guid("e4f9ac8d-908e-48d1-8f7c-33d3f396ddb6");
        public static System.Guid RSMethodParameterDefinition_MethodDefinition = new System.Guid("ac9c714d-a97e-47a4-8f2d-b162250b2cbc");
        /// <summary>
        /// RSMethodParameterDefinitionn_Caption does not share the exact prefix of its neighbours.
        /// A search for "RSMethodParameterDefinition_" will not find it, so look it up by its full
        /// identifier.
        /// </summary>
        public static System.Guid RSMethodParameterDefinitionn_Caption = new System.Guid("0a02e716-8da3-40a7-862d-b796ab4fc314");
        public static System.Guid RSMethodParameterDefinition_DataType = new System.Guid("d940c4db-ae6a-498e-8eae-d3f9e54ee04d");
        public static System.Guid RSMethodParameterDefinition_Position = new System.Guid("6d1e7f9f-96a0-4e39-9d51-2b9dcd07da83");

        public static System.Guid RSStation = new System.Guid("73368b78-fdc7-47d5-97a6-37ac83b0209e");
        public static System.Guid RSStreamOperation = new System.Guid("f8c9f493-38df-47b6-ad42-5774cd5ac69f");
        public static System.Guid RSStreamOperationsView = new System.Guid("5deeea2f-c404-494c-af94-23eaa45da700");

        /// <summary>
        /// RSGraph, RSNode, RSNodeLink and RSAutomaticLink, and the production-flow members after
        /// them, are independent values. Any graph structure implied by their names is not
        /// represented in this class.
        /// </summary>
        public static System.Guid RSGraph = new System.Guid("f04a0135-76d8-4d67-b0ef-58e309d104b8");
        public static System.Guid RSArticleFlow = new System.Guid("84236c8d-b6da-4110-b0c4-7e62cfd28947");
        public static System.Guid RSNode = new System.Guid("d17de03b-5a8d-49fd-8166-f4e314e117cd");
        public static System.Guid RSNodeLink = new System.Guid("007d5d2a-c8c4-4dfd-80a0-11b6af818cdf");
        public static System.Guid RSAutomaticLink = new System.Guid("4c3cccd0-f324-4ae0-827f-4b830541be2a");

        public static System.Guid ProductionFlowGraph = new System.Guid("53777d4d-eeb0-4b0a-bc11-9844b8bda217");
        public static System.Guid PlanningGroupNode = new System.Guid("bec958ee-356c-449a-98a4-8929cc83f5e4");
        public static System.Guid ProducingUnitNode = new System.Guid("c358c415-4523-4fa4-8c6f-d6bc7bae77cf");
        /// <summary>
        /// Nothing in this class checks that two members hold different values, and two members
        /// built from the same text would compare equal. A new member therefore needs a newly
        /// generated Guid rather than one copied and edited from a neighbour.
        /// </summary>
        public static System.Guid ProductionFlowLink = new System.Guid("9817cc26-e1e9-497e-91a7-8438cc850977");
    }
}
