/*
 * Decides whether the current user may use the start menu, and holds a search-result record and a
 * previously focused control. The user is read dynamically, and rights go to the super admin or to
 * any user with a group that has start sections.
 */
using DataRepositoryShared;
using GalaSoft.MvvmLight.CommandWpf;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.View;
using ALNEVIO.RSProduction.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Diagrams.Core;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public partial class OfficeToolsMainViewModel : ViewModelBase
    {
        /// <summary>
        /// Identifies one found entity by its type and ID, with a caption and icon for display.
        /// </summary>
        public class SearchResult
        {
            public string Caption { get; set; }
            public string Icon { get; set; }
            public Guid EntityType { get; set; }
            public Guid ID { get; set; }
        }

        public System.Windows.Controls.Control OldFocusedElement { get; set; }

        public bool HasStartMenuRights
        {

            get
            {
                Guid superAdminID = DataRepositoryShared.RSInstances.RSSuperAdmin;
                // Missing environment or user becomes null, so the getter returns false.
                dynamic user = environment != null && environment.CurrentUser != null ? environment.CurrentUser : null;

                // A user without a Groups property is denied even when its ID matches the super
                // admin.
                if (user != null && TypeHelper.PropertyExists(user, "Groups"))
                {
                    // One group with two start sections is enough to grant rights.
                    if (user.ID == superAdminID || (user.Groups as IEnumerable<IRSProxyItem>).Any(x => TypeHelper.PropertyExists(x, "StartSections") && ((dynamic)x).StartSections.Count > 0))
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
