/*
 * Turns a dynamically typed bound object into counts of non-supervisor users per level 1–4, then
 * checks them against a minimum flexibility. Convert reads both minimums and fills one count per
 * level, and SumResourceLevel derives its sum and verdict from those values on each read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Caretaker = ALNEVIO.RSProduction.Framework.UI.Model.IEnvironment;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.Converters
{
	public class SumResourceLevel {
		public int ResourceLevel1 { get; set; }
		public int ResourceLevel2 { get; set; }
		public int ResourceLevel3 { get; set; }
		public int ResourceLevel4 { get; set; }

		public int ResourceLevelMinCompetence { get; set; }
		public int ResourceLevelMinFlex { get; set; }
		/// <summary>
		/// Sums from the minimum-competence level up to 4. For example, minimum 2 with counts
		/// 1,3,0,2 gives 5. Any other minimum, including 0 or 4, counts level 4 alone.
		/// </summary>
		public int ResourseLevelMinFlexAccutalValue {
			get {
				// Avser om nivå1 ska räknas in i flex krav eller ej
				if (ResourceLevelMinCompetence == 1) {
					return ResourceLevel1 + ResourceLevel2 + ResourceLevel3 + ResourceLevel4;
				}
				if (ResourceLevelMinCompetence == 2) {
					return ResourceLevel2 + ResourceLevel3 + ResourceLevel4;
				}
				if (ResourceLevelMinCompetence == 3) {
					return ResourceLevel3 + ResourceLevel4;
				}
				return ResourceLevel4;
			}
			
		}
		public bool NeedEducation {
			get {
				// With that sum of 5 and a minimum flexibility of 6, this is true.
				return ResourseLevelMinFlexAccutalValue < ResourceLevelMinFlex;
			}
		}


	}

	public class SumResourceLevelConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {

			Caretaker ct = ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current;
			dynamic rv = value;
			SumResourceLevel sumResourceLevel = new SumResourceLevel();

			sumResourceLevel.ResourceLevelMinCompetence = (int)rv.Minstakompetens;
			sumResourceLevel.ResourceLevelMinFlex = (int)rv.Minstaflexibilitet;

			var rsko = rv.Kompetensobjektsnivåer;
			foreach (var r in rsko) {
				var nivå = (int) r.Nivå;
				var var = r.Resurskompetenser;

				// Entries whose user is null or a supervisor are not counted.
				var cont = ((IEnumerable<dynamic>)var).Where(rk => rk.Användare != null && !rk.Användare.SuperVisor).Count();

				// Levels outside 1–4 are dropped, and a repeated level overwrites the earlier
				// count.
				switch (nivå) {
					case 1:
						sumResourceLevel.ResourceLevel1 = cont;
						break;
					case 2:
						sumResourceLevel.ResourceLevel2 = cont;
						break;
					case 3:
						sumResourceLevel.ResourceLevel3 = cont;
						break;
					case 4:
						sumResourceLevel.ResourceLevel4 = cont;
						break;
				}
			}
			return sumResourceLevel;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			return DependencyProperty.UnsetValue;
		}
	}

}
