/*
 * Keeps items in a tree whose root node holds no item, so callers can add or move an item under a
 * parent and list its ancestors or descendants. Every lookup goes through Get, a depth-first
 * search that matches items with Equals. Add moves an item that is already present rather than
 * inserting it again.
 */
using System.Collections.Generic;
using System.Linq;

namespace ALNEVIO.RSProduction.Framework.Collections
{
    public class Tree<T> where T : class
    {
        public Tree()
        {
            Children = new List<Tree<T>>();
        }
        
        private Tree<T> Parent { get; set; }
        private T Item { get; set; }
        private List<Tree<T>> Children { get; set; }

        /// <summary>
        /// Returns ancestors nearest first, without the root: for root→A→B→C, GetParents(C) takes
        /// B, then recurses on B to add A, giving [B, A].
        /// </summary>
        public List<T> GetParents(T child)
        {
            var entry = this.Get(child);
            if (entry == null)
            {
                return new List<T>();
            }

            var p = entry.Parent;

            if (p == this)
                return new List<T>();
            else
            {
                var list = new List<T>() { p.Item };
                list.AddRange(this.GetParents(p.Item));
                return list;
            }
        }
        /// <summary>
        /// Returns all descendants in pre-order: if A has children B and C, and B has child D, the
        /// result is [B, D, C].
        /// </summary>
        public List<T> GetChildren(T item)
        {
            List<T> list = new List<T>();
            var entry = this.Get(item);
            if (entry == null)
            {
                return list;
            }
            foreach (var c in entry.Children)
            {
                list.Add(c.Item);
                list.AddRange(this.GetChildren(c.Item));
            }
            return list;
        }
        
        public Tree<T> Add(T item, T parent)
        {
            var child = this.Get(item);
            Tree<T> newParent;
            if (child != null)
            {
                // The target parent is the root when parent is null; a parent not yet in the tree
                // is first added under the root.
                newParent = parent == null ? this : this.Get(parent);
                if (newParent == null)
                {
                    newParent = this.Add(parent, null);
                }
                // The move is skipped only when the item equals parent and the target node also
                // holds parent.
                if (!item.Equals(parent) || !newParent.Item.Equals(parent))
                {
                    Tree<T> currentParent;
                    if (child.Parent.Item == null)
                    {
                        currentParent = this;
                    }
                    else
                    {
                        currentParent = this.Get(child.Parent.Item);
                    }
                    
                    child.Parent = newParent;
                    currentParent.Children.Remove(child);
                    newParent.Children.Add(child);
                }
                return child;
            }

            if (parent == null)
            {
                newParent = this;
            }
            else
            {
                newParent= this.Get(parent);
                if (newParent == null)
                {
                    newParent = this.Add(parent, null);
                }
            }

            child = new Tree<T>() { Item = item, Parent = newParent };
            // A new node whose parent holds the same item is returned without being attached to
            // any child list.
            if (newParent.Item != null && newParent.Item.Equals(child.Item))
                return child;

            newParent.Children.Add(child);
            return child;
        }

        /// <summary>
        /// Searches only below this node and never matches its own Item: it checks the direct
        /// children first, then each child's subtree in order, and returns null when nothing
        /// matches.
        /// </summary>
        public Tree<T> Get(T item)
        {
            var child = this.Children.FirstOrDefault(c => c.Item.Equals(item));
            if (child == null)
            {
                foreach (var c in this.Children)
                {
                    var find = c.Get(item);
                    if (find != null)
                        return find;
                }
            }
            return child;

        }

    }
}
