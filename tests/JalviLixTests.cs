/*
 * Tests the JalviLix helpers. These cover a connection stored encrypted in the registry and used
 * to log in, the failing login and its event log entry, and MilestoneLogin's string encoding and
 * time-dependent hashing. They also cover camera details from DriverHelper, data extraction by
 * MetadataExtractor, registry access through RegistryClass and the single-instance check. Tests
 * that write the registry use a GUID-based key name and delete that key tree in finally, so a
 * failed assertion still leaves nothing behind.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using JalviLix;
using Microsoft.Win32;
using Xunit;

namespace IxdalinTests
{
    public class JalviLixTests
    {
        private const string Server = "http://localhost:8081/";

        [Fact]
        public void StoredConnectionIsEncryptedAndLogsIn()
        {
            // The GUID keeps this key apart from other runs. The connection is stored under
            // SOFTWARE\Ixdalin\ followed by this name in HKLM, which is the tree deleted in
            // finally.
            string application = "Tests" + Guid.NewGuid().ToString("N");
            var login = new MilestoneLogin(application);
            login.StoreConnection("operator", "s3cret", "Basic", Server);
            try
            {
                var stored = new RegistryClass(@"Ixdalin\" + application);
                // The authentication type is stored as plain text, while the user name is stored
                // as Base64 of bytes that do not contain it.
                Assert.Equal("Basic", stored.GetRegKey("type"));
                Assert.DoesNotContain("operator", Encoding.UTF8.GetString(Convert.FromBase64String(stored.GetRegKey("user"))));

                // A second MilestoneLogin with the same name logs in only from what was stored in
                // the registry.
                Assert.True(new MilestoneLogin(application).Login());
                Assert.True(login.Login());
                Assert.Equal(Server, login.Server());
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Ixdalin\" + application);
            }
        }

        [Fact]
        public void LoginWithoutStoredConnectionFailsAndLogs()
        {
            // Mono's local event log type makes entries land in a folder under
            // Host.SettingsFolder, so they can be read back below.
            System.Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(Host.SettingsFolder, "eventlog"));
            var log = new EventLog("Application", ".", "IxdalinTests");
            var login = new MilestoneLogin("Missing" + Guid.NewGuid().ToString("N"), log);

            Assert.False(login.Login());
            // After the failed login, Server returns an empty string, and the last log entry
            // starts with "Error in setup".
            Assert.Equal("", login.Server());
            Assert.StartsWith("Error in setup", log.Entries[log.Entries.Count - 1].Message);
        }

        [Fact]
        public void EasyLoginRemembersTheServer()
        {
            var login = new MilestoneLogin("Easy");
            Assert.True(login.EasyLogin(Server, "operator", "s3cret", false));
            Assert.Equal(Server, login.Server());
        }

        [Fact]
        public void EncodeDecodesWithTheSameSaltAndType()
        {
            // The salt is the 16 bytes 1 to 16.
            byte[] salt = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();
            byte[] encoded = MilestoneLogin.Encode("operator", salt, "u");

            Assert.Equal("operator", MilestoneLogin.Decode(encoded, salt, "u"));
            // Decoding with type "p" instead of "u" does not give the text back, so the type takes
            // part in the encoding.
            Assert.NotEqual("operator", MilestoneLogin.Decode(encoded, salt, "p"));
            // A 5-byte salt makes Encode return null.
            Assert.Null(MilestoneLogin.Encode("operator", new byte[5], "u"));
        }

        [Fact]
        public void HashingIsStableWithinTenSeconds()
        {
            DateTime seed = new DateTime(2026, 1, 1, 12, 0, 0).AddTicks(872409264145);

            // The hash is 16 bytes long. It is equal for times 9 seconds apart, differs at 10
            // seconds, and differs for another salt.
            Assert.Equal(16, MilestoneLogin.Hashing("salt", seed).Length);
            Assert.Equal(MilestoneLogin.Hashing("salt", seed), MilestoneLogin.Hashing("salt", seed.AddSeconds(9)));
            Assert.NotEqual(MilestoneLogin.Hashing("salt", seed), MilestoneLogin.Hashing("salt", seed.AddSeconds(10)));
            Assert.NotEqual(MilestoneLogin.Hashing("salt", seed), MilestoneLogin.Hashing("pepper", seed));
        }

        [Fact]
        public void DriverHelperReadsTheHardwareOfTheCamera()
        {
            CameraDetails details = DriverHelper.GetCameraDetails(Host.Camera("Entrance").FQID);
            Assert.Equal("DOME 5000", details.Name);
            Assert.Equal("127.0.0.11", details.Address);
            Assert.True(DriverHelper.IsIxdalinCamera(details));
            Assert.False(DriverHelper.IsIxdalinCamera(DriverHelper.GetCameraDetails(Host.Camera("Other brand").FQID)));
            Assert.Throws<InvalidOperationException>(() => DriverHelper.GetCameraDetails(Host.Camera("Old analog").FQID));
        }

        [Fact]
        public void MetadataPartsAreJoined()
        {
            bool raw = false;
            string original = "<OriginalData>" + Convert.ToBase64String(Encoding.ASCII.GetBytes("abc")) + "</OriginalData>x<OriginalData>"
                + Convert.ToBase64String(Encoding.ASCII.GetBytes("de")) + "</OriginalData>";
            // The two OriginalData parts decode to "abc" and "de" and are joined into "abcde", and
            // raw is set to true.
            Assert.Equal("abcde", Encoding.ASCII.GetString(MetadataExtractor.GetVCData(original, ref raw)));
            Assert.True(raw);

            string onvif = "<tt:data>" + Convert.ToBase64String(Encoding.ASCII.GetBytes("0123456789abxy")) + "</tt:data>";
            // From the 14 decoded bytes of a tt:data element, only the last two remain, so the
            // first 12 are dropped.
            Assert.Equal("xy", Encoding.ASCII.GetString(MetadataExtractor.GetVCData(onvif, ref raw)));
            // Text that is not Base64, or input with no known element, gives null.
            Assert.Null(MetadataExtractor.GetVCData("<OriginalData>not base64!</OriginalData>", ref raw));
            Assert.Null(MetadataExtractor.GetVCData("<nothing/>", ref raw));
        }

        [Fact]
        public void RuleConfigFollowsBothVersions()
        {
            byte[] config = { 0, 0, 0, 0, 0, 0, 0, 3, 1, 2, 3, 9, 9, 0, 5, 7, 0xA, 0xB, 0xC, 0xD, 0xE };
            // Of these 21 bytes, only 0xA to 0xD come back, and the trailing 0xE is left out.
            // Eight zero bytes give null.
            Assert.Equal(new byte[] { 0xA, 0xB, 0xC, 0xD }, MetadataExtractor.GetRuleConfig(config));
            Assert.Null(MetadataExtractor.GetRuleConfig(new byte[8]));
        }

        [Fact]
        public void RegistryValuesAreSetReadAndRemoved()
        {
            var registry = new RegistryClass(@"Ixdalin\Tests" + Guid.NewGuid().ToString("N"));
            Assert.Null(registry.GetRegKey("mode"));
            try
            {
                Assert.True(registry.SetRegKey("Mode", "Basic"));
                // A value written as "Mode" is found when read as "mode".
                Assert.Equal("Basic", registry.GetRegKey("mode"));
                Assert.True(registry.RemovKey("Mode"));
                Assert.Null(registry.GetRegKey("mode"));
                // Removing a value that is already gone returns false and fills LastError.
                Assert.False(registry.RemovKey("Mode"));
                Assert.NotEmpty(registry.LastError);
            }
            finally
            {
                // RegistryKeyLookup is the subkey path under HKLM that this RegistryClass writes
                // to.
                Registry.LocalMachine.DeleteSubKeyTree(registry.RegistryKeyLookup);
            }
        }

        [Fact]
        public void InstanceCheckAnswersFalseWithoutMessagePipes()
        {
            // IsFirstInstance is expected to be true off Mono and false on Mono, where
            // Type.GetType("Mono.Runtime") finds the runtime type.
            Assert.Equal(Type.GetType("Mono.Runtime") == null, InstanceCheck.IsFirstInstance("IxdalinTests" + Guid.NewGuid().ToString("N")));
        }
    }
}
