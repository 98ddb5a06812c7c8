/*
 * Defines the Entity Framework ObjectContext and the two entity classes that RSUserManager reads
 * and writes. dbRSSystemEntities exposes the tblUsers and tblUserRoles sets, each created on first
 * access and cached in the context. tblUser and tblUserRole map table columns to properties. Each
 * setter brackets the field change with ReportPropertyChanging and ReportPropertyChanged, so the
 * context's change tracker sees it and SaveChanges writes the tracked changes. In both classes the
 * guid property is the entity key.
 */
using System;
using System.Data.Objects;
using System.Data.Objects.DataClasses;
using System.Data.EntityClient;
using System.Runtime.Serialization;

namespace Component.RSUserManager
{
    public partial class dbRSSystemEntities : ObjectContext
    {
        #region Public Constructors
    
        /// <summary>
        /// Reads the connection named dbRSSystemEntities from the application configuration;
        /// RSUserManager uses the string overload instead.
        /// </summary>
        public dbRSSystemEntities()
            : base("name=dbRSSystemEntities", "dbRSSystemEntities")
        {
            this.ContextOptions.LazyLoadingEnabled = true;

        }
    
        /// <summary>
        /// Takes a complete entity connection string, as built by RSUserManager.ConnectionString.
        /// The second argument is the container name against which entity set names such as
        /// "tblUsers" are resolved.
        /// </summary>
        public dbRSSystemEntities(string connectionString)
            : base(connectionString, "dbRSSystemEntities")
        {
            this.ContextOptions.LazyLoadingEnabled = true;
        }
    
        /// <summary>
        /// Uses an existing EntityConnection; all three constructors turn on lazy loading alike.
        /// </summary>
        public dbRSSystemEntities(EntityConnection connection)
            : base(connection, "dbRSSystemEntities")
        {
            this.ContextOptions.LazyLoadingEnabled = true;
        }

    #endregion

    #region ObjectSet Properties

    /// <summary>
    /// Cached so that repeated reads of the property share one ObjectSet per context instance.
    /// </summary>
    private ObjectSet<tblUserRole> _tblUserRoles;
    public ObjectSet<tblUserRole> tblUserRoles
        {
        get
    {
            // Created on first access; the name passed must match the entity set name in the model
            // metadata.
            if ((_tblUserRoles == null))
            {
                _tblUserRoles = base.CreateObjectSet<tblUserRole>("tblUserRoles");
            }
            return _tblUserRoles;
        }
    }

    private ObjectSet<tblUser> _tblUsers;
    public ObjectSet<tblUser> tblUsers
            {
        get
    {
            if ((_tblUsers == null))
            {
                // Same lazy creation as tblUserRoles; RSUserManager queries, adds to and deletes
                // from this set.
                _tblUsers = base.CreateObjectSet<tblUser>("tblUsers");
            }
            return _tblUsers;
        }
    }

    #endregion
    #region AddTo Methods
    /// <summary>
    /// Queues a new role for insertion on the next SaveChanges; same effect as
    /// tblUserRoles.AddObject, which RSUserManager calls directly.
    /// </summary>
    public void AddTotblUserRoles(tblUserRole tblUserRole)
    {
        base.AddObject("tblUserRoles", tblUserRole);
    }

    /// <summary>
    /// Queues a new user for insertion on the next SaveChanges.
    /// </summary>
    public void AddTotblUsers(tblUser tblUser)
    {
        base.AddObject("tblUsers", tblUser);
    }

    #endregion
    }

    #region Entities

    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="dbRSSystemUserTables", Name="tblUser")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class tblUser : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new tblUser object.
        /// </summary>
        /// <param name="guid">Initial value of the guid property.</param>
        public static tblUser CreatetblUser(global::System.Guid guid)
        {
            // Sets only the key; the nullable string columns stay null until assigned.
            tblUser tblUser = new tblUser();
            tblUser.guid = guid;
            return tblUser;
        }
        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid guid
        {
            get
            {
                return _guid;
            }
            set
            {
                // Assigning the current value does nothing, so no change is reported for an
                // unchanged key.
                if (_guid != value)
                {
                    OnguidChanging(value);
                    ReportPropertyChanging("guid");
                    // No nullability flag is passed because the key column is declared
                    // non-nullable.
                    _guid = StructuralObject.SetValidValue(value, "guid");
                    ReportPropertyChanged("guid");
                    OnguidChanged();
                }
            }
        }
        private global::System.Guid _guid;
        partial void OnguidChanging(global::System.Guid value);
        partial void OnguidChanged();
        #endregion
        
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String accountName
        {
            get
            {
                return _accountName;
            }
            set
            {
                // Unlike guid, string setters report a change even when the new value equals the
                // old one.
                OnaccountNameChanging(value);
                ReportPropertyChanging("accountName");
                // The true argument allows null, matching IsNullable=true on the column.
                _accountName = StructuralObject.SetValidValue(value, true, "accountName");
                ReportPropertyChanged("accountName");
                OnaccountNameChanged();
            }
        }
        private global::System.String _accountName;
        partial void OnaccountNameChanging(global::System.String value);
        partial void OnaccountNameChanged();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String password
        {
            get
            {
                return _password;
            }
            set
            {
                // RSUserManager assigns only xcrypt output here, and AuthenticateUser compares
                // against it.
                OnpasswordChanging(value);
                ReportPropertyChanging("password");
                _password = StructuralObject.SetValidValue(value, true, "password");
                ReportPropertyChanged("password");
                OnpasswordChanged();
            }
        }
        private global::System.String _password;
        partial void OnpasswordChanging(global::System.String value);
        partial void OnpasswordChanged();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String displayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                OndisplayNameChanging(value);
                ReportPropertyChanging("displayName");
                _displayName = StructuralObject.SetValidValue(value, true, "displayName");
                ReportPropertyChanged("displayName");
                OndisplayNameChanged();
            }
        }
        private global::System.String _displayName;
        partial void OndisplayNameChanging(global::System.String value);
        partial void OndisplayNameChanged();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String roles
        {
            get
            {
                return _roles;
            }
            set
            {
                // Holds role GUIDs, each followed by ';', as written by AddUser and SaveUser and
                // split by GetUsers.
                OnrolesChanging(value);
                ReportPropertyChanging("roles");
                _roles = StructuralObject.SetValidValue(value, true, "roles");
                ReportPropertyChanged("roles");
                OnrolesChanged();
            }
        }
        private global::System.String _roles;
        partial void OnrolesChanging(global::System.String value);
        partial void OnrolesChanged();

        #endregion

    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="dbRSSystemUserTables", Name="tblUserRole")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class tblUserRole : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new tblUserRole object.
        /// </summary>
        /// <param name="guid">Initial value of the guid property.</param>
        public static tblUserRole CreatetblUserRole(global::System.Guid guid)
        {
            // Sets only the key; name stays null until assigned.
            tblUserRole tblUserRole = new tblUserRole();
            tblUserRole.guid = guid;
            return tblUserRole;
        }
        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid guid
        {
            get
            {
                return _guid;
            }
            set
            {
                // Same rule as tblUser.guid: an equal value is not reported as a change.
                if (_guid != value)
                {
                    OnguidChanging(value);
                    ReportPropertyChanging("guid");
                    _guid = StructuralObject.SetValidValue(value, "guid");
                    ReportPropertyChanged("guid");
                    OnguidChanged();
                }
            }
        }
        private global::System.Guid _guid;
        partial void OnguidChanging(global::System.Guid value);
        partial void OnguidChanged();
        #endregion
        
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String name
        {
            get
            {
                return _name;
            }
            set
            {
                // Reported on every assignment, so SaveUserRole's new name is tracked and written
                // by SaveChanges.
                OnnameChanging(value);
                ReportPropertyChanging("name");
                _name = StructuralObject.SetValidValue(value, true, "name");
                ReportPropertyChanged("name");
                OnnameChanged();
            }
        }
        private global::System.String _name;
        partial void OnnameChanging(global::System.String value);
        partial void OnnameChanged();
        #endregion

    }
    #endregion    
}
