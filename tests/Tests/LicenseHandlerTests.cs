/*
 * Checks how LicenseHandler.Load reacts to installations that have no usable license. Each test
 * builds the handler through Handler, whose mocked environment returns the given object as the
 * installation. It then calls Load and inspects the license flags, and checks whether a
 * LicenseLoadedMessage went out through the mocked messenger.
 */
using System;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.License;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Moq;
using Xunit;

namespace Tests
{
    public class LicenseHandlerTests
    {
        /// <summary>
        /// Installation object that carries a LicenseKey property; the tests leave it unset or give
        /// it a key that cannot be read.
        /// </summary>
        public class Installation
        {
            public long InstallationID { get; set; }
            public string LicenseKey { get; set; }
        }

        /// <summary>
        /// Installation object with no LicenseKey property at all, which Load rejects with
        /// NotSupportedException.
        /// </summary>
        public class InstallationWithoutLicense
        {
            public long InstallationID { get; set; }
        }

        /// <summary>
        /// Builds a handler whose environment reports the given object as its Installation, with a
        /// fresh Log; the caller keeps the messenger mock so it can verify sends afterwards.
        /// </summary>
        static LicenseHandler Handler(object installation, Mock<IMessenger> messenger)
        {
            var environment = new Mock<IEnvironment>();
            environment.Setup(e => e.Installation).Returns(installation);
            return new LicenseHandler(environment.Object, new Log(), messenger.Object);
        }

        [Fact]
        public void AnInstallationWithoutLicenseKeyLoadsNoLicense()
        {
            var messenger = new Mock<IMessenger>();
            var handler = Handler(new Installation { InstallationID = 7 }, messenger);

            handler.Load();

            Assert.Empty(handler.AllLicenses);
            Assert.False(handler.ValidLicenseKeyIsInstalled);
            Assert.False(handler.HasValidRSOEELicense);
            Assert.False(handler.HasValidRSWebLicense);
            Assert.False(handler.OnlyWebEdition);
            // Times.Never proves Load finishes without announcing a loaded license when the key is
            // unset.
            messenger.Verify(m => m.Send(It.IsAny<LicenseLoadedMessage>()), Times.Never());
        }

        [Fact]
        public void ALicenseKeyThatCantBeReadLoadsNoLicense()
        {
            var messenger = new Mock<IMessenger>();
            var handler = Handler(new Installation { InstallationID = 7, LicenseKey = "AAAA" }, messenger);

            // the framework start catches this exception as "no valid license installed"
            Assert.Throws<System.ComponentModel.LicenseException>(() => handler.Load());
            // After the failed Load the same key also fails direct validation, and no license list
            // or flag is left set.
            Assert.False(handler.ValidateLicenseKey("AAAA"));
            Assert.Empty(handler.AllLicenses);
            Assert.False(handler.HasValidRSActLicense);
            messenger.Verify(m => m.Send(It.IsAny<LicenseLoadedMessage>()), Times.Never());
        }

        [Fact]
        public void AnInstallationThatHoldsNoLicenseKeyIsNotSupported()
        {
            var handler = Handler(new InstallationWithoutLicense { InstallationID = 7 }, new Mock<IMessenger>());

            Assert.Throws<NotSupportedException>(() => handler.Load());
            // A null installation is treated the same way as one without a LicenseKey property.
            Assert.Throws<NotSupportedException>(() => Handler(null, new Mock<IMessenger>()).Load());
        }
    }
}
