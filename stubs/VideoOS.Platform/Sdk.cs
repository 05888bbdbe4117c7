// Stand-in for Milestone's MIP SDK (VideoOS.Platform.SDK, .SDK.Platform, .Login): sign-in, which
// here only remembers the servers that were added, and the crypto and credential helpers, which
// work for real.
using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using VideoOS.Platform.Login;

namespace VideoOS.Platform.SDK
{
    public static class Environment
    {
        private static readonly Dictionary<Uri, ICredentials> _servers = new Dictionary<Uri, ICredentials>();

        public static void AddServer(Uri uri, ICredentials credentials)
        {
            _servers[uri] = credentials;
        }

        /// <summary>
        /// In this stub, Login only checks that AddServer was called with this uri. It ignores
        /// masterOnly and the stored credentials and contacts no server. The MIP SDK instead signs
        /// in to the server and can reject the credentials.
        /// </summary>
        public static void Login(Uri uri, bool masterOnly)
        {
            if (!_servers.ContainsKey(uri))
                throw new ServerNotFoundMIPException("Server not added: " + uri);
        }
    }
}

namespace VideoOS.Platform.Login
{
    public class ServerNotFoundMIPException : Exception
    {
        public ServerNotFoundMIPException(string message) : base(message)
        {
        }
    }

    public class InvalidCredentialsMIPException : Exception
    {
        public InvalidCredentialsMIPException(string message) : base(message)
        {
        }
    }
}

namespace VideoOS.Platform.SDK.Platform
{
    public enum EncryptionAlgorithm
    {
        Rijndael
    }

    public class Util
    {
        public static CredentialCache BuildCredentialCache(Uri uri, string user, string password, string authenticationType)
        {
            var cache = new CredentialCache();
            cache.Add(uri, authenticationType, new NetworkCredential(user, password));
            return cache;
        }
    }

    /// <summary>
    /// Symmetric encryption of strings with the algorithm, key and IV of its configuration XML.
    /// </summary>
    public class CryptoHelper
    {
        private readonly byte[] _key;
        private readonly byte[] _iv;

        public CryptoHelper(string configurationXml)
        {
            XElement config = XElement.Parse(configurationXml);
            _key = Convert.FromBase64String((string)config.Element("Key"));
            _iv = Convert.FromBase64String((string)config.Element("IV"));
        }

        public static string CreateSymmetricAlgorithmConfigurationXml(EncryptionAlgorithm algorithm, byte[] key, byte[] iv)
        {
            return new XElement("SymmetricAlgorithm", new XAttribute("Algorithm", algorithm),
                new XElement("Key", Convert.ToBase64String(key)),
                new XElement("IV", Convert.ToBase64String(iv))).ToString();
        }

        public byte[] EncryptStringData(string data)
        {
            using (var rijndael = new RijndaelManaged())
            using (ICryptoTransform encryptor = rijndael.CreateEncryptor(_key, _iv))
            {
                byte[] plain = Encoding.UTF8.GetBytes(data);
                return encryptor.TransformFinalBlock(plain, 0, plain.Length);
            }
        }

        public string DecryptStringData(byte[] data)
        {
            using (var rijndael = new RijndaelManaged())
            using (ICryptoTransform decryptor = rijndael.CreateDecryptor(_key, _iv))
            {
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}
