// Marks the assembly as holding the dbRSSystemModel entity classes, so the object context finds
// them when it loads the model metadata.
[assembly: global::System.Data.Objects.DataClasses.EdmSchemaAttribute()]
