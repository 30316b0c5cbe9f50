// Stand-in for Infralution's RegistryEvaluationMonitor, which no registry here serves.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace Infralution.Licensing.WPF
{
    /// <summary>
    /// Counts the days since a first use, kept in the current user's registry under a key derived
    /// from the password, so that monitors with different passwords count apart.
    /// </summary>
    public class RegistryEvaluationMonitor
    {
        private const string FirstUseValue = "FirstUse";
        private readonly string _keyPath;

        public RegistryEvaluationMonitor(string password)
        {
            if (password == null)
            {
                throw new ArgumentNullException(nameof(password));
            }

            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(password));
            _keyPath = @"Software\Infralution\EvaluationMonitors\" + Convert.ToHexString(hash, 0, 16);

            if (ReadFirstUse() == null)
            {
                WriteFirstUse(DateTime.UtcNow.Date);
            }
        }

        /// <summary>
        /// Whole days since the first use; 0 on the day of the first use.
        /// </summary>
        public int DaysInUse
        {
            get
            {
                DateTime firstUse = ReadFirstUse() ?? DateTime.UtcNow.Date;
                return Math.Max(0, (DateTime.UtcNow.Date - firstUse).Days);
            }
        }

        /// <summary>
        /// Forgets the first use. With startNow the count starts again today; otherwise at the next monitor made.
        /// </summary>
        public void Reset(bool startNow)
        {
            Registry.CurrentUser.DeleteSubKeyTree(_keyPath, false);
            if (startNow)
            {
                WriteFirstUse(DateTime.UtcNow.Date);
            }
        }

        private DateTime? ReadFirstUse()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(_keyPath))
            {
                if (key?.GetValue(FirstUseValue) is string text
                    && DateTime.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out DateTime firstUse))
                {
                    return firstUse;
                }
                return null;
            }
        }

        private void WriteFirstUse(DateTime firstUse)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(_keyPath))
            {
                key.SetValue(FirstUseValue, firstUse.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            }
        }
    }
}
