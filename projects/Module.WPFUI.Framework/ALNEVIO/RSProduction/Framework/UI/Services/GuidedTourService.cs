/*
 * Builds a fixed set of guided UI tours keyed by GuidedTour and records, per user, which tours
 * that user has been shown. The constructor loads the saved status before anything else, so the
 * status map is never null afterwards, and then builds every tour. Start, HasCurrentUserSeenTour
 * and ResetTourStatus read or change that map under one lock, keyed by the current user ID. Each
 * change is written back as JSON into the environment's local settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ThinkSharp.FeatureTouring;
using ThinkSharp.FeatureTouring.Models;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Newtonsoft.Json;

namespace ALNEVIO.RSProduction.Framework.UI.Services
{
    public class GuidedTourService : IGuidedTourService
    {
        private readonly ALNEVIO.RSProduction.Framework.UI.Model.IEnvironment environment;
        private readonly ALNEVIO.RSProduction.Framework.Infrastructure.ILog log;
        /// <summary>
        /// Holds one Tour per GuidedTour value. Dictionary.Add throws on a repeated key, so each
        /// Create method must use its own key, and InitializeTours must run only once per instance.
        /// </summary>
        private readonly Dictionary<GuidedTour, Tour> tours = new Dictionary<GuidedTour, Tour>();

        /// <summary>
        /// Key under which the per-user status JSON is read from and written to
        /// environment.LocalSettings.
        /// </summary>
        private const string settingsName = "GuidedToursUserStatusSettingsNode";
        /// <summary>
        /// Guards userTourStatus, so lookups, changes and serialization of the map do not overlap
        /// across threads.
        /// </summary>
        private readonly object locker = new object();
        /// <summary>
        /// Maps a user key from GetUsername to the tours that user has been shown. It is null only
        /// until LoadSettings finishes.
        /// </summary>
        private Dictionary<string, List<GuidedTour>> userTourStatus;

        public GuidedTourService(ALNEVIO.RSProduction.Framework.UI.Model.IEnvironment environment, ALNEVIO.RSProduction.Framework.Infrastructure.ILog log)
        {
            this.environment = environment;
            this.log = log;

            // TextLocalization is static in the touring library, so these button labels apply to
            // every tour in the process, not only to this instance's tours.
            TextLocalization.Next = "Next";
            TextLocalization.Close = "Finish";

            // Status loads first so the map exists before any public call. InitializeTours comes
            // after environment is assigned because several tours read language strings from it.
            LoadSettings();
            InitializeTours();
        }

        public List<string> GetAllTours()
        {
            // Returns the tours' display names, not their GuidedTour keys.
            return tours.Values.Select(x => x.Name).ToList();
        }

        public bool Start(GuidedTour tour, bool alwaysShow = false)
        {
            if (tours.ContainsKey(tour))
            {
                // The tour runs when forced or when the current user has not seen it. In either
                // case it is then marked as seen and saved, so true means only that the tour is
                // registered. Example: a second Start(StartPage) shows nothing and still returns
                // true.
                if (alwaysShow || !GetUserStatus(tour))
                {
                    tours[tour].Start();
                }
                SetUserStatus(tour);
                return true;
            }
            return false;
        }
        public bool HasCurrentUserSeenTour(GuidedTour tour)
        {
            return GetUserStatus(tour);
        }
        public void ResetTourStatus(GuidedTour tour)
        {
            lock (locker)
            {
                string key = GetUsername();
                // If the user has no entry yet, one is created holding this tour and is emptied
                // again just below. The net result is an empty list for that user, which is still
                // saved.
                if (!userTourStatus.ContainsKey(key))
                {
                    userTourStatus.Add(key, new List<GuidedTour>() { tour });
                }
                // Example: a user list of [StartPage, MainMenu] reset for StartPage becomes
                // [MainMenu], so the next Start(StartPage) shows the tour again.
                if (userTourStatus[key].Contains(tour))
                {
                    userTourStatus[key].Remove(tour);
                }
            }

            // Runs after the lock is released. SaveSettings takes the lock again on its own.
            SaveSettings();
        }

        /// <summary>
        /// Each call adds exactly one tour under its own GuidedTour key. Adding another key here
        /// without a matching Create method leaves Start returning false for it.
        /// </summary>
        private void InitializeTours()
        {
            CreateSelectTerminalTour();
            CreateStartPageTour();
            CreateLoginTour();
            CreateManualStopPageTour();
            CreateMainMenuTour();
            CreateReportInterfaceTour();
            CreateMeasurePointWizardTour();
            CreateReportDashboardTour();
            CreateSettingsTour();
        }
        private void CreateSelectTerminalTour()
        {
            GuidedTour key = GuidedTour.SelectTerminal;
            Tour tour = new Tour()
            {
                Name = "Select terminal tour",
                ShowNextButtonDefault = true,
                Steps = new Step[]
                {
                    new Step("Logo_Welcome", "Select view", "Which type of view are you configuring?", "Steg1"),
                    new Step("Button_OfficeTools", "Office tools", "Analyze facts and configure insightful reports.", "Steg2"),
                    new Step("Button_OperatorTools", "Operator tools", "Collect and share facts from machines and operators.", "Steg3"),
                    new Step("Button_Infoscreen", "Info screen", "Show real-time insights across the shop floor with TV-screen reports.", "Steg4"),
                }
            };

            tours.Add(key, tour);
        }
        private void CreateLoginTour()
        {
            GuidedTour key = GuidedTour.FirstTimeLogin;
            Tour tour = new Tour()
            {
                Name = "Login tour",
                ShowNextButtonDefault = true,
                Steps = new Step[]
                {
                        new Step("Logo_Welcome", "Welcome to RS Production", "Great to have you here! We sent you an email with the details for login when you registered.", "Steg1"),
                        new Step("Settings_Welcome", "Settings", "Here you'll find the settings.", "Steg2")
                },
            };
            tours.Add(key, tour);
        }
        private void CreateStartPageTour()
        {
            GuidedTour key = GuidedTour.StartPage;
            Tour tour = new Tour()
            {
                Name = "Start page tour",
                ShowNextButtonDefault = true,
                EnableNextButtonAlways = true,
                Steps = new Step[]
                {
                        new Step("StartPage_HotCards", "Current information", "Get a current view of RS Production events and status.", "Steg1"),
                        new Step("StartPage_HistoryCards", "Older stuff", "Still relevant but a bit less fresh information.", "Steg2"),
                        new Step("StartPage_Tabs", "Tabs", "RS Production now uses tabs to open new windows. Just like in your favourite web browser.", "Steg3"),
                        new Step("StartPage_Shortcuts", "Shortcuts", "You can use keyboard shortcuts to open links in new windows or tabs.\nTo open a link in a new window, press SHIFT while clicking on the link. To open a link in a new tab, press CTRL while clicking on the link.", "Steg4"),
                        new Step("StartPage_Links", "Previous UI", "Go back to the previous UI.", "Steg5"),
                        new Step("Testing_Tabs", "Configuration", "Here, you can configure the homepage.", "Steg6"),
                    }
            };
            tours.Add(key, tour);
        }
        private void CreateManualStopPageTour()
        {
            GuidedTour key = GuidedTour.ManualStopPage;
            Tour tour = new Tour()
            {
                Name = "Manual stop tour",
                ShowNextButtonDefault = true,
                Steps = new Step[]
                {
                new Step("ManualStopPage_Create", "Create stop", "Click the (+) to create a new stop.", "Steg1"),
                new Step("ManualStopPage_Create", "Adjust stop", "Use the arrows to adjust the stop.", "Steg2"),
                new Step("ManualStopPage_Create", "Categorize", "Click on a stop to categorize it.", "Steg3"),
                new Step("ManualStopPage_Create", "Comment", "Click the \"message-balloon\" icon to the right of the stop to add a comment.", "Steg4"),
            }
            };
            tours.Add(key, tour);
        }
        private void CreateMainMenuTour()
        {
            GuidedTour key = GuidedTour.MainMenu;
            Tour tour = new Tour()
            {
                Name = "Main menu tour",
                ShowNextButtonDefault = true,
                Steps = new Step[]
                {
                         new Step("ShowAll_NewTab", "Show all", "Expand all menus", "Steg4"),
                     }
            };
            tours.Add(key, tour);
        }
        private void CreateReportInterfaceTour()
        {
            GuidedTour key = GuidedTour.ReportInterface;
            Tour tour = new Tour()
            {
                Name = "Report interface tour",
                ShowNextButtonDefault = true,
                Steps = new Step[]
                {
                         new Step("Reports_Timefilter", "Time filter", "Select the time period you would like to view", "Steg1"),
                }
            };
            tours.Add(key, tour);
        }
        /// <summary>
        /// The step texts are fetched from environment.GetLanguageString once, while the
        /// constructor runs. A language change made afterwards does not show in these tours unless
        /// the service is created again.
        /// </summary>
        private void CreateMeasurePointWizardTour()
        {
            GuidedTour key = GuidedTour.MeasurePointWizardTour;
            Tour tour = new Tour()
            {
                Name = "MeasurePoint Tour",
                ShowNextButtonDefault = true,
                EnableNextButtonAlways = true,
                Steps = new Step[]
                {
                    new Step("MeasurePointWizard_Start", "Measure Points", environment.GetLanguageString("MEASUREPOINTWIZARD_STEP_ONE", true), "Step1"),
                    new Step("MeasurePointWizard_Add", "Add Measure points", environment.GetLanguageString("MEASUREPOINTWIZARD_STEP_TWO", true), "Step2"),
                    new Step("MeasurePointWizard_Delete", "Delete Section", environment.GetLanguageString("MEASUREPOINTWIZARD_STEP_THREE", true), "Step3"),
                }
            };
            tours.Add(key, tour);
        }
        private void CreateReportDashboardTour()
        {
            GuidedTour key = GuidedTour.ReportDashboard;
            Tour tour = new Tour()
            {
                Name = "ReportDashboard Tour",
                ShowNextButtonDefault = true,
                EnableNextButtonAlways = true,
                Steps = new Step[]
                {
                    new Step("ReportDashboard_Start", "View Reports", environment.GetLanguageString("REPORTDASHBOARD_STEP_START", true), "Step1"),
                    new Step("ReportDashboard_Screens", "View Screens", environment.GetLanguageString("REPORTDASHBOARD_STEP_SCREENS", true), "Step2"),
                    new Step("ReportDashboard_TableReports", "Can't find old reports?", environment.GetLanguageString("REPORTDASHBOARD_STEP_TABLEREPORTS", true), "Step3"),
                    new Step("ReportDashboard_Cards", "Report Cards", environment.GetLanguageString("REPORTDASHBOARD_STEP_CARDS", true), "Step4"),
                    new Step("ReportDashboard_Tags", "Report tags", environment.GetLanguageString("REPORTDASHBOARD_STEP_TAGS", true), "Step5"),
                    new Step("ReportDashboard_List", "Report List", environment.GetLanguageString("REPORTDASHBOARD_STEP_LIST", true), "Step6"),
                }
            };
            tours.Add(key, tour);
        }
        private void CreateSettingsTour()
        {
            GuidedTour key = GuidedTour.SettingsTour;
            Tour tour = new Tour()
            {
                Name = "ReportDashboard Tour",
                ShowNextButtonDefault = false,
                Steps = new Step[]
                {
                    new Step("SettingsTour_Start", "Search for settings", environment.GetLanguageString("SETTINGS_STEP_START", true), "Step1"),
                }
            };
            tours.Add(key, tour);
        }

        private void LoadSettings()
        {
            lock (locker)
            {
                try
                {
                    // The presence check goes through Variables, but the value is read through the
                    // LocalSettings indexer. A missing setting is only logged, and the finally
                    // block below supplies an empty map.
                    if (environment.LocalSettings.Variables.ContainsKey(settingsName))
                    {
                        // Newtonsoft writes enums as numbers by default, so the stored lists
                        // depend on GuidedTour's numeric values matching between save and load.
                        userTourStatus = JsonConvert.DeserializeObject<Dictionary<string, List<GuidedTour>>>(environment.LocalSettings[settingsName]);
                    }
                    else
                    {
                        log.Warning("Could not load guided tour user status.", "LoadSettings");
                    }
                }
                catch (Exception ex)
                {
                    log.UnhandledException("Could not load guided tour user status", ex, "LoadSettings");
                }
                finally
                {
                    // Runs when loading succeeded, when no setting was found, when parsing threw,
                    // and when the JSON was a literal null. Later code can therefore use
                    // userTourStatus without null checks.
                    if (userTourStatus == null)
                    {
                        userTourStatus = new Dictionary<string, List<GuidedTour>>();
                    }
                }
            }
        }
        private void SaveSettings()
        {
            lock (locker)
            {
                try
                {
                    // Serialized inside the lock so the map cannot change mid-write. A failure is
                    // logged only, and the in-memory status stays as it is.
                    environment.LocalSettings.Variables[settingsName] = JsonConvert.SerializeObject(userTourStatus);
                }
                catch (Exception ex)
                {
                    log.UnhandledException("Could not save guided tour user status", ex, "SaveSettings");
                }
            }
        }
        private bool GetUserStatus(GuidedTour tour)
        {
            lock (locker)
            {
                string key = GetUsername();
                // A user with no entry counts as having seen no tour, so Start shows it.
                if (userTourStatus.ContainsKey(key))
                {
                    return userTourStatus[key].Contains(tour);
                }
            }
            return false;
        }
        private void SetUserStatus(GuidedTour tour)
        {
            lock (locker)
            {
                string key = GetUsername();
                // A newly created list already holds the tour, so the Contains check below keeps
                // it from being added twice.
                if (!userTourStatus.ContainsKey(key))
                {
                    userTourStatus.Add(key, new List<GuidedTour>() { tour });
                }
                if (!userTourStatus[key].Contains(tour))
                {
                    userTourStatus[key].Add(tour);
                }
            }
            SaveSettings();
        }
        private string GetUsername()
        {
            string username = "";

            // Without a user ID the key is the empty string, so all such sessions share one status
            // entry. Otherwise the Guid's default string form is the key.
            if (environment.CurrentUserID != Guid.Empty)
            {
                username = environment.CurrentUserID.ToString();
            }

            return username;
        }
    }
}
