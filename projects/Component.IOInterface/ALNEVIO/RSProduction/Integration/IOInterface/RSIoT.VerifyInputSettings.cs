/*
 * Checks whether a supplied hash matches this IO unit's current input settings.
 * VerifyInputSettings builds a string from every non-energy input, ordered by IdNumber, and
 * CreateHash turns that string into an uppercase hex MD5 digest. The two hashes are compared
 * without regard to letter case.
 */
namespace ALNEVIO.RSProduction.Integration.IOInterface
{
    using System;
    using ALNEVIO.RSProduction.Framework.Infrastructure;
    using ALNEVIO.RSProduction.Framework.Data.Model;
    using DataRepositoryShared;
    using System.Windows;
    using System.Linq;
    using System.Security.Cryptography;


    public partial class RSIoT : Module.IOInterface.Code.IIOUnit
    {
        private bool VerifyInputSettings(string hash)
        {
            var toHash = "";

            // Energy inputs are left out. Sorting by IdNumber keeps the string, and so the hash,
            // the same whatever order the collection holds.
            foreach (dynamic i in ((RSReferenceCollectionBase)IOInterfaceInstance.Inputs).Where(x => x.EntityTypeID != RSEntityTypes.RSIOInterfaceEnergyInput).OrderBy(x => ((dynamic)x).IdNumber).ToList())
            {
                toHash += i.IdNumber.ToString();
                toHash += i.FilterSetting.ToString();
                toHash += i.CounterMaxUpdateTime.ToString();
                toHash += i.IsCounterInput ? "1" : "0";

            }

            log.Information(toHash, "VerifyInputSettings");

            return hash.ToUpper() == CreateHash(toHash).ToUpper() ? true : false;
        }



        private string CreateHash(string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                // ASCII encoding turns any non-ASCII character into '?' before hashing.
                byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);

                byte[] hash = md5.ComputeHash(inputBytes);

                var sBuilder = new System.Text.StringBuilder();
                for (int i = 0; i < hash.Length; i++)
                {
                    // "X2" gives two uppercase hex digits per byte, so the 16-byte digest becomes
                    // a 32-character string.
                    sBuilder.Append(hash[i].ToString("X2"));
                }

                log.Information(sBuilder.ToString(), "CreateHash");
                return sBuilder.ToString();
            }
       }

        static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    }
}
