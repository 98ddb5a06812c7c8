/*
 * Builds an AndonTree node for a dynamic schedule. It recurses into sub-folders and attaches the
 * schedule's andon reasons as leaf nodes. The BuiltTree dictionary, keyed by ID, is shared through
 * the recursion, so a folder or reason reached by several paths is created once and collects every
 * parent. Reasons are also gathered into _allAndonReasons and grouped by matching category state
 * in _categoryIndex.
 */
using GalaSoft.MvvmLight.Messaging;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public partial class AndonReasonFilterViewModel : FilterViewModelBase
    {
        private AndonTree BuildScheduleBranch(Dictionary<Guid, AndonTree> BuiltTree, dynamic schedule)
        {
            AndonTree t = new AndonTree()
            {
                ControllingFilter = this
            };
            t.Name = schedule.Name;
            t.BackendInstance = schedule;
            t.AllChildren = new List<AndonTree>();
            t.Color = schedule.Color;
            // The node is registered before its sub-folders are built. A schedule ID that is
            // already present makes Dictionary.Add throw.
            BuiltTree.Add(schedule.ID, t);

            if (schedule.SubFolders != null)
                foreach (var child in schedule.SubFolders)
                {
                    // Sub-folders that fail HasAndonReason are left out of the tree entirely.
                    if (!HasAndonReason(child))
                        continue;

                    if (BuiltTree.ContainsKey(child.ID))
                    {
                        AndonTree existing = BuiltTree[child.ID];
                        if (!existing.parentItems.Contains(t))
                            existing.parentItems.Add(t);
                        t.Children.Add(existing);
                        // A node that was already built keeps its finished AllChildren list, which
                        // is merged here without repeats.
                        t.AllChildren.AddRange(existing.AllChildren.Where(x=> !t.AllChildren.Contains(x)).ToList());
                    }
                    else
                    {
                        // Recurses with the same dictionary, so nodes created deeper down are
                        // visible to later siblings.
                        AndonTree branch = BuildScheduleBranch(BuiltTree, child);
                        branch.parentItems.Add(t);
                        t.Children.Add(branch);

                        t.AllChildren.AddRange(branch.AllChildren.Where(x=> !t.AllChildren.Contains(x)).ToList());
                    }
                }

            //Add root items
            if (schedule.AndonReasons != null)
                foreach (dynamic item in schedule.AndonReasons)
                {
                    AndonTree tree = null;
                    // A reason listed under several folders resolves to the same node here.
                    if (BuiltTree.ContainsKey(item.ID))
                        tree = BuiltTree[item.ID];

                    if(tree == null)
                    {
                        tree = new AndonTree()
                        {
                            Color = item.Color,
                            ControllingFilter = this,
                            Name = item.Name,
                            BackendInstance = item,                            
                        };
                        BuiltTree.Add(item.ID, tree);
                    }

                    t.Children.Add(tree);
                    if(!tree.parentItems.Contains(t))
                        tree.parentItems.Add(t);

                    if (!this._allAndonReasons.Contains(tree) )
                        _allAndonReasons.Add(tree);

                    // Only categories that have a CategoryState in InterruptReasonCategories are
                    // indexed; the rest are ignored.
                    foreach (var category in item.InterruptReasonCategories)
                    {
                        CategoryState state = InterruptReasonCategories.FirstOrDefault(x => x.Base == category);
                        if (state != null)
                        {
                            if (!_categoryIndex.ContainsKey(state))
                                _categoryIndex.Add(state, new List<AndonTree>());
                            if (!_categoryIndex[state].Contains(tree))
                                _categoryIndex[state].Add(tree);                            
                        }
                    }

                }

            // Direct children are appended after descendants. For folder A with sub-folder B
            // holding reason r, plus reason s, B.AllChildren is [r] and A.AllChildren is [r, B,
            // s].
            t.AllChildren.AddRange(t.Children.Where(x => !t.AllChildren.Contains(x)).ToList());
            return t;
        }
    }
}
