/*
 * Keeps a string-to-string dictionary, stored encrypted in one property of the data model's system
 * variables item. The encrypted text is read once, when the FrameworkInitialized message arrives,
 * and the vault then stops listening. Set, Get and Remove each rebuild the dictionary from that
 * encrypted text first. Set and Remove then serialize it with DataContractSerializer, encrypt it,
 * write it to the item and save the model. Until FrameworkInitialized has been handled, the item
 * reference is null, so Set and Remove throw when they write.
 */
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Messages;
using ALNEVIO.RSProduction.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Text;

namespace Library.DataProxy.Helpers
{
    public class EncryptedKeyVault : IEncryptedKeyVault
    {
        /// Initalize
        private dynamic systemVariablesInstance;
        private IDataModel model;
        private string encryptedDictionary;
        private IMessenger messenger;
        private Dictionary<string, string> keyValuePairs = new Dictionary<string, string>();
        private StringEncryptionHelper encrypter = new StringEncryptionHelper();

        /// Setup
        public EncryptedKeyVault(IDataModel model, IMessenger messenger)
        {
            this.messenger = messenger;
            // The handler unregisters this instance, so the item is read only on the first
            // FrameworkInitialized message.
            this.messenger.Register<FrameworkInitialized>(this, FrameworkInitializedHandler);
            this.model = model;
        }

        /// <summary>
        /// Set new value or change older value with given key.
        /// </summary>
        public void Set(string key, string value)
        {
            // The dictionary is rebuilt from the cached encrypted text before the change, so the
            // saved result starts from the last stored state.
            keyValuePairs = GetDictionary();

            if (keyValuePairs.ContainsKey(key))
            {
                keyValuePairs[key] = value;
            }
            else
            {
                keyValuePairs.Add(key, value);
            }

            // Save and encrypt keyvault
            EncryptAndSave();
        }

        /// <summary>
        /// Gets decrypted value with given key as string.
        /// </summary>
        public string Get(string key)
        {
            keyValuePairs = GetDictionary();

            // A missing key yields this fixed message rather than null or an exception, so callers
            // cannot tell it apart from a stored value with the same text.
            if (!keyValuePairs.ContainsKey(key))
                return "Key not found: Check that correct key is entered";
            return keyValuePairs[key];
        }

        /// <summary>
        /// Remove key-value pair from storage
        /// </summary>
        public void Remove(string key)
        {
            keyValuePairs = GetDictionary();

            if (keyValuePairs.ContainsKey(key))
            {
                keyValuePairs.Remove(key);
            }

            // Save and encrypt keyvault
            EncryptAndSave();
        }

        /// <summary>
        /// Framework initialized
        /// </summary>
        private void FrameworkInitializedHandler(FrameworkInitialized message)
        {
            systemVariablesInstance = model.GetItem(RSInstances.SystemVariables);

            // The property is checked by reflection first, because reading it dynamically on an
            // item without it would throw at run time. Without it, the vault starts empty.
            if (TypeHelper.PropertyExist(systemVariablesInstance, "EncryptedKeyVaultData"))
            {
                encryptedDictionary = systemVariablesInstance.EncryptedKeyVaultData;
            }

            messenger.Unregister(this);
        }

        /// <summary>
        /// Throws exception if instance is not initialized
        /// </summary>
        private void ThrowErrorIfNotInitialized()
        {
            if (systemVariablesInstance == null)
                throw new Exception("Framework is not initialized");
        }

        /// <summary>
        /// Get keyValuePairs
        /// </summary>
        private Dictionary<string, string> GetDictionary()
        {
            // With no encrypted text yet, the in-memory dictionary is returned unchanged. It is
            // empty until the first Set.
            if (!string.IsNullOrEmpty(encryptedDictionary))
            {
                string decrypted = encrypter.Decrypt(encryptedDictionary, "");
                keyValuePairs = DeSerialize<Dictionary<string, string>>(decrypted);
            }

            return keyValuePairs;
        }

        /// <summary>
        /// Encrypt and save data to database
        /// </summary>
        private void EncryptAndSave()
        {
            // Serialize to achieve stable encryption output
            string serialized = Serialize(keyValuePairs);

            encryptedDictionary = encrypter.Encrypt(serialized, "<KEY_VAULT_PASSPHRASE>");

            // Before FrameworkInitialized, systemVariablesInstance is null, so this dynamic
            // assignment throws.
            systemVariablesInstance.EncryptedKeyVaultData = encryptedDictionary;
            model.Save(systemVariablesInstance);
        }

        private string Serialize(object obj)
        {
            if (obj == null) throw new ArgumentNullException("obj");
            var ser = new DataContractSerializer(obj.GetType());
            var stream = new MemoryStream();
            ser.WriteObject(stream, obj);
            // GetBuffer returns the whole backing array, which can be longer than the data
            // written, so only the bytes up to Position are decoded.
            return Encoding.UTF8.GetString(stream.GetBuffer(), 0, (int)stream.Position);
        }

        private T DeSerialize<T>(string serialized)
        {
            if (serialized == null) throw new ArgumentNullException("serialized");
            var ser = new DataContractSerializer(typeof(T));
            // The text is turned back into UTF-8 bytes, the same encoding Serialize decodes with,
            // before it is read.
            var ms = new MemoryStream(Encoding.UTF8.GetBytes(serialized));
            return (T)ser.ReadObject(ms);
        }
    }
}
