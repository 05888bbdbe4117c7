using System;
using Microsoft.Win32;

namespace JalviLix
{
    public class RegistryClass
    {
        private string _regKey;

        public string LastError { get; set; }

        private void SetError(Exception e, string message)
        {
            LastError = message + ": " + e.Message;
        }

        //default registry address, do not change!!
        private RegistryKey _baseRegistryKey = Registry.LocalMachine;

        //default constructor should not be used
        private RegistryClass()
        {
            // default private constructor!!! (don't use)
        }

        /// <summary>
        /// Set every property you like, but the registry key name is required.
        /// After that you can use that class as much as you like for
        /// reading/writing/deleting registry keys.
        /// </summary>
        /// <param name="ApplicationProductName">Registry key name</param>
        public RegistryClass(string ApplicationProductName)
        {
            _regKey = @"SOFTWARE\" + ApplicationProductName;
        }

        /// <summary>
        /// registry key path, relative to the base registry key
        /// Especify your product registry key path here (DO NOT START WITH \).
        /// </summary>
        public string RegistryKeyLookup
        {
            get => _regKey;
            set => _regKey = value;
        }

        /// <summary>
        /// Base registry key, you are able to change the base one anytime
        /// in the middle of read/write/delete
        /// Especify the base registry key path here (DO NOT END WITH \).
        /// </summary>
        public RegistryKey BaseRegistryKey
        {
            get => _baseRegistryKey;
            set => _baseRegistryKey = value;
        }

        /// <summary>
        /// Read an especified registry entry
        /// </summary>
        /// <param name="KeyName">Name of entry to read</param>
        public string GetRegKey(string KeyName)
        {
            LastError = "";

            RegistryKey sk1 = _baseRegistryKey.OpenSubKey(_regKey);

            // If the RegistrySubKey doesn't exist -> (null)
            if (sk1 == null)
            {
                return null;
            }

            try
            {
                return (string)sk1.GetValue(KeyName.ToUpper());
            }
            catch (Exception e) { SetError(e, "Reading registry " + KeyName.ToUpper()); return null; }
            finally { sk1.Close(); }
        }

        /// <summary>
        /// Save a registry key
        /// </summary>
        /// <param name="KeyName">Item name</param>
        /// <param name="Value">Value to set</param>
        /// <returns></returns>
        public bool SetRegKey(string KeyName, object Value)
        {
            LastError = "";
            try
            {
                using (RegistryKey sk1 = _baseRegistryKey.CreateSubKey(_regKey))
                {
                    sk1.SetValue(KeyName.ToUpper(), Value);
                }
                return true;
            }
            catch (Exception e) { SetError(e, "Writing registry " + KeyName.ToUpper()); return false; }
        }

        /// <summary>
        /// Remove an especific registry key
        /// </summary>
        /// <param name="KeyName">Item to remove</param>
        public bool RemovKey(string KeyName)
        {
            LastError = "";
            // Will not raise any exception if RegistrySubKey doesn't exist.
            try
            {
                using (RegistryKey sk1 = _baseRegistryKey.OpenSubKey(_regKey, true))
                {
                    // If the RegistrySubKey doesn't exist -> (RegistryKey)null
                    if (sk1 == null)
                    {
                        return true;
                    }
                    sk1.DeleteValue(KeyName.ToUpper());
                    return true;
                }
            }
            catch (Exception e) { SetError(e, "Deleting SubKey " + _regKey); return false; }
        }
    }
}
