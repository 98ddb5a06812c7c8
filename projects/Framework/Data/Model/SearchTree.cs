/*
 * A two-level index of proxy items, keyed first by EntityTypeID and then by ID, used for lookup,
 * removal and listing by type. A missing type or ID gives null or an empty sequence rather than an
 * exception.
 */
using System;
using System.Collections.Generic;

namespace ALNEVIO.RSProduction.Framework.Data.Model
{
    public class SearchTree
    {
        Dictionary<Guid, Dictionary<Guid, IRSProxyItem>> _tree = new Dictionary<Guid, Dictionary<Guid, IRSProxyItem>>();

        /// <summary>
        /// The first item with a given type and ID wins. A later item with the same keys is ignored
        /// and does not replace it.
        /// </summary>
        public void Add(IRSProxyItem item)
        {
            //Om inte subdictionary finns, skapa detta
            if (!_tree.ContainsKey(item.EntityTypeID))
                _tree.Add(item.EntityTypeID, new Dictionary<Guid, IRSProxyItem>());

            //Finns inte item i listan, lägg till dessa
            if (!_tree[item.EntityTypeID].ContainsKey(item.ID))
                _tree[item.EntityTypeID].Add(item.ID, item);
        }

        public IRSProxyItem Get(Guid type, Guid id)
        {
            if (_tree.ContainsKey(type) && _tree[type].ContainsKey(id))
                return _tree[type][id];
            else
                return null;
        }

        public void Remove(Guid type, Guid id)
        {
            // Removing an ID leaves its type's inner dictionary in place, even when that
            // dictionary becomes empty.
            if (_tree.ContainsKey(type))
                _tree[type].Remove(id);
        }

        public void RemoveSubTree(Guid type)
        {
            _tree.Remove(type);
        }

        /// <summary>
        /// Returns the live inner dictionary, so changes made through it alter the tree.
        /// </summary>
        public Dictionary<Guid, IRSProxyItem> GetSubTree(Guid type)
        {
            if (_tree.ContainsKey(type))
                return _tree[type];
            else
                return null;
        }

        /// <summary>
        /// An unknown type yields a new empty list; a known type yields the live value collection
        /// of its dictionary.
        /// </summary>
        public IEnumerable<IRSProxyItem> GetSubValues(Guid type)
        {
            Dictionary<Guid, IRSProxyItem> subTree = GetSubTree(type);
            if (subTree != null)
                return subTree.Values;
            else
                return new List<IRSProxyItem>();
        }
    }
}
