/*
 * Mutable holder pairing a string name with a TimeSpan.
 */
using System;
using System.Windows;

namespace Module.WPFUI.Framework.UI.ViewModel
{
    public class TimePeriod
    {
        public string Name { get; set; }
        /// <summary>
        /// Unvalidated, so Period may be zero or negative.
        /// </summary>
        public TimeSpan Period { get; set; }
    }


}
