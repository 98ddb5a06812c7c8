/*
 * Holds the core data of a customer license and decides whether it is still valid. Two concrete
 * kinds share one base constructor and add nothing of their own. All fields except the feature
 * list are fixed at construction. Validity is computed on each read from the expiry date and the
 * local clock.
 */
using System;
using System.Collections.Generic;

namespace ALNEVIO.RSProduction.Framework.Infrastructure.License
{
    // generic license class, provides the core license information for a customer license file
    internal sealed class RSAndonLicense : LicenseBase, IRSAndonLicense
    {
        /// <summary>
        /// Passes every argument unchanged to LicenseBase, so this type differs from the base only
        /// by its type and the interface it implements.
        /// </summary>
        public RSAndonLicense(long installation,
            DateTime? createDate,
            DateTime? expireDate,
            string agreementNumber,
            string name,
            string description,
            string summary,
            List<Guid> enabledProductFeatures) 
            : base(installation,
                createDate,
                expireDate,
                agreementNumber,
                name,
                description,
                summary,
                enabledProductFeatures)
        {
        }
    }

    // custom license class, provides the core license information for a customer license file
    internal class RSCustomLicense : LicenseBase, IRSCustomLicense
    {
        /// <summary>
        /// Same constructor path as RSAndonLicense, but this class is not sealed, so it can be
        /// derived from.
        /// </summary>
        public RSCustomLicense(long installation, 
                DateTime? createDate,
                DateTime? expireDate,
                string agreementNumber,
                string name,
                string description,
                string summary,
                List<Guid> enabledProductFeatures) 
            : base(installation,
                createDate,
                expireDate,
                agreementNumber,
                name,
                description,
                summary,
                enabledProductFeatures)
        {
        }
    }

    // base license
    internal class LicenseBase : ILicenseBase
    {
        public LicenseBase(long installation, DateTime? createDate, DateTime? expireDate, string agreementNumber, string name,
            string description, string summary, List<Guid> enablesProductFeatures)
        {
            Installation = installation;
            CreateDate = createDate;
            ExpireDate = expireDate;
            AgreementNumber = agreementNumber;
            Name = name;
            Description = description;
            Summary = summary;
            // Stores the caller's list reference itself, so later changes to that list show
            // through EnablesProductFeatures.
            EnablesProductFeatures = enablesProductFeatures;
        }

        public long Installation { get; }

        public DateTime? CreateDate { get; }

        public DateTime? ExpireDate { get; }

        public string AgreementNumber { get; }

        public string Name { get; }

        public string Description { get; }

        public string Summary { get; }

        /// <summary>
        /// No expiry date means valid indefinitely. Otherwise the check is inclusive and uses local
        /// time: with expiry 10:00, a read at 09:59 or 10:00 gives true and a read at 10:01 gives
        /// false.
        /// </summary>
        public virtual bool IsValid
        {
            get
            {
                if (ExpireDate.HasValue)
                {
                    return ExpireDate.Value >= DateTime.Now;
                }
                return true;
            }
        }

        /// <summary>
        /// Unlike the other properties, this one has a setter, so the feature list can be replaced
        /// after construction.
        /// </summary>
        public List<Guid> EnablesProductFeatures { get; set; }
    }
}
