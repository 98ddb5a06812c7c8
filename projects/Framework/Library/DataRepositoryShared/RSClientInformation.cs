using System;
using System.IO;

namespace Library.DataRepositoryShared {
    /// <summary>
    /// The kind of client this process runs as (one of the client types in RSEntityTypes, set once
    /// at start) and the ID the client takes in an installation: a Guid made on the first call for
    /// an installation and kept in a key-value file in the local application data folder, so later
    /// starts on this machine get the same ID.
    /// </summary>
    public static class RSClientInformation {
        static Guid clientType;

        public static Guid GetClientType() {
            return clientType;
        }

        public static void SetClientType(Guid type) {
            clientType = type;
        }

        public static Guid GetClientID(long installationID) {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Example Vendor", "RS Production", "Data");
            Directory.CreateDirectory(folder);
            var store = new BasicKeyValueStore(Path.Combine(folder, "ClientInformation.xml"));
            var key = "ClientID_" + installationID;
            Guid id;
            if (!Guid.TryParse(store[key], out id)) {
                id = Guid.NewGuid();
                store[key] = id.ToString();
            }
            return id;
        }
    }
}
