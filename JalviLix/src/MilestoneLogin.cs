/*
 * Connects the VideoOS SDK environment to a management server, using credentials passed in
 * directly or read back from the registry. StoreConnection encrypts the user, password and
 * location with Rijndael, using a key and IV built from two fixed Guids, and saves them
 * Base64-encoded; Login reverses those steps with the same key material and value names. Each
 * login path registers the server Uri with Environment.AddServer before calling Environment.Login,
 * and records the Uri for Server only when login succeeds. The static Hashing, Encode and Decode
 * helpers use no instance state.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using VideoOS.Platform.Login;
using VideoOS.Platform.SDK.Platform;
using Environment = VideoOS.Platform.SDK.Environment;

namespace JalviLix
{
    /// <summary>
    /// Login to the current Milestone server using VideoOS.Platform dll. Allows login to be done though this dll.
    /// </summary>
    public class MilestoneLogin
    {
        /// <summary>
        /// Application Product Name, here in your Milestone registry the username and password will be stored
        /// </summary>
        public static string ApplicationProductName { get; internal set; }
        /// <summary>
        /// Empty until Login or EasyLogin succeeds, so Server returns "" before any successful
        /// login.
        /// </summary>
        private string _location = "";
        /// <summary>
        /// Optional; every write goes through ?., so a null log silently drops all messages.
        /// </summary>
        private EventLog _eventLog;
        /// <summary>
        /// Guid.ToByteArray gives 16 bytes, used as the Rijndael key by both Login and
        /// StoreConnection; changing it makes previously stored registry values undecryptable.
        /// </summary>
        private readonly Guid _enc = new Guid("00000000-0000-0000-0000-000000000001");
        /// <summary>
        /// The 16-byte IV paired with _enc; it must be the same in StoreConnection and Login.
        /// </summary>
        private readonly Guid _iv = new Guid("00000000-0000-0000-0000-000000000002");

        /// <summary>
        /// Constructor to login to Milestone server 
        /// </summary>
        /// <param name="applicationName">Where to store the user, password</param>
        /// <param name="eventLog">An output to log messages eg windows event log</param>
        public MilestoneLogin(string applicationName, EventLog eventLog = null)
        {
            // Static, so all instances share it and the most recently constructed instance decides
            // which subkey Login and StoreConnection use; RegistryClass places it under SOFTWARE\
            // in the local machine hive, e.g. "Tool" gives SOFTWARE\Ixdalin\Tool.
            ApplicationProductName = @"Ixdalin\" + applicationName;
            _eventLog = eventLog;
        }

        /// <summary>
        /// Log into the current Milestone server
        /// </summary>
        /// <returns>True, if succesful login</returns>
        public bool Login()
        {
            string user = "", pw = "", mode = "", where = "";
            try
            {
                // get password
                RegistryClass rc = new RegistryClass(ApplicationProductName);

                // RegistryClass uppercases value names, so these read TYPE, WORD, USER and
                // LOCATION; a missing subkey or value returns null, Convert.FromBase64String(null)
                // then throws, and the catch makes Login return false.
                mode = rc.GetRegKey("type");
                string lpw = rc.GetRegKey("word");
                string lu = rc.GetRegKey("user");
                string ll = rc.GetRegKey("location");
                byte[] pwb = Convert.FromBase64String(lpw);
                byte[] ub = Convert.FromBase64String(lu);
                byte[] lb = Convert.FromBase64String(ll);
                // Same algorithm, key and IV as StoreConnection, so DecryptStringData reverses
                // EncryptStringData.
                string symmConfiguration = CryptoHelper.CreateSymmetricAlgorithmConfigurationXml(
                    EncryptionAlgorithm.Rijndael,
                    _enc.ToByteArray(),
                    _iv.ToByteArray());
                CryptoHelper ch = new CryptoHelper(symmConfiguration);
                user = ch.DecryptStringData(ub);
                pw = ch.DecryptStringData(pwb);
                where = ch.DecryptStringData(lb);
            }
            catch (Exception ex)
            {
                // Any read, Base64 or decryption failure ends here, before any server is added.
                _eventLog?.WriteEntry("Error in setup: " + ex.Message, EventLogEntryType.Error);
                return false;
            }
            // Three cases: a mode other than "Basic" with a user or password uses a
            // NetworkCredential; both empty uses default credentials whatever the mode; otherwise
            // a Basic cache is built. E.g. mode "Basic", user "op", password "" takes the third
            // branch, while "Basic" with both empty takes the second.
            if (mode != "Basic" && (user != "" || pw != ""))
            {
                var credentials = new NetworkCredential(user, pw);
                // Uri parsing and AddServer run outside any try, so a malformed stored location
                // throws to the caller instead of returning false.
                Environment.AddServer(new Uri(where), credentials);
                _eventLog?.WriteEntry("Added Milestone server setup: " + user + " at " + where, EventLogEntryType.Information);
            }
            else if (user == "" && pw == "")
            {
                // DefaultNetworkCredentials carries the security context the process runs under.
                var credentials = CredentialCache.DefaultNetworkCredentials;
                Environment.AddServer(new Uri(where), credentials);
                _eventLog?.WriteEntry("Added Milestone server setup: " + user + " :  at " + where, EventLogEntryType.Information);
            }
            else
            {
                // Reached only when mode is exactly "Basic" and at least one of user or password
                // is non-empty.
                CredentialCache credentialCache = Util.BuildCredentialCache(new Uri(where), user, pw, "Basic");
                Environment.AddServer(new Uri(where), credentialCache);
                _eventLog?.WriteEntry("Added Milestone server setup: " + user + " :  at " + where, EventLogEntryType.Information);
            }

            // The two specific MIP exceptions must stay ahead of the general Exception catch; each
            // case logs and returns false, leaving _location unchanged.
            try
            {
                Environment.Login(new Uri(where), false);
            }
            catch (ServerNotFoundMIPException ex)
            {
                _eventLog?.WriteEntry("Error: " + ex.Message, EventLogEntryType.Error);
                return false;
            }
            catch (InvalidCredentialsMIPException ex)
            {
                _eventLog?.WriteEntry("Error credentials: " + ex.Message, EventLogEntryType.Error);
                return false;
            }
            catch (Exception ex)
            {
                _eventLog?.WriteEntry("Unsepcific error: " + ex.Message, EventLogEntryType.Error);
                return false;
            }
            // Set only after Environment.Login returns without throwing.
            _location = where;
            return true;
        }

        /// <summary>
        /// An easy way to login to Milestone server login
        /// </summary>
        /// <param name="location">Uri of the Mileston server</param>
        /// <param name="user">Username</param>
        /// <param name="pw">Password</param>
        /// <param name="isBasic">True if Basic authentication otherwise Negotiate</param>
        /// <returns></returns>
        public bool EasyLogin(string location, string user, string pw, bool isBasic)
        {
            // Any isBasic value other than true sends the scheme string "Negotiate" to
            // Util.BuildCredentialCache.
            string type = "Negotiate";
            if (isBasic)
                type = "Basic";
            CredentialCache credentialCache = Util.BuildCredentialCache(new Uri(location), user, pw, type);
            // Unlike Login, no registry values are read, and a malformed location throws from new
            // Uri before the try.
            Environment.AddServer(new Uri(location), credentialCache);
            try
            {
                Environment.Login(new Uri(location), false);
            }
            catch (ServerNotFoundMIPException ex)
            {
                _eventLog?.WriteEntry("Error: " + ex.Message, EventLogEntryType.Error);
                return false;
            }
            catch (InvalidCredentialsMIPException ex)
            {
                _eventLog?.WriteEntry("Error credentials: " + ex.Message, EventLogEntryType.Error);
                return false;
            }
            catch (Exception ex)
            {
                _eventLog?.WriteEntry("Unsepcific error: " + ex.Message, EventLogEntryType.Error);
                return false;
            }
            _location = location;
            return true;
        }

        /// <summary>
        /// Store the login information
        /// </summary>
        /// <param name="user">Username</param>
        /// <param name="pw">Password</param>
        /// <param name="mode">Either Basic or Windows authentication</param>
        /// <param name="location">Uri of the Mileston server</param>
        public void StoreConnection(string user, string pw, string mode, string location)
        {
            try
            {
                RegistryClass rc = new RegistryClass(ApplicationProductName);
                // Mode is stored as plain text; Login compares it with "Basic" exactly, so a
                // different casing selects a non-Basic branch.
                rc.SetRegKey("type", mode);

                string symmConfiguration = CryptoHelper.CreateSymmetricAlgorithmConfigurationXml(
                    EncryptionAlgorithm.Rijndael,
                    _enc.ToByteArray(),
                    _iv.ToByteArray());
                CryptoHelper ch = new CryptoHelper(symmConfiguration);
                // Each value is encrypted and then Base64-encoded so it can be stored as a
                // registry string; Login undoes these two steps in reverse order.
                byte[] ub = ch.EncryptStringData(user);
                byte[] pwb = ch.EncryptStringData(pw);
                byte[] lb = ch.EncryptStringData(location);
                string lpw = Convert.ToBase64String(pwb);
                string lu = Convert.ToBase64String(ub);
                string ll = Convert.ToBase64String(lb);
                // SetRegKey catches its own exceptions, records them in rc.LastError and returns
                // false, so failed writes never reach the catch below.
                rc.SetRegKey("word", lpw);
                rc.SetRegKey("user", lu);
                rc.SetRegKey("location", ll);
            }
            catch (Exception ex)
            {
                // Failures are only logged; the method returns nothing, so callers cannot tell
                // whether the connection was saved.
                _eventLog?.WriteEntry("Unsepcific error: " + ex.Message, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Get current Milestone server
        /// </summary>
        /// <returns></returns>
        public string Server()
        {
            return _location;
        }
        /// <summary>
        /// Hashing to be used in Milestone server login
        /// </summary>
        /// <param name="salt">Salted data</param>
        /// <param name="seed">Milestone timestamp</param>
        /// <returns></returns>
        public static byte[] Hashing(string salt, DateTime seed)
        {
            DateTime d2 = seed;
            d2 = d2.AddTicks(-872409264145);
            // After the fixed tick offset, seconds are rounded down to a multiple of ten and
            // milliseconds dropped, so every seed in the same ten-second window hashes alike. E.g.
            // a shifted 12:00:37.450 loses 7 s, then 450 ms, giving 12:00:30.000.
            int b = d2.Second % 10;
            d2 = d2.AddSeconds(-b);
            d2 = d2.AddMilliseconds(-d2.Millisecond);
            MD5 md5Hash = MD5.Create();
            // The long date and time strings follow the current culture, so equal hashes need
            // equal culture settings; MD5 of the UTF-16 bytes yields 16 bytes.
            string baseHash = d2.ToLongDateString() + salt + d2.ToLongTimeString();
            return md5Hash.ComputeHash(Encoding.Unicode.GetBytes(baseHash));
        }
        /// <summary>
        /// Encode a key that is persistent on this machine within domain
        /// </summary>
        /// <param name="uName">Username</param>
        /// <param name="salt">Milestone salt</param>
        /// <param name="type">User/Password type</param>
        /// <returns></returns>
        public static byte[] Encode(string uName, byte[] salt, string type)
        {
            byte[] random;
            // Type "u" selects one fixed 16-byte key and any other value, null included, selects
            // the other; the salt is passed as the IV, and any exception returns null.
            if (type == "u")
                random = new Guid("00000000-0000-0000-0000-000000000003").ToByteArray();
            else
                random = new Guid("00000000-0000-0000-0000-000000000004").ToByteArray();

            try
            {
                CryptoHelper cs = new CryptoHelper(
                    CryptoHelper.CreateSymmetricAlgorithmConfigurationXml(EncryptionAlgorithm.Rijndael,
                                                                  random,
                                                                  salt));
                return cs.EncryptStringData(uName);
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Decode previous encrypted key
        /// </summary>
        /// <param name="encoded">Encoded credentials</param>
        /// <param name="salt">Milestone salt</param>
        /// <param name="type">Username/password</param>
        /// <returns></returns>
        public static string Decode(byte[] encoded, byte[] salt, string type)
        {
            byte[] random;
            // Needs the same type and salt as the Encode call that produced the bytes; any
            // decryption exception returns null.
            if (type == "u")
                random = new Guid("00000000-0000-0000-0000-000000000003").ToByteArray();
            else
                random = new Guid("00000000-0000-0000-0000-000000000004").ToByteArray();

            try
            {
                CryptoHelper cs = new CryptoHelper(
                    CryptoHelper.CreateSymmetricAlgorithmConfigurationXml(EncryptionAlgorithm.Rijndael,
                                                                  random,
                                                                  salt));
                return cs.DecryptStringData(encoded);
            }
            catch (Exception)
            {
            }
            return null;
        }
    }
}
