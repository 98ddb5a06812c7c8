using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;
using ALNEVIO.RSProduction.Framework.Data.Actions;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Scripting;
using ALNEVIO.RSProduction.Utils;
using DataRepositoryShared.Syncronization;
using Library.DataProxy.Helpers;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Framework.Data.Model
{
    /// <summary>
    /// Base of the data items: the proxy types built from the entity definitions derive from it.
    /// Their generated setters call TryValidate, BeforePropertyChanged and RaiseValuePropertyChanged;
    /// calculated fields read CalculateValue, action fields ExecuteAction. References are described
    /// by the reference columns of the item's definition (MetaEntity) and its base definitions.
    /// </summary>
    [DataContract]
    public class RSProxyItem : IRSProxyItem, INotifyPropertyChanged
    {
        protected IUnityContainer _container;
        public IPythonHost _python;
        public ISerializeHelper _serializeHelper;

        private readonly Dictionary<Guid, object> _calculatedValues = new Dictionary<Guid, object>();
        private PropertyChangedEventHandler _propertyChanged;

        public RSProxyItem()
        {
            if (ServiceLocator.IsLocationProviderSet)
                _container = ServiceLocator.Current.GetInstance<IUnityContainer>();
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        [Display(AutoGenerateField = false)]
        public IDataModel Model { get; set; }

        [Display(AutoGenerateField = false)]
        public IPythonHost Python
        {
            get { return _python; }
            set { _python = value; }
        }

        /// <summary>
        /// The value of the definition's caption field, or the definition's caption when it has none.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public virtual string Caption
        {
            get
            {
                var captionField = GetAllColumns().FirstOrDefault(c => c.IsCaption);
                if (captionField != null)
                {
                    var value = TypeHelper.GetProperty(this, TypeHelper.RemoveIllegalChars(captionField.Caption));
                    if (value != null)
                        return value.ToString();
                }
                return MetaEntity != null ? MetaEntity.Caption : GetType().Name;
            }
        }

        [Display(AutoGenerateField = false)]
        public RSMetaEntity MetaEntity { get; set; }

        [Display(AutoGenerateField = false)]
        public Dictionary<Guid, RSMetaEntity> MetaEntities { get; set; }

        [Display(AutoGenerateField = false)]
        public virtual string Icon
        {
            get { return ""; }
        }

        [Display(AutoGenerateField = false)]
        public Guid ID { get; set; }

        [Display(AutoGenerateField = false)]
        public Guid EntityTypeID { get; set; }

        [Display(AutoGenerateField = false)]
        public Guid BaseTypeID { get; set; }

        [Display(AutoGenerateField = false)]
        public bool IsNew { get; set; }

        [Display(AutoGenerateField = false)]
        public bool Disabled { get; set; }

        [Display(AutoGenerateField = false)]
        public Guid DataSource { get; set; }

        [Display(AutoGenerateField = false)]
        public bool Initialized { get; set; }

        [Display(AutoGenerateField = false)]
        public DateTime LastModifiedDate { get; private set; }

        [Display(AutoGenerateField = false)]
        public Guid CreateScript { get; set; }

        #region Values

        /// <summary>
        /// Called by the setter of a required field before the value is stored.
        /// </summary>
        public virtual void TryValidate(string propertyName, object value)
        {
            if (value == null || (value is string && string.IsNullOrWhiteSpace((string)value)))
                throw new ValidationException(propertyName + " is required.");
        }

        /// <summary>
        /// Called by a generated setter before it stores a value; false leaves the field and sends
        /// no notice. An unchanged value is not stored again.
        /// </summary>
        public virtual bool BeforePropertyChanged(string propertyName, object newValue)
        {
            var property = GetType().GetProperty(propertyName);
            if (property == null || !property.CanRead)
                return true;
            return !Equals(property.GetValue(this, null), newValue);
        }

        /// <summary>
        /// Called by a generated setter after it stored a value, with the value it replaced.
        /// Calculated values may depend on it, so they are calculated again on their next read.
        /// </summary>
        public virtual void RaiseValuePropertyChanged(string propertyName, object oldValue)
        {
            LastModifiedDate = DateTime.Now;
            RaisePropertyChanged(propertyName);
            lock (_calculatedValues)
                _calculatedValues.Clear();
            RaisePropertyChangedOnCalculatedFields();
        }

        public void RaisePropertyChanged(string propertyName)
        {
            RaisePropertyChangedNoUpdate(propertyName);
        }

        public void RaisePropertyChangedNoUpdate(string propertyName)
        {
            var handler = _propertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Announces every calculated field, so bindings read them again.
        /// </summary>
        public virtual void RaisePropertyChangedOnCalculatedFields()
        {
            foreach (var field in GetAllColumns().Where(c => c.IsCalculated))
                RaisePropertyChangedNoUpdate(TypeHelper.RemoveIllegalChars(field.Caption));
        }

        protected void RemoveAllEventHandlers()
        {
            _propertyChanged = null;
        }

        /// <summary>
        /// Value of a calculated field (id: the field's ID): its calculation query run by the Python
        /// host on this item, kept until the field is invalidated or a value changes.
        /// </summary>
        public object CalculateValue(string id, Type type)
        {
            var fieldID = new Guid(id);
            lock (_calculatedValues)
            {
                object cached;
                if (_calculatedValues.TryGetValue(fieldID, out cached))
                    return cached;
            }

            var field = GetAllColumns().FirstOrDefault(c => c.ID == fieldID);
            object value = null;
            if (field != null && _python != null && !string.IsNullOrEmpty(field.CalculationQuery))
                value = _python.ExecuteExpression(field.CalculationQuery, this);
            value = ConvertTo(value, type);

            lock (_calculatedValues)
                _calculatedValues[fieldID] = value;
            return value;
        }

        /// <summary>
        /// Body of a method of a generated proxy type (methodID: the method's ID): the method's
        /// script from this item's definitions, run by the Python host in scope (which holds
        /// _this and the arguments); its value is the method's result.
        /// </summary>
        public object ExecutePythonMethod(string methodID, IScriptScope scope)
        {
            var id = new Guid(methodID);
            var method = GetDefinitions().Where(e => e.Methods != null).SelectMany(e => e.Methods.Values).FirstOrDefault(m => m.ID == id);
            if (method == null || _python == null || string.IsNullOrEmpty(method.MethodBody))
                return null;
            return _python.ExecuteExpression(method.MethodBody, scope);
        }

        public void InvalidateCalculatedValueFromCache(Guid fieldID)
        {
            lock (_calculatedValues)
                _calculatedValues.Remove(fieldID);
        }

        /// <summary>
        /// Value of an action field (id: the field's ID): the property action its calculation query
        /// names (a class implementing IPropertyAction) is run on this item at every read.
        /// </summary>
        public object ExecuteAction(string id, Type type)
        {
            var fieldID = new Guid(id);
            var field = GetAllColumns().FirstOrDefault(c => c.ID == fieldID);
            if (field == null || string.IsNullOrEmpty(field.CalculationQuery))
                return ConvertTo(null, type);

            var actionType = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => { try { return a.GetTypes(); } catch { return new Type[0]; } })
                .FirstOrDefault(t => typeof(IPropertyAction).IsAssignableFrom(t) && !t.IsAbstract
                    && (t.FullName == field.CalculationQuery || t.Name == field.CalculationQuery));
            if (actionType == null)
                return ConvertTo(null, type);

            var action = (IPropertyAction)Activator.CreateInstance(actionType);
            return ConvertTo((object)action.Invoke(this), type);
        }

        private static object ConvertTo(object value, Type type)
        {
            if (type == null || type == typeof(object))
                return value;
            if (value == null || value is DBNull)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value))
                return value;
            var target = Nullable.GetUnderlyingType(type) ?? type;
            return Convert.ChangeType(value, target);
        }

        public string GetExpressionQuery(string exprPropertyName)
        {
            var field = GetAllColumns().FirstOrDefault(c => TypeHelper.RemoveIllegalChars(c.Caption) == exprPropertyName);
            return field != null ? field.CalculationQuery : null;
        }

        public virtual void UpdateWithChanges(ChangeBase change)
        {
            LastModifiedDate = DateTime.Now;
            lock (_calculatedValues)
                _calculatedValues.Clear();
        }

        public object Clone()
        {
            var clone = (RSProxyItem)MemberwiseClone();
            clone._propertyChanged = null;
            return clone;
        }

        /// <summary>
        /// True when this item's definition is rsType or derives from it through its base definitions.
        /// </summary>
        public bool IsSubclassOf(Guid rsType)
        {
            if (EntityTypeID == rsType || BaseTypeID == rsType)
                return true;
            return GetDefinitions().Any(e => e.ID == rsType || e.BaseTypeID == rsType);
        }

        #endregion

        #region References

        private IEnumerable<RSMetaEntity> GetDefinitions()
        {
            var visited = new HashSet<Guid>();
            var entity = MetaEntity;
            if (entity == null && MetaEntities != null)
                MetaEntities.TryGetValue(EntityTypeID, out entity);
            while (entity != null && visited.Add(entity.ID))
            {
                yield return entity;
                RSMetaEntity baseEntity = null;
                if (MetaEntities == null || entity.BaseTypeID == entity.ID || !MetaEntities.TryGetValue(entity.BaseTypeID, out baseEntity))
                    break;
                entity = baseEntity;
            }
        }

        private IEnumerable<RSMetaField> GetAllColumns()
        {
            return GetDefinitions().Where(e => e.Columns != null).SelectMany(e => e.Columns.Values);
        }

        public IEnumerable<RSReferenceInfo> GetReferences()
        {
            var references = new List<RSReferenceInfo>();
            foreach (var field in GetAllColumns().Where(c => c.IsReference))
            {
                RSMetaEntity target = null;
                if (MetaEntities != null)
                    MetaEntities.TryGetValue(field.DataType, out target);
                var propertyName = TypeHelper.RemoveIllegalChars(field.Caption);
                references.Add(new RSReferenceInfo
                {
                    IsCalculated = field.IsCalculated,
                    PropertyName = propertyName,
                    ParentPropertyName = propertyName,
                    ReferenceDataType = field.DataType,
                    Caption = field.Caption,
                    FieldID = field.ID,
                    Parent = this,
                    IsManyReference = field.ManyReference,
                    IsDimension = target != null && target.IsDimension,
                    MetaField = field
                });
            }
            return references;
        }

        public IEnumerable<RSReferenceInfo> GetReferences(List<Guid> fieldDefinitionIds)
        {
            return GetReferences().Where(r => fieldDefinitionIds.Contains(r.FieldID)).ToList();
        }

        public IEnumerable<RSReferenceInfo> GetReferenceCollections()
        {
            return GetReferences().Where(r => r.IsManyReference).ToList();
        }

        public IEnumerable<RSReferenceInfo> GetSingleReferences()
        {
            return GetReferences().Where(r => !r.IsManyReference).ToList();
        }

        public IEnumerable<RSReferenceInfo> GetUncalculatedSingleReferences()
        {
            return GetReferences().Where(r => !r.IsManyReference && !r.IsCalculated).ToList();
        }

        public IEnumerable<RSReferenceInfo> GetUncalculatedReferences()
        {
            return GetReferences().Where(r => !r.IsCalculated).ToList();
        }

        public RSReferenceInfo GetReferenceInfo(string propertyName)
        {
            return GetReferences().FirstOrDefault(r => r.PropertyName == propertyName);
        }

        public void SetSingleReference(IRSProxyItem newItem, string propertyName)
        {
            var property = GetType().GetProperty(propertyName);
            if (property != null && property.CanWrite)
                property.SetValue(this, newItem, null);
        }

        /// <summary>
        /// The collection hands each of its changes to its BaseItem.
        /// </summary>
        public void RegisterChangeHandler(RSReferenceCollectionBase refCollection)
        {
            refCollection.BaseItem = this;
        }

        /// <summary>
        /// A reference collection of this item changed: its property is announced.
        /// </summary>
        public void RSManyReferenceCollection_Changed(object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            var collection = sender as RSReferenceCollectionBase;
            if (collection != null && !string.IsNullOrEmpty(collection.PropertyName))
                RaisePropertyChanged(collection.PropertyName);
        }

        /// <summary>
        /// Adds or removes valueChanged on the reference field: in its collection for a many
        /// reference, as its value for a single one. With updateValueChangedReferences the other
        /// side's end point field is updated the same way (without going on from there).
        /// </summary>
        public void UpdateReference(RSMetaField reference, IRSProxyItem valueChanged, ReferenceChangeMode changeType,
            bool updateValueChangedReferences, bool addChangeItem, bool raisePropertyChanged, bool endPointChange = false)
        {
            if (reference == null || changeType == ReferenceChangeMode.NoReference)
                return;
            var propertyName = TypeHelper.RemoveIllegalChars(reference.Caption);

            if (reference.ManyReference)
            {
                var collection = TypeHelper.GetProperty(this, propertyName) as RSReferenceCollectionBase;
                if (collection != null && valueChanged != null)
                {
                    if (changeType == ReferenceChangeMode.ReferenceAdded)
                        collection.InternalAdd(valueChanged);
                    else
                        collection.InternalRemove(valueChanged);
                }
            }
            else
            {
                var current = TypeHelper.GetProperty(this, propertyName);
                if (changeType == ReferenceChangeMode.ReferenceAdded)
                    SetSingleReference(valueChanged, propertyName);
                else if (current == null || ReferenceEquals(current, valueChanged))
                    SetSingleReference(null, propertyName);
            }

            if (updateValueChangedReferences && valueChanged != null && reference.ReferenceEndpointID != Guid.Empty)
            {
                var endPoint = valueChanged.GetReferences().FirstOrDefault(r => r.FieldID == reference.ReferenceEndpointID);
                if (endPoint != null)
                    valueChanged.UpdateReference(endPoint.MetaField, this, changeType, false, addChangeItem, raisePropertyChanged, true);
            }

            if (raisePropertyChanged)
                RaisePropertyChanged(propertyName);
        }

        public void UpdateReference(RSMetaField reference, List<IRSProxyItem> valueChangedList, ReferenceChangeMode changeType,
            bool updateValueChangedReferences, bool addChangeItem, bool raisePropertyChanged, bool endPointChange = false)
        {
            foreach (var item in valueChangedList)
                UpdateReference(reference, item, changeType, updateValueChangedReferences, addChangeItem, false, endPointChange);
            if (raisePropertyChanged && reference != null)
                RaisePropertyChanged(TypeHelper.RemoveIllegalChars(reference.Caption));
        }

        #endregion
    }
}
