/*
 * Encrypts chosen elements of an XML file in place using the XML Encryption standard, and reverses
 * that encryption. Each encrypted element gets a fresh AES key. That key is wrapped with an RSA
 * key held in a named CSP key container, and the container name is written out as a KeyName so
 * that decryption can reopen the same container. Encryption loads the file, replaces each matched
 * element with an EncryptedData element and saves the file. Decryption decrypts each EncryptedData
 * element in a separate copy document and swaps all the results in after the scan. Failures are
 * logged through the injected ILog.
 */
namespace ALNEVIO.RSProduction.Framework
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Security.Cryptography.Xml;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.Serialization;
    using Infrastructure;

    /// <summary>
    ///     Xml encryption helper to encrypt data in xml files
    /// </summary>
    public class XmlEncryptionHelper
    {
        private readonly ILog log;
        
        /// <summary>
        ///     Whether the RSA keys live in the machine key store (the default) or in the user's.
        /// </summary>
        public bool UseMachineKeyStore { get; set; } = true;

        public XmlEncryptionHelper(ILog log) 
        { 
            this.log = log;
        }

        /// <summary>
        /// Decrypts in memory only, so the file on disk is unchanged. The result is then
        /// deserialized as returnType. Elements that fail to decrypt are left as EncryptedData, so
        /// the serializer sees them in that form. Any failure, including a type mismatch, is logged
        /// and rethrown.
        /// </summary>
        public object ReadEncryptedXml(string filePath, Type returnType)
        {
            try
            {
                XmlDocument xmlDocument = this.Decrypt(filePath);
                var serializer = new XmlSerializer(returnType);
                using (var reader = new XmlNodeReader(xmlDocument))
                {
                    return serializer.Deserialize(reader);
                }
            }
            catch (Exception ex)
            {
                this.log.Error(
                    string.Format("Failed to read encrypted data from: {0}, exception: {1}", filePath, ex),
                    "XmlEncryptionHelper");
                throw ex;
            }
        }

        /// <summary>
        ///     Decrypts specified xml file
        /// </summary>
        public void DecryptXml(string filePath)
        {
            try
            {
                XmlDocument xmlDocument = this.Decrypt(filePath);
                // Overwrites the source file with the decrypted document. Elements that could not
                // be decrypted stay encrypted in the saved file.
                xmlDocument.Save(filePath);
            }
            catch (Exception ex)
            {
                this.log.Error(string.Format("Decryption of {0} failed: {1}", filePath, ex), "XmlEncryptionHelper");
                throw ex;
            }
        }

        /// <summary>
        /// Each EncryptedData element is copied into its own document, so DecryptDocument acts on
        /// that element alone. A failure on one element is logged and skipped rather than rethrown.
        /// </summary>
        private XmlDocument Decrypt(string filePath)
        {
            XmlDocument xmlDocument = this.GetXmlDocument(filePath);
            var encryptedData = new EncryptedData();
            var decrypties = new List<DecryptionInfo>();
            // GetElementsByTagName returns a live list. Replacing elements inside this loop would
            // change the list being enumerated, so replacements are collected and applied in the
            // second loop.
            foreach (XmlElement encryptedElement in xmlDocument.GetElementsByTagName("EncryptedData"))
            {
                try
                {
                    XmlDocument encryptedDoc = this.ToXmlDocument(encryptedElement);

                    var encryptedXml = new EncryptedXml(encryptedDoc);

                    encryptedData.LoadXml(encryptedElement);

                    // Searches all descendants of KeyInfo, so this finds the KeyName nested inside
                    // the EncryptedKey that Encrypt writes. If there is no KeyName, the [0] lookup
                    // throws and the element is skipped.
                    string keyName = encryptedData.KeyInfo.GetXml().GetElementsByTagName("KeyName")[0].InnerText;
                    // Lets DecryptDocument unwrap the AES key from the EncryptedKey whose KeyName
                    // matches, using the RSA key from the container of that name.
                    encryptedXml.AddKeyNameMapping(keyName, this.CreateRsa(keyName));
                    encryptedXml.DecryptDocument();
                    var newElement = this.ToXmlElement(encryptedDoc);
                    // The decrypted element belongs to another document, so it must be imported
                    // before it can replace a node here.
                    XmlNode importedNode = xmlDocument.ImportNode(newElement, true);
                    decrypties.Add(new DecryptionInfo { NewElement = importedNode, OldElement = encryptedElement });

                }
                catch (Exception ex)
                {
                    this.log.Error(
                        string.Format("Decryption of element: {0} failed: {1}", encryptedElement.OuterXml, ex),
                        "XmlEncryptionHelper");
                }
            }

            foreach (var decrypt in decrypties)
            {
                decrypt.OldElement.ParentNode.ReplaceChild(decrypt.NewElement, decrypt.OldElement);
            }
            
            return xmlDocument;
        }

        private XmlElement ToXmlElement(XmlDocument xmldoc)
        {
            // Returns the root of the decrypted copy as a standalone XmlElement by round-tripping
            // it through XDocument.
            XElement xele = XDocument.Load(xmldoc.CreateNavigator().ReadSubtree()).Root;

            return new XmlDocument().ReadNode(xele.CreateReader()) as XmlElement;
        }

        private XmlDocument ToXmlDocument(XmlElement xmlelement)
        {
            // Builds a new document whose root is a copy of the element, so the original document
            // is not touched until the replacement step.
            XElement xele = XElement.Load(xmlelement.CreateNavigator().ReadSubtree());

            var ret = new XmlDocument();
            ret.Load(xele.CreateReader());

            return ret;
        }

        private XmlDocument GetXmlDocument(string filePath)
        {
            // Whitespace is preserved so that saving back keeps the file's original formatting
            // around unencrypted content.
            var xmlDocument = new XmlDocument { PreserveWhitespace = true };
            xmlDocument.Load(filePath);
            return xmlDocument;
        }

        private RSACryptoServiceProvider CreateRsa(string keyContainer)
        {            
            // The container name "rsaKey" is redirected to "cryptoKey"; any other name is used
            // unchanged. For example, a GUID name passes through as is.
            keyContainer = keyContainer == "rsaKey" ? "cryptoKey" : keyContainer;            
            var cspParams = new CspParameters { KeyContainerName = keyContainer };
            if (UseMachineKeyStore) cspParams.Flags |= CspProviderFlags.UseMachineKeyStore;
            // This static property applies process-wide to RSACryptoServiceProvider instances
            // created without CspParameters, not just to this one.
            RSACryptoServiceProvider.UseMachineKeyStore = UseMachineKeyStore;            
            // Opening a container by name loads its existing key pair, or creates and persists a
            // new one if the container is absent.
            return new RSACryptoServiceProvider(cspParams);
        }

        /// <summary>
        ///     Encrypts specified xml file using .NET embedded encryption mechanism
        /// </summary>
        public void EncryptXml(string filePath, string elementToEncrypt)
        {
            try
            {
                XmlDocument xmlDocument = this.GetXmlDocument(filePath);

                // The matches are copied to a list because Encrypt replaces each element, which
                // would otherwise alter the live node list. Each element gets its own new GUID
                // container and therefore its own RSA key pair.
                foreach (XmlElement element in xmlDocument.GetElementsByTagName(elementToEncrypt).Cast<XmlElement>().ToList())
                {
                    string keyContainer = Guid.NewGuid().ToString();
                    this.Encrypt(element, keyContainer, this.CreateRsa(keyContainer));
                }

                xmlDocument.Save(filePath);
            }
            catch (Exception ex)
            {
                // The exception is swallowed. Because it is raised before Save, the file on disk
                // keeps its previous content.
                this.log.Error(string.Format("Encryption of {0} failed: {1}", filePath, ex), "XmlEncryptionHelper");
            }
        }

        /// <summary>
        ///     Encrypts specified xml file using .NET embedded encryption mechanism
        /// </summary>
        public void EncryptXml(
            string filePath, 
            string elementToEncrypt, 
            string parentElement,
            string conditionElement, 
            string conditionElementValue)
        {
            try
            {
                XmlDocument xmlDocument = this.GetXmlDocument(filePath);                

                var nodeList = xmlDocument.GetElementsByTagName(parentElement).Cast<XmlNode>().ToList();
                // A parent that has no conditionElement child is skipped.
                var childNodeList = nodeList.Where(x => x[conditionElement] != null && x[conditionElement].InnerText.Contains(conditionElementValue));
                foreach (XmlElement element in childNodeList)
                {
                    // Only the first descendant with the target name under each qualifying parent
                    // is encrypted. A parent without one is skipped.
                    var keyElement = element.GetElementsByTagName(elementToEncrypt)[0] as XmlElement;
                    if (keyElement != null)
                    {
                        string keyContainer = Guid.NewGuid().ToString();
                        this.Encrypt(keyElement, keyContainer, this.CreateRsa(keyContainer));
                    }
                }

                xmlDocument.Save(filePath);
            }
            catch (Exception ex)
            {
                this.log.Error(string.Format("Encryption of {0} failed: {1}", filePath, ex), "XmlEncryptionHelper");
            }
        }

        private void Encrypt(XmlElement value, string keyName, RSA alg)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            if (keyName == null)
            {
                throw new ArgumentNullException("keyName");
            }

            if (alg == null)
            {
                throw new ArgumentNullException("RSA alg");
            }

            try
            {
                // Create a new instance of the Aes class.  This 
                // generates a new key and initialization vector 
                var symAlg = Aes.Create();
                var exml = new EncryptedXml();
                // Passing false encrypts the whole element, tags included, which matches the
                // Element type set below.
                byte[] rgbOutput = exml.EncryptData(value, symAlg, false);

                // Construct an EncryptedData object and populate it with the desired encryption information.
                var ed = new EncryptedData();
                ed.Type = EncryptedXml.XmlEncElementUrl;
                // The AES-256 URL matches the default 256-bit key size of Aes.Create.
                ed.EncryptionMethod = new EncryptionMethod(EncryptedXml.XmlEncAES256Url);

                // Create a new EncryptedKey that contains the encrypted key value.
                var ek = new EncryptedKey();
                byte[] rgbKey = null;

                // Passing false selects PKCS#1 v1.5 padding, which is the scheme named by the
                // RSA15 URL below.
                rgbKey = EncryptedXml.EncryptKey(symAlg.Key, alg, false);

                ek.CipherData = new CipherData(rgbKey);
                ek.EncryptionMethod = new EncryptionMethod(EncryptedXml.XmlEncRSA15Url);

                ed.KeyInfo.AddClause(new KeyInfoEncryptedKey(ek));
                var kin = new KeyInfoName();
                kin.Value = keyName;
                // The KeyName sits in the EncryptedKey's KeyInfo, which is nested inside the
                // EncryptedData's KeyInfo. Decrypt later reads it from there to pick the
                // container.
                ek.KeyInfo.AddClause(kin);

                ed.CipherData.CipherValue = rgbOutput;

                // Passing false replaces the entire element with the EncryptedData element, not
                // just its content.
                EncryptedXml.ReplaceElement(value, ed, false);
            }
            catch (Exception ex)
            {
                // Failures are logged and rethrown, so the caller does not save the file with this
                // element left unencrypted.
                this.log.Error(string.Format("Encryption of {0} with keyname: {1} failed: {2}", value, keyName, ex), "XmlEncryptionHelper");
                throw;
            }
        }        
    }

    /// <summary>
    /// Pairs a decrypted node, already imported into the target document, with the EncryptedData
    /// node it will replace.
    /// </summary>
    public class DecryptionInfo
    {
        public XmlNode NewElement { get; set; }
        public XmlNode OldElement { get; set; }
    }
}
