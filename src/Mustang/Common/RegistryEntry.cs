using System;
using Microsoft.Win32;

namespace NORVOLOR.Mustang.Common
{
    /// <summary>
    /// Reads the product's settings under HKEY_LOCAL_MACHINE\SOFTWARE\NORVOLOR\Mustang.
    /// </summary>
    public static class RegistryEntry
    {
        private const string ProductKey = @"SOFTWARE\NORVOLOR\Mustang\";

        /// <summary>
        /// Gives the value as a string, or null when the key or the value is absent or cannot be read.
        /// </summary>
        public static string GetValue(string key, string valueName, RegistryView view)
        {
            try
            {
                using (var root = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
                using (var subKey = root.OpenSubKey(ProductKey + key))
                {
                    return subKey?.GetValue(valueName)?.ToString();
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
