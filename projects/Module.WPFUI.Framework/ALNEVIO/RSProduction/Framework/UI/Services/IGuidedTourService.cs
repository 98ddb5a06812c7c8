/*
 * Lists the guided tours and declares the service that lists the tours and starts one.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.Unity;
using NLog;
using Newtonsoft.Json;

namespace ALNEVIO.RSProduction.Framework.UI.Services {
    /// <summary>
    /// The values are numbered explicitly from 1 to 15, so default(GuidedTour), which is 0, is not
    /// a named tour.
    /// </summary>
    public enum GuidedTour {
        FirstTimeLogin = 1, StartPage = 2, SelectTerminal = 3, MainMenu = 4, MessageHub = 5, ReportInterface = 6,
        ManualStopPage = 7, MeasurePointWizardTour = 8, ReportDashboard = 9, SettingsTour = 10,
        Initialization = 11, Tempo = 12, Basic = 13, NewTab = 14, OfficeTools = 15 };

    public interface IGuidedTourService {
        List<String> GetAllTours();
        /// <summary>
        /// Returns a Boolean. When alwaysShow is omitted it is false.
        /// </summary>
        Boolean Start(GuidedTour tour, Boolean alwaysShow = false);
    }
}
