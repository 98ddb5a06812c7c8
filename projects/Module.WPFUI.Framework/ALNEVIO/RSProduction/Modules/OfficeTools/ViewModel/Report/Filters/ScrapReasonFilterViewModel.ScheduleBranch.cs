/*
 * Builds one node of the scrap-reason filter tree from a dynamically typed schedule, recursing
 * into its child schedules and adding its scrap reasons as leaves. One BuiltTree dictionary, keyed
 * by ID, is shared across the recursion, so a schedule or reason reached twice becomes one node
 * with several parents. Each leaf is also recorded in _allScrapReasons and in _categoryIndex under
 * its matching categories.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
	public partial class ScrapReasonFilterViewModel : FilterViewModelBase
	{
		// Building from structural data
		private ScrapTree BuildScheduleBranch (System.Collections.Generic.Dictionary<System.Guid, ScrapTree> BuiltTree, dynamic schedule)
		{
			var sBranch = new ScrapTree ();
			sBranch.ControllingFilter = this;
			sBranch.Name = schedule.Name;
			sBranch.BackendInstance = schedule;
			sBranch.AllChildren = new List<ScrapTree> ();
			sBranch.Color = schedule.Color;
			// Registering before recursing means a child whose ID is already present takes the
			// reuse branch and is not rebuilt; Dictionary.Add throws if the schedule's ID is
			// already a key.
			BuiltTree.Add (schedule.ID, sBranch);
			if (schedule.ScrapReasonScheduleChilds != null)
			{
				foreach (dynamic child in schedule.ScrapReasonScheduleChilds)
				{
					// Children that fail HasScrapReason are skipped entirely.
					if (HasScrapReason (child))
					{
						if (!BuiltTree.ContainsKey (child.ID))
						{
							ScrapTree bChild = this.BuildScheduleBranch (BuiltTree, child);
							bChild.parentItems.Add (sBranch);
							sBranch.Children.Add (bChild);
							// The sub-branch's flattened descendants are merged in without
							// duplicates.
							sBranch.AllChildren.AddRange (bChild.AllChildren.Where (x => !sBranch.AllChildren.Contains (x)).ToList ());
						} else
						{
							if (!(BuiltTree [child.ID] as ScrapTree).parentItems.Contains (sBranch))
							{
								(BuiltTree [child.ID] as ScrapTree).parentItems.Add (sBranch);
							}

							sBranch.Children.Add (BuiltTree [child.ID]);
							sBranch.AllChildren.AddRange ((BuiltTree [child.ID] as ScrapTree).AllChildren.Where (x => !sBranch.AllChildren.Contains (x)).ToList ());
						}
					}
				}
			}

			if (schedule.ScrapReasons != null)
			{
				foreach (var reason in schedule.ScrapReasons)
				{
					ScrapTree leaf = null;

					// Schedules and reasons share one ID key space, so a reason seen under an
					// earlier schedule reuses that leaf.
					if (BuiltTree.ContainsKey (reason.ID))
					{
						leaf = BuiltTree [reason.ID];
					}

					if (leaf == null)
					{
						leaf = new ScrapTree ();
						leaf.Color = reason.Color;
						leaf.ControllingFilter = this;
						leaf.Name = reason.Name;
						leaf.BackendInstance = reason;
						BuiltTree.Add (reason.ID, leaf);
					}

					sBranch.Children.Add (leaf);

					if (!leaf.parentItems.Contains (sBranch))
					{
						leaf.parentItems.Add (sBranch);
					}

					if (!_allScrapReasons.Contains (leaf))
					{
						_allScrapReasons.Add (leaf);
					}

					foreach (var category in reason.InterruptReasonCategories)
					{
						// Backend categories are matched by Base; a category with no match is
						// ignored.
						var targetCategory = InterruptReasonCategories.FirstOrDefault (x => x.Base == category);
						if (targetCategory != null)
						{
							if (!_categoryIndex.ContainsKey (targetCategory))
							{
								_categoryIndex.Add (targetCategory, new List<ScrapTree> ());
							}

							if (!_categoryIndex [targetCategory].Contains (leaf))
							{
								_categoryIndex [targetCategory].Add (leaf);
							}
						}
					}
				}
			}

			// Direct children come last: with child schedule B holding r1 and direct reason r2,
			// AllChildren becomes [r1, B, r2].
			sBranch.AllChildren.AddRange (sBranch.Children.Where (x => !sBranch.AllChildren.Contains (x)).ToList ());

			return sBranch;
		}
	}
}
