/*
 * Describes one reference property of a parent proxy item and fetches its target lazily. Item
 * reads the property named PropertyName from Parent. Items reads the collection whose property
 * name is the MetaField caption with illegal characters removed. Each getter looks up once and
 * caches the result, so Parent, PropertyName and MetaField must be set before first access.
 */
using System;
using ALNEVIO.RSProduction.Utils;
using DataRepositoryShared.Syncronization;

namespace ALNEVIO.RSProduction.Framework.Data.Model
{
    public class RSReferenceInfo
    {
        public bool IsCalculated { get; set; }
        public string PropertyName { get; set; }
        public Guid ReferenceDataType { get; set; }
        public string Caption { get; set; }
        public Guid FieldID { get; set; }
        public IRSProxyItem Parent { get; set; }
        public string ParentPropertyName { get; set; }
        public bool IsManyReference { get; set; }
        public bool IsDimension { get; set; }

        /// <summary>
        /// The flags start true so the first get performs the lookup. The setters change only the
        /// cached value and not the flags, so a value set before the first get is replaced by that
        /// lookup (for Item, only when the lookup finds a non-null value).
        /// </summary>
        private bool _lazyItem = true;
        private bool _lazyItems = true;
        IRSProxyItem _item;
        RSReferenceCollectionBase _items;
        public IRSProxyItem Item
        {
            get
            {
                if (_lazyItem)
                {
                    object item = TypeHelper.GetProperty(Parent, PropertyName);
                    // A null property result leaves _item unchanged, but the flag is still
                    // cleared, so the property is never read again.
                    if (item != null)
                        _item = (IRSProxyItem)item;

                    _lazyItem = false;
                }
                return _item;
            }
            set { _item = value; }
        }
        public RSReferenceCollectionBase Items
        {
            get
            {
                if (_lazyItems)
                {
                    _items = GetReferenceCollection(MetaField, Parent);

                    _lazyItems = false;
                }
                return _items;
            }
            set { _items = value; }
        }

        private RSReferenceCollectionBase GetReferenceCollection(RSMetaField endPointRef, IRSProxyItem item)
        {
            object c = TypeHelper.GetProperty(item, TypeHelper.RemoveIllegalChars(endPointRef.Caption));

            // Any value that is not such a collection, null included, yields a new empty
            // collection, so the lookup never returns null.
            if (c is RSReferenceCollectionBase)
                return (RSReferenceCollectionBase)c;
            else
                return new RSReferenceCollectionBase();
        }

        public RSMetaField MetaField { get; set; }
    }
}
