/*
 * Converts proxy items and meta entity definitions into RSEntity records whose FieldData maps each
 * column id to an RSField. UnBoxRSItem walks the columns of the item's meta entity, looks up each
 * column definition in the dictionary passed to the constructor, reads the value through a
 * property named after the column caption, and serializes every non-reference value.
 * ConvertRSMetaItem instead builds a template from a meta entity, filled with default values. The
 * list methods apply UnBoxRSItem to each item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Markup;
using DataRepositoryShared.Data;
using DataRepositoryShared.Syncronization;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Utils;
using Library.DataProxy.Helpers;
using Library.DataProxy.Collections;

namespace ALNEVIO.RSProduction.Framework.UI
{
    public class DataConverter
    {
        /// <summary>
        /// Keyed by entity type ID, each entry holding its columns keyed by column ID; the
        /// constructor replaces this initial empty dictionary.
        /// </summary>
        Dictionary<Guid, RSMetaEntity> _emptyTypes = new Dictionary<Guid, RSMetaEntity>();
        ISerializeHelper _serializer;

        public DataConverter(Dictionary<Guid, RSMetaEntity> emptyTypes, ISerializeHelper serializer)
        {
            _emptyTypes = emptyTypes;
            _serializer = serializer;
        }

        /// <summary>
        /// Keeps input order; an exception from any single item ends the whole conversion.
        /// </summary>
        public ObservableCollection<RSEntity> UnBoxItems(IEnumerable<IRSProxyItem> items)
        {
            ObservableCollection<RSEntity> rd = new ObservableCollection<RSEntity>();
            foreach (IRSProxyItem item in items)
            {
                rd.Add(UnBoxRSItem(item));
            }
            return rd;
        }

        /// <summary>
        /// Same conversion as UnBoxItems, returning a List instead of an ObservableCollection.
        /// </summary>
        public List<RSEntity> UnBoxItemsToList(IEnumerable<IRSProxyItem> items)
        {
            var rd = new List<RSEntity>();
            foreach (IRSProxyItem item in items)
            {
                rd.Add(UnBoxRSItem(item));
            }
            return rd;
        }

        /// <summary>
        /// Both Id and EntityTypeId are set to the meta entity's ID, and every column gets a
        /// default field from ConvertMetaColumn.
        /// </summary>
        public RSEntity ConvertRSMetaItem(RSMetaEntity metaItem)
        {
            RSEntity rsItem = new RSEntity();
            rsItem.BaseTypeId = metaItem.BaseTypeID;
            rsItem.Disabled = metaItem.Disabled;
            rsItem.EntityTypeId = metaItem.ID;
            rsItem.Id = metaItem.ID;
            rsItem.Source = metaItem.DataSource;
            rsItem.FieldData = new Dictionary<Guid,RSField>();

            foreach (KeyValuePair<Guid, RSMetaField> field in metaItem.Columns)
            {
                rsItem.FieldData.Add(field.Key,ConvertMetaColumn(field.Value));
            }
            return rsItem;
        }

        /// <summary>
        /// The columns come from proxyItem.MetaEntity, but their definitions are read from the
        /// constructor dictionary by metaItem.ID, so that dictionary must hold this entity type and
        /// each of its columns.
        /// </summary>
        public RSEntity UnBoxRSItem(IRSProxyItem proxyItem)
        {
            RSMetaEntity metaItem = proxyItem.MetaEntity;
            RSEntity rsItem = new RSEntity();
            rsItem.Id = proxyItem.ID;
            rsItem.BaseTypeId = proxyItem.BaseTypeID;
            rsItem.EntityTypeId = proxyItem.EntityTypeID;
            rsItem.Disabled = proxyItem.Disabled;
            rsItem.Source = proxyItem.DataSource;
            // CreateDate is the time of conversion, not a value read from the proxy item.
            rsItem.CreateDate = DateTime.Now;
            rsItem.FieldData = new Dictionary<Guid, RSField>();
          
            foreach (KeyValuePair<Guid, RSMetaField> metaCol in metaItem.Columns)
            {
                RSMetaField metaColumn = GetMetaColumn(metaItem.ID, metaCol.Key);
                // The value is read from the property whose name is the caption after
                // TypeHelper.RemoveIllegalChars, so caption and property name must match after
                // that cleaning.
                string propertyName = TypeHelper.RemoveIllegalChars(metaColumn.Caption);
                object content = null;
                // Reference columns always yield a List of referenced IDs; calculated references
                // leave it empty.
                if (metaColumn.IsReference)
                {
                    List<Guid> references = new List<Guid>();
                    if (!metaColumn.IsCalculated)
                    {
                        RSReferenceInfo refInfo = proxyItem.GetReferenceInfo(propertyName);
                        if (metaColumn.ManyReference)
                        {
                            // The reference items are cast to UniqueObservableCollection, so any
                            // other collection type throws InvalidCastException here.
                            foreach (IRSProxyItem refitem in (UniqueObservableCollection<IRSProxyItem>)refInfo.Items)
                            {
                                references.Add(refitem.ID);
                            }
                        }
                        else
                        {
                            // A single reference is read from the property itself; a null value
                            // leaves the list empty.
                            IRSProxyItem refitem = TypeHelper.GetProperty<IRSProxyItem>(proxyItem, propertyName);
                            if (refitem != null)
                            {
                                references.Add(refitem.ID);
                            }

                        }
                    }
                    content = references;
                }
                else if (metaColumn.IsAction || metaColumn.IsWorkFlow || metaColumn.IsCalculated)
                {
                    // Action, workflow and calculated columns store an empty string, which is then
                    // serialized like any other value.
                    content = "";
                }
                else
                {
                    
                    content = TypeHelper.GetProperty(proxyItem, propertyName);
                }
                // Reference IDs are stored as the raw List, every other value as the serializer's
                // output; FieldDefinitionId is the column key.
                rsItem.FieldData.Add(metaCol.Key,new RSField()
                    {
                        DataValue = metaColumn.IsReference ? content : _serializer.SerializeObject(content),
                        FieldDefinitionId = metaCol.Key,
                        Source = proxyItem.DataSource
                    }
                );

            }
            return rsItem;
        }

        /// <summary>
        /// Reference columns start with an empty ID list, the others with DefaultValue
        /// unserialized, unlike the serialized values UnBoxRSItem stores.
        /// </summary>
        private RSField ConvertMetaColumn(RSMetaField metacol)
            {
            RSField rsfield = new RSField();
            rsfield.FieldDefinitionId = metacol.ID;
            rsfield.DataValue = metacol.IsReference ? new List<Guid>() : metacol.DefaultValue;
            rsfield.Source = metacol.Source;
            return rsfield;
        }

        /// <summary>
        /// Throws KeyNotFoundException for an entity type missing from the dictionary.
        /// </summary>
        private RSMetaEntity GetMetaItem(Guid entityTypeID)
        {
            return _emptyTypes[entityTypeID];
        }

        /// <summary>
        /// Two indexed lookups: the entity type first, then the column within it; the first throws
        /// KeyNotFoundException if the type is missing.
        /// </summary>
        public RSMetaField GetMetaColumn(Guid entityTypeID, Guid columnID)
        {
            return _emptyTypes[entityTypeID].Columns[columnID];
        }
    }
}
