/*
 * Declares the licensing and product-feature contracts. ILicenseBase gives the common license
 * data, and five specialised license interfaces extend it with counts. ILicenseHandler loads all
 * licenses and exposes a validity flag plus a typed accessor per license kind.
 * IProductFeatureHandler tracks features, their state and their member elements, and filters proxy
 * items by feature, by license, or by the current feature state.
 */
using System;
using System.Collections.Generic;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace ALNEVIO.RSProduction.Framework.Infrastructure.License
{
    public interface ILicenseBase
    {
        string AgreementNumber { get; }
        string Name { get; }
        string Description { get; }
        string Summary { get; }
        /// <summary>
        /// Both dates are nullable, so a license may lack a creation or expiry date, and callers
        /// must handle null.
        /// </summary>
        DateTime? CreateDate { get; }
        DateTime? ExpireDate { get; }
        long Installation { get; }
        bool IsValid { get; }
        /// <summary>
        /// These are Guids, the same type as IProductFeature.ID.
        /// </summary>
        List<Guid> EnablesProductFeatures { get; }
    }

    public interface ILicenseHandler
    {
        IEnumerable<ILicenseBase> AllLicenses { get; }
        IEnumerable<IRSCustomLicense> CustomLicenses { get; }
        bool HasValidRSOEELicense { get; }
        bool HasValidRSOEETrackLicense { get; }
        bool HasValidRSOEETeamLicense { get; }
        bool HasValidRSOEEPulseLicense { get; }
        bool HasValidRSActLicense { get; }
        bool HasValidRSWoodEditionLicense { get; }
        bool HasValidStandardSupportLicense { get; }
        /// <summary>
        /// Unlike the HasValid flags, this answers whether the web edition is the only one
        /// available.
        /// </summary>
        bool OnlyWebEdition { get; }
        IRSOEEPulseLicense RSOEEPulseLicense { get; }
        IRSOEETeamLicense RSOEETeamLicense { get; }
        IRSOEETrackLicense RSOEETrackLicense { get; }
        IRSActLicense RSActLicense { get; }
        IRSStandardSupportLicense StandardSupportLicense { get; }
        IRSEnergyLicense RSEnergyLicense { get; }
        bool HasValidRSEnergyLicense { get; }
        bool HasValidRSWebLicense { get; }
        IRSWebLicense RSWebLicense { get; }

        void Load();
        bool ValidateLicenseKey(string licenseKey);
        /// <summary>
        /// This takes a long installation number, the same type as ILicenseBase.Installation and
        /// IEnvironment.InstallationID.
        /// </summary>
        string GenerateLicenseKeyFromDefinitions(long installationNumber);
    }

    public interface IProductFeature
    {
        Guid ID { get; }
        string Name { get; }
        string Icon { get; }
        string Summary { get; }
        string Description { get; }
        bool IsActive { get; }
        bool IsLicensed { get; }
        bool IsAddon { get; }
        bool IsToggable { get; }
    }

    public interface IProductFeatureHandler
    {
        IEnumerable<IProductFeature> GetAllFeatures();
        /// <summary>
        /// Three filters exist. This one takes no feature, FilterByProductFeature narrows to one
        /// feature, and FilterByLicense narrows by a license. IsValid is overloaded the same way
        /// for a single item.
        /// </summary>
        IEnumerable<IRSProxyItem> Filter(IEnumerable<IRSProxyItem> items);
        bool IsValid(IRSProxyItem item);
        void RefreshLicensedFeatureCache();
        void SetFeatureState(IProductFeature obj);
        IProductFeature GetProductFeatureById(Guid id);
        /// <summary>
        /// The overload without a feature lists elements across features, and the other lists one
        /// feature's elements. Use AddElementToFeature and RemoveElementFromFeature to change that
        /// membership.
        /// </summary>
        IEnumerable<IRSProxyItem> GetAllElements();
        IEnumerable<IRSProxyItem> GetAllElements(IProductFeature feature);
        void UpdateFeature(IProductFeature feature);
        void AddElementToFeature(IProductFeature feature, IRSProxyItem element);
        void RemoveElementFromFeature(IProductFeature feature, IRSProxyItem element);
        void EnsureFeatureConfigSettings();
        void RefreshCaches();
        IEnumerable<IRSProxyItem> FilterByProductFeature(IEnumerable<IRSProxyItem> items, IProductFeature feature);
        bool IsValid(IRSProxyItem item, IProductFeature feature);
        IEnumerable<IRSProxyItem> FilterByLicense(IEnumerable<IRSProxyItem> items, ILicenseBase license);
    }

    /// <summary>
    /// The four metered licenses share the same two long limits, but each declares them on its own
    /// interface rather than through a common base. The energy license adds a string API key.
    /// </summary>
    public interface IRSEnergyLicense : ILicenseBase
    {
        long AvailableMeasurePoints { get; }
        long DataHistoryDays { get; }
        string APIKey { get; }
    }

    public interface IRSOEEPulseLicense : ILicenseBase
    {
        long AvailableMeasurePoints { get; }
        long DataHistoryDays { get; }
    }

    public interface IRSOEETeamLicense : ILicenseBase
    {
        long AvailableMeasurePoints { get; }
        long DataHistoryDays { get; }
    }

    public interface IRSOEETrackLicense : ILicenseBase
    {
        long AvailableMeasurePoints { get; }
        long DataHistoryDays { get; }
    }

    public interface IRSStandardSupportLicense : ILicenseBase
    {
        /// <summary>
        /// The support license replaces the metering limits with a single long count.
        /// </summary>
        long Tickets { get; }  
    }
}
