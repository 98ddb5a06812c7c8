/*
 * Converts a bound form item into a background brush, using the item's JObject or else its Value,
 * parsing it as JSON when it is a string. The status with the latest DateTime picks the colour:
 * green for saved, red for due once LastDueDate has passed, blue for due otherwise.
 */
using ALNEVIO.RSProduction.Data.Client.Model;
using Newtonsoft.Json.Linq;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace ALNEVIO.RSProduction.Framework.UI.Converters
{
	public class FormColorConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			dynamic item = value;
			if (item == null) return Brushes.Transparent;

			// check for form with saved or due status
			dynamic form;
			if (item.JObject == null)
			{
				form = item.Value;
			}
			else
			{
				form = item.JObject;
			}
			if (form is string)
			{
				form = JObject.Parse(form);
			}
			dynamic firstStatus = null;
			dynamic finalStatus = null;
			dynamic due = item.LastDueDate;
			foreach (var status in form.Statuses)
			{
				var date = DateTime.Parse(status.DateTime.ToString());
				// On equal dates the earlier entry is kept.
				if (firstStatus == null || date > firstStatus)
				{
					firstStatus = date;
					finalStatus = status.Status.ToString().ToLower();
				}
			}
			// Only alpha is set here, so any other final status gives opaque black.
			Color color = new Color() { A = 255 };
			if (finalStatus == "saved")
			{
				color.R = 119;
				color.G = 229;
				color.B = 119;
			}
			else if (finalStatus == "due" && due < RSDateTime.Now)
			{
				color.R = 255;
				color.G = 54;
				color.B = 54;
			}
			else if (finalStatus == "due")
			{
				color.R = 88;
				color.G = 140;
				color.B = 255;
			}

			return new SolidColorBrush(color);
		}

		public object ConvertBack(
			object value,
			Type targetType,
			object parameter,
			CultureInfo culture)
		{
			// Reverse conversion is not supported.
			return null;
		}
	}
}
