using System.Data.Entity;
using System.Data.Entity.Infrastructure;

namespace Component.RSDataManager
{
    public class dbRSSystemEntities : DbContext
	{
		/// <summary>
		/// Placeholders are positional: {0} user id, {1} password, {2} data source, {3} initial
		/// catalog. Any caller formatting this must supply them in that order.
		/// </summary>
		private const string connectionString = @"metadata=res://*/dbMeasurementsModel.csdl|res://*/dbMeasurementsModel.ssdl|res://*/dbMeasurementsModel.msl;provider=System.Data.SqlClient;provider connection string='data source = {2};initial catalog = {3}; persist security info=True;user id = {0}; password={1};MultipleActiveResultSets=True;App=EntityFramework'";

		/// <summary>
		/// Initializes a new instance of the dbRSSystemEntities class with a connection string.
		/// </summary>
		/// <param name="connectionString">The connectionString parameter is the connection string for the database.</param>
		public dbRSSystemEntities(string connectionString)
            : base(connectionString)
        {
        }

		/// <summary>
		/// Initializes a new instance of the dbRSSystemEntities class.
		/// </summary>
		public dbRSSystemEntities()
            : base("name=dbRSSystemEntities")
        {
        }

        /// <summary>
        /// The model comes from the EDMX metadata named in the connection string. Building it by
        /// code-first conventions would not match the database.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Entity Framework throws this when the context is opened with a plain connection
            // string instead of one carrying metadata resources.
            throw new UnintentionalCodeFirstException();
        }
 
        /// <summary>
        /// Set names must match the entity sets in the conceptual model, or queries fail at
        /// runtime.
        /// </summary>
        public DbSet<dbEntityDefinition> dbEntityDefinitions { get; set; }
        public DbSet<dbEntityInstance> dbEntityInstances { get; set; }
        public DbSet<dbFieldDefinition> dbFieldDefinitions { get; set; }
        public DbSet<dbFieldValuesNVarChar512> dbFieldValuesNVarChar512s { get; set; }
        public DbSet<dbFieldValuesNVarCharMax> dbFieldValuesNVarCharMaxs { get; set; }
        public DbSet<FieldValueReference> FieldValueReferences { get; set; }
    }
}
