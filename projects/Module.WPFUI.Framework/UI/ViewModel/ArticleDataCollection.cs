/*
 * Groups a list of article records with production totals for energy in kWh, CO2e and cost;
 * nothing here derives the totals from the list, so the caller sets each value.
 */
using System.Collections.Generic;

using System.Windows;

using GalaSoft.MvvmLight;

using System.Windows.Controls;
using ALNEVIO.RSProduction.Data.Client.Model;

namespace Module.WPFUI.Framework.UI.ViewModel {
    public class ArticleDataCollection {
        public List<ArticleData> Articles { get; set; }
        public double ProductionTotalkWh { get; set; }
        public double ProductionTotalCO2e { get; set; }
        public double ProductionTotalCost { get; set; }
        public string Suffix { get; set; }



        /// <summary>
        /// Articles stays null until a caller assigns a list.
        /// </summary>
        public ArticleDataCollection() {
        }
    }
}
