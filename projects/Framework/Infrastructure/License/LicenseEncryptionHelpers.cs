using System.ComponentModel;

namespace ALNEVIO.RSProduction.Framework.Infrastructure.License
{
    /// <summary>
    /// Stands in for the product's license key cipher, which is not part of these sources. It reads
    /// and makes no key: every call throws a LicenseException (the one the framework start catches
    /// as "no valid license"), so a license key never loads and the license handler runs as with no
    /// license.
    /// </summary>
    internal static class LicenseEncryptionHelpers
    {
        public static string Decrypt(byte[] encrypted)
        {
            throw new LicenseException(typeof(LicenseHandler), null, "The license key cipher is not available; the license key can't be read.");
        }

        public static byte[] Encrypt(string license)
        {
            throw new LicenseException(typeof(LicenseHandler), null, "The license key cipher is not available; no license key can be made.");
        }
    }
}
