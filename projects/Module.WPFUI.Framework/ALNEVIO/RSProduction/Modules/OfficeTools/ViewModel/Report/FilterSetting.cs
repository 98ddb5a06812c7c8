/*
 * Attribute for fields and properties, carrying an IsBaseSetting flag that defaults to false.
 */
using System;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class FilterSetting : Attribute
    {
        #region Constructors

        public FilterSetting()
        {
            IsBaseSetting = false;
        }

        /// <summary>
        /// The argument is stored as IsBaseSetting.
        /// </summary>
        public FilterSetting(bool soft)
        {
            IsBaseSetting = soft;
        }

        #endregion

        public bool IsBaseSetting { get; set; }
    }
}
