/*
 * Fixed GUID identifiers for four integration entities. Each region gives one GUID for the entity,
 * then further GUIDs whose names join the entity name, an underscore and a member name. The values
 * are static readonly fields, so they are parsed once when the class is first touched and cannot
 * be reassigned afterwards. Nothing here computes or checks anything; each item is identified only
 * by its literal string.
 */
using System;

namespace DataRepositoryShared {
    /// <summary>
    /// Static class, so the values are reached only through the type name and no instance can be
    /// made.
    /// </summary>
    public static class IntegrationTypes {
        #region IntegrationEntityDefinition
        /// <summary>
        /// The entity GUID on its own; the member GUIDs below are separate literals, not derived
        /// from it, so changing one leaves the others unchanged.
        /// </summary>
        public static readonly Guid IntegrationEntityDefinition = new Guid("d26da107-07e6-4ecc-a41c-1e2d011b4d12");

        public static readonly Guid IntegrationEntityDefinition_Name = new Guid("f5ba04b7-abc2-4f3d-a91a-92165a1389c8");
        public static readonly Guid IntegrationEntityDefinition_IntegrationFields = new Guid("89caa91a-c38f-44e9-99c4-99c70056d7eb");
        public static readonly Guid IntegrationEntityDefinition_SourceComponent = new Guid("58edd6b7-70eb-42ba-b161-bc8bf239e901");
        /// <summary>
        /// A second underscore suffix names a GUID one level below
        /// IntegrationEntityDefinition_SourceComponent; the same pattern recurs for ConvertToType,
        /// ConvertToField and the field definition's SourceComponent.
        /// </summary>
        public static readonly Guid IntegrationEntityDefinition_SourceComponent_EndPointID = new Guid("3a19ba5d-0eef-4b14-abe4-38509cb95e63");
        public static readonly Guid IntegrationEntityDefinition_IntegrationEntityMappings = new Guid("03a1c725-d7b8-4d71-a34c-5419b6e92ed9");
        #endregion
        #region IntegrationEntityMapping
        public static readonly Guid IntegrationEntityMapping = new Guid("43d4875b-c540-4e69-8186-377273895908");

        public static readonly Guid IntegrationEntityMapping_IntegrationEntityDefinition = new Guid("27d1e8f1-71aa-4e44-aefb-304a5f55048b");
        public static readonly Guid IntegrationEntityMapping_FilterScript = new Guid("fb1e62aa-6167-479b-a88f-4e431dc91742");
        public static readonly Guid IntegrationEntityMapping_ConvertToType = new Guid("d163dd0f-e700-4383-928f-803f6452237f");
        public static readonly Guid IntegrationEntityMapping_ConvertToType_EndPointID = new Guid("b2dd8d6b-8942-406d-b6d4-05550f1e0495");
        public static readonly Guid IntegrationEntityMapping_IntegrationFieldMappings = new Guid("3873b9da-d3d6-4114-9437-2b68bcaa799d");
        #endregion
        #region IntegrationFieldMapping
        /// <summary>
        /// A malformed literal in any of these constructors would make the Guid constructor throw
        /// during type initialization, so the first access to any field of the class would fail.
        /// </summary>
        public static readonly Guid IntegrationFieldMapping = new Guid("f0da9733-a482-4996-8762-fa1db6d26505");

        public static readonly Guid IntegrationFieldMapping_IDField = new Guid("36b46973-7ee3-4f17-bf44-b6e72c62ea5d");
        public static readonly Guid IntegrationFieldMapping_ImportScript = new Guid("2588655c-6362-4455-8b50-cbc0180a58b0");
        public static readonly Guid IntegrationFieldMapping_ExportScript = new Guid("e2e6edcf-5cd9-4504-98b9-2786a7f15aa4");
        public static readonly Guid IntegrationFieldMapping_ConvertToField = new Guid("2c0be593-7470-4da7-b33c-af8a0c4b26d9");
        public static readonly Guid IntegrationFieldMapping_ConvertToField_EndPointID = new Guid("7c0a7586-9c06-4a20-ad97-cb1b0c125f42");
        public static readonly Guid IntegrationFieldMapping_IntegrationFieldDefinition = new Guid("7e88e007-dd72-41f3-b67b-b8bb5bafdfd7");
        public static readonly Guid IntegrationFieldMapping_IntegrationEntityMapping = new Guid("322c654e-949d-4ef7-9683-42829b99c5a6");
        #endregion
        #region IntegrationFieldDefinition
        public static readonly Guid IntegrationFieldDefinition = new Guid("7ab99994-ee16-434b-980e-56e30509a428");

        public static readonly Guid IntegrationFieldDefinition_Name = new Guid("bfacf733-1e12-44e3-9465-3d18ccd86271");
        public static readonly Guid IntegrationFieldDefinition_DataType = new Guid("f577bb39-5d14-4383-a5e5-c4a47e9f6c1f");
        public static readonly Guid IntegrationFieldDefinition_IntegrationEntity = new Guid("984dc69a-df24-407f-9d2a-a1ab2ed2c823");
        public static readonly Guid IntegrationFieldDefinition_SourceComponent = new Guid("2c009c19-80bd-4007-9608-5c425b61bf2f");
        public static readonly Guid IntegrationFieldDefinition_SourceComponent_EndPointID = new Guid("97de6edf-66d5-48dd-b276-fdbc7f3cafa8");
        public static readonly Guid IntegrationFieldDefinition_IntegrationFieldMappings = new Guid("d0de3459-2f73-45e2-81b5-0c159db3f8d1");
        #endregion
    }
}
