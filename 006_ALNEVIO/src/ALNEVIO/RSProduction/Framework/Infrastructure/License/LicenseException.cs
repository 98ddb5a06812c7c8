using System;

namespace ALNEVIO.RSProduction.Framework.Infrastructure.License
{
    /// <summary>
    /// A license that can't be read or doesn't fit this installation; names the type that found it.
    /// </summary>
    public class LicenseException : Exception
    {
        public LicenseException(Type source, string message)
            : base(message)
        {
            Source = source?.FullName;
        }
    }
}
