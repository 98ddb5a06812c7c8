/*
 * Maps a Guid or a proxy item to a WPF pack URI for a PNG icon in the RSPResource assembly, with
 * the file name ending in a size suffix. GetRelevantIconPathByGuid holds the table of known
 * identifiers. It returns null on a miss, so GetRelevantIconPath can try several identifiers of
 * one item in turn. For menu items and pages the public method also checks name keywords and the
 * page type. Every path through the public method ends in a non-null string, and the last resort
 * is the default logo.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using System;
using static DataRepositoryShared.RSEntityTypes;
using static DataRepositoryShared.RSInstances;

namespace ALNEVIO.RSProduction.Framework.UI
{
    public static class IconHelper
    {
        /// <summary>
        /// Size suffixes appended to icon file names: Small gives "18", Medium "32" and Large "64",
        /// so Large selects for example settings-64.png.
        /// </summary>
        private const string small_str = "18";
        private const string medium_str = "32";
        private const string large_str = "64";

        /// <summary>
        /// Each constant is matched against Guid.ToString(), which yields lowercase hyphenated text
        /// without braces, so a constant must stay in exactly that form or its branch never
        /// matches.
        /// </summary>
        private const string settingsInstallationMenuID = "39932ee6-65dd-44af-a28f-1f1326ca411d";
        private const string settingsUsersMenuID = "35ee164a-4058-4c69-9585-f332123f449e";
        private const string settingsUpdatesMenuID = "124ef6af-12c7-4d11-98d3-b66e19516574";
        private const string settingsThirdPartyMenuID = "6ce1cd0c-b641-41b5-ad33-936ac7dba916";
        private const string settingsScheduleMenuID = "fcb4ee41-2be6-4ad1-926e-b7aefe7202d0";
        private const string settingsArticleOrderMenuID = "daebb1a5-2eac-4348-a46b-cff0022e0844";
        private const string settingsMeasurepointMenuID = "a8e6afbd-1044-4e7d-b023-a73fb372edd9";
        private const string settingsStationMenuID = "6c2f83a6-59bd-4cdb-8e85-ab577d9724c2";
        private const string settingsAmountsSpeedMenuID = "dab6bf47-16c4-4f7e-8821-317cedbe4134";
        private const string settingsMachineDataMenuID = "c675085c-0332-44de-8bef-8ca8b49d9e1e";
        private const string settingsStopsMenuID = "393d505b-8726-416d-ae7e-8ed0479a3c33";
        private const string settingsScrapMenuID = "fef8a30c-c620-4738-9bbc-f17878d18f11";
        private const string settingsReworkMenuID = "b8c29bf7-6628-4e77-85e3-f5b805dc9e64";
        private const string settingsScreensMenuID = "984a60ee-be01-40d8-a1ae-8570186dce03";
        private const string settingsFormsMenuID = "2367f5c4-db1d-4495-8fc2-ed9d0498b954";
        private const string settingsDocumentsMenuID = "5302d8a4-f236-488d-9f80-da825bfaeeff";
        private const string settingsAndonMenuID = "f5349c17-091c-4566-9090-27a1b33b853f";
        private const string settingsStableProcessMenuID = "d6e4130c-1c8d-4abb-a808-24ca956724cc";
        private const string settingsClientViewMenuID = "841b1ec6-0a90-4443-b3a0-66a7062179cc";
        private const string settingsAutomationMenuID = "ebc7fdf5-f84f-41d3-bee6-685ecbd8ddf8";
        private const string settingsDiagnosticMenuID = "edf98adf-eb6d-4092-8fab-6bc1c9f9e8c4";

        /// <summary>
        /// Two of these hold the same text as settingsStableProcessMenuID and settingsStationMenuID
        /// above; the branch chain compares against these spellings.
        /// </summary>
        private const string settingStableProcesesMenuID = "d6e4130c-1c8d-4abb-a808-24ca956724cc";
        private const string settingStationMenuID = "6c2f83a6-59bd-4cdb-8e85-ab577d9724c2";
        private const string settingToolsMenuID = "210aff28-65d1-4ec4-bd73-e13f62e832a8";
        private const string settingsEnergyMenuID = "942d55a8-70c0-4f9d-85e6-28e8e970b062";
        private const string settingsOperatorToolsMenuID = "d6de4747-a839-4e60-8c9b-adc8d59a4070";

        private const string settingsInstallationInformation = "a88c1548-6372-4ffc-8e37-328eac456f1a";
        private const string settingsIntegrationMenuID = "2fe7e7a5-72a9-4d8b-bf14-20430b74bb50";
        private const string settingsWebSettingsMenuID = "9f611798-4763-4040-ac2b-4d91d09d3205";
        /// <summary>
        /// Requested icon size; any value other than Medium or Large, including an out-of-range
        /// cast, falls back to the "18" suffix.
        /// </summary>
        public enum Size
        {
            Small,
            Medium,
            Large,
        }

        /// <summary>
        /// Branches are tested from top to bottom and the first match wins, so an ID that satisfies
        /// two conditions takes the earlier icon. Null on no match lets the caller fall through to
        /// its next identifier.
        /// </summary>
        private static string GetRelevantIconPathByGuid(Guid ID, IconHelper.Size preferredSize = IconHelper.Size.Medium)
        {
            // Start from the small suffix and upgrade; with Size.Large, path becomes "64".
            string path = small_str;

            if (preferredSize == IconHelper.Size.Medium) path = medium_str;
            else if (preferredSize == IconHelper.Size.Large) path = large_str;


            if (ID == RSSettingsMenuItem)
            {
                return "/RSPResource;component/Images/core/settings-" + path + ".png";
            }
            else if (ID == FormsMenuItem || ID.ToString() == settingsFormsMenuID)
            {
                return "/RSPResource;component/Images/social/tasks-line-" + path + ".png";
            }
            else if (ID.ToString() == settingsDocumentsMenuID)
            {
                return "/RSPResource;component/Images/technology/export-line-" + path + ".png";
            }
            else if (ID == ScreensMenuItem || ID.ToString() == settingsScreensMenuID)
            {
                return "/RSPResource;component/Images/social/picture-line-" + path + ".png";
            }
            else if (ID == OperatorToolsMenuItem || ID.ToString() == settingsClientViewMenuID)
            {
                return "/RSPResource;component/Images/technology/license-line-" + path + ".png";
            }
            else if (ID == RSReportView || ID == RSReportTemplate)
            {
                return "/RSPResource;component/Images/technology/line-chart-line-" + path + ".png";
            }
            else if (ID == MessageHubMenu)
            {
                // This icon has no size variant, so preferredSize has no effect for the message
                // hub.
                return "/RSPResource;component/Images/Icons/messagehub.png";
            }
            else if (ID == RSProducingUnit || ID == RSPulseProducingUnit)
            {
                // Both producing-unit identifiers share the badged dashboard icon, while measure
                // points get the plain line variant below.
                return "/RSPResource;component/Images/technology/dashboard-solid-badged-" + path + ".png";
            }
            else if (ID.ToString() == settingsMeasurepointMenuID)
            {
                return "/RSPResource;component/Images/technology/dashboard-line-" + path + ".png";
            }
            else if (ID.ToString() == settingsUpdatesMenuID)
            {
                return "/RSPResource;component/Images/core/package-" + path + ".png";
            }
            else if (ID.ToString() == settingsScrapMenuID)
            {
                return "/RSPResource;component/Images/essential/trash-line-" + path + ".png";
            }
            else if (ID.ToString() == settingsAmountsSpeedMenuID)
            {
                return "/RSPResource;component/Images/core/refresh-cw-" + path + ".png";
            }
            else if (ID.ToString() == settingsReworkMenuID)
            {
                return "/RSPResource;component/Images/essential/undo-line-" + path + ".png";
            }
            else if (ID.ToString() == settingToolsMenuID)
            {
                return "/RSPResource;component/Images/essential/tools-line-" + path + ".png";
            }
            else if (ID.ToString() == settingsScheduleMenuID)
            {
                return "/RSPResource;component/Images/social/calendar-line-" + path + ".png";
            }
            else  if (ID.ToString() == settingsInstallationMenuID)
            {
                return "/RSPResource;component/Images/technology/building-line-" + path + ".png";
            }
            else if (ID.ToString() == settingsDiagnosticMenuID)
            {
                return "/RSPResource;component/Images/essential/wrench-line-" + path + ".png";
            }
            else if (ID.ToString() == settingsStopsMenuID)
            {
                return "/RSPResource;component/Images/core/alert-octagon-" + path + ".png";
            }
            else if (ID.ToString() == settingsAndonMenuID)
            {
                return "/RSPResource;component/Images/core/notification-outline-badged-" + path + ".png";
            }
            else if (ID.ToString() == settingsUsersMenuID)
            {
                return "/RSPResource;component/Images/core/users-" + path + ".png";
            }
            else if (ID.ToString() == settingsMachineDataMenuID)
            {
                return "/RSPResource;component/Images/technology/data-cluster-line-" + path + ".png";
            }
            else if (ID.ToString() == settingsAutomationMenuID)
            {
                return "/RSPResource;component/Images/essential/file-settings-line-" + path + ".png";
            }
            else if (ID.ToString() == settingsArticleOrderMenuID)
            {
                return "/RSPResource;component/Images/essential/list-line-" + path + ".png";
            }
            else if (ID.ToString() == settingStableProcesesMenuID)
            {
                return "/RSPResource;component/Images/essential/clipboard-line-" + path + ".png";
            }
            else if (ID.ToString() == settingStationMenuID)
            {
                // Stations use the "-line" settings icon, which keeps them apart from the core
                // settings icon returned for the settings menu itself.
                return "/RSPResource;component/Images/core/settings-line-" + path + ".png";
            }
            else if (ID.ToString() == settingsEnergyMenuID)
            {
                return "/RSPResource;component/Images/core/zap-" + path + ".png";
            }
            else if (ID.ToString() == settingsOperatorToolsMenuID)
            {
                return "/RSPResource;component/Images/core/monitor-" + path + ".png";
            }
            else if (ID.ToString() == settingsInstallationInformation)
            {
                return "/RSPResource;component/Images/core/info-" + path + ".png";
            }
            else if (ID.ToString() == settingsIntegrationMenuID)
            {
                return "/RSPResource;component/Images/core/box-" + path + ".png";
            }
            else if (ID.ToString() == settingsWebSettingsMenuID)
            {
                return "/RSPResource;component/Images/core/cloud-" + path + ".png";
            }
            else
                return null;
        }

        /// <summary>
        /// Never returns null: every failed lookup or swallowed exception ends at the default logo.
        /// Example: a Guid equal to settingsScrapMenuID with Size.Large yields
        /// "/RSPResource;component/Images/essential/trash-line-64.png". A null argument skips every
        /// check and yields the logo.
        /// </summary>
        public static string GetRelevantIconPath(object thing, IconHelper.Size preferredSize = IconHelper.Size.Medium)
        {
            // Any exception inside is swallowed and the method returns the default logo. This
            // includes a runtime binder failure when a proxy item has no Page member.
            try
            {
                // Computed here as well because the keyword and page-type icons below are built
                // locally instead of through GetRelevantIconPathByGuid.
                string path = small_str;
                if (preferredSize == IconHelper.Size.Medium) path = medium_str;
                else if (preferredSize == IconHelper.Size.Large) path = large_str;

                // A Guid's text is hexadecimal and can never contain "OperatorTools", so an
                // unmatched Guid always ends at the logo.
                if (thing is Guid)
                {
                    string result = GetRelevantIconPathByGuid((Guid)thing, preferredSize);
                    if (result != null)
                    {
                        return result;
                    }
                }
                // Proxy items are tried by their own ID, then by name and page rules, then by
                // entity type, then by base type. The first non-null result wins.
                if (thing is IRSProxyItem)
                {
                    IRSProxyItem tmp = thing as IRSProxyItem;
                    string result = GetRelevantIconPathByGuid(tmp.ID, preferredSize);
                    if (result != null)
                    {
                        return result;
                    }
                    // Only menu items and pages go through the name and page-type rules.
                    if (tmp.BaseTypeID == RSMenuItem || tmp.BaseTypeID == RSPage)
                    {
                        // Page-like entity types are their own page. For other items the Page
                        // member is read dynamically, which may yield null or throw into the
                        // catch.
                        dynamic page = tmp.EntityTypeID == RSPage || tmp.EntityTypeID == RSLocalizedPage || tmp.EntityTypeID == RSCustomPage ? tmp : ((dynamic)tmp).Page;

                        // Name keywords take precedence over the page type. The text is lowercased
                        // first, so "Monthly Report" gets the chart icon even if its page type is
                        // Settings.
                        if (tmp.ToString().ToLower().Contains("report") || tmp.ToString().ToLower().Contains("rapport"))
                        {
                            return "/RSPResource;component/Images/technology/line-chart-line-" + path + ".png";
                        }
                        if(tmp.ToString().ToLower().Contains("hardware") || tmp.ToString().ToLower().Contains("hårdvara"))
                        {
                            return "/RSPResource;component/Images/core/cog-line-" + path + ".png";
                        }
                        // Compared against lowercased text, so any casing of "MessageHub" in the
                        // name returns the fixed-size message hub icon.
                        if(tmp.ToString().ToLower().Contains("messagehub"))
                        {
                            return "/RSPResource;component/Images/Icons/messagehub.png";
                        }

                        // A null page, or a PageType without a case below, falls through to the
                        // entity-type and base-type lookups.
                        if (page != null)
                        {
                            // PageType is read dynamically and cast to the enum. Chart reuses the
                            // report icon and Grid reuses the article-order list icon.
                            switch ((PageType)page.PageType)
                            {
                                case PageType.Settings:
                                    return "/RSPResource;component/Images/essential/wrench-line-" + path + ".png";

                                case PageType.Edit:
                                    return "/RSPResource;component/Images/essential/edit-solid-" + path + ".png";

                                case PageType.WebPage:
                                    return "/RSPResource;component/Images/technology/network-globe-line-" + path + ".png";

                                case PageType.List:
                                    return "/RSPResource;component/Images/essential/file-group-line-" + path + ".png";

                                case PageType.Informative:
                                    return "/RSPResource;component/Images/social/chat-bubble-line-" + path + ".png";

                                case PageType.Chart:
                                    return "/RSPResource;component/Images/technology/line-chart-line-" + path + ".png";

                                case PageType.HTML:
                                    return "/RSPResource;component/Images/essential/scroll-line-" + path + ".png";
                                case PageType.Grid:
                                    return "/RSPResource;component/Images/essential/list-line-" + path + ".png";
                                default:
                                    break;
                            }
                        }
                    }
                    // Fallback for proxy items whose own ID and page rules gave nothing.
                    result = GetRelevantIconPathByGuid(tmp.EntityTypeID, preferredSize);
                    if (result != null)
                        return result;
                    result = GetRelevantIconPathByGuid(tmp.BaseTypeID, preferredSize);
                    if (result != null)
                        return result;
                }
                // Last check for any object, including proxy items that matched nothing; unlike
                // the keyword checks above, this one is case-sensitive.
                if (thing != null && thing.ToString().Contains("OperatorTools")) { 
                    return "/RSPResource;component/Images/technology/license-line-" + path + ".png";
                }
            }
            catch { };

            // Fixed file name with no size suffix, so preferredSize does not affect the default
            // logo.
            return "/RSPResource;component/Images/RSP-1color-24.png";
        }
    };
}
