/*
 * Tests that PostalService falls back to its cached postal code list when downloading a fresh one
 * fails. The test points TMPDIR at a private folder, writes a one-row fixed-width file there, and
 * initialises against a URL that cannot connect. Init then reports false, lookups still work from
 * the cache, and unknown codes give null.
 */
using System;
using System.IO;
using System.Text;
using Common.UI.ServiceLocator.Impl;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace BriveMex.Tests.CommonUI
{
    [TestClass]
    public class PostalServiceTests
    {
        [TestMethod]
        public void CachedListServesLookupsWhenTheDownloadFails()
        {
            var oldTemp = Environment.GetEnvironmentVariable("TMPDIR");
            var temp = Path.Combine(Path.GetTempPath(), "postal-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(temp);
            try
            {
                // Path.GetTempPath reads TMPDIR on Unix, so the service looks for its cache file
                // in this folder.
                Environment.SetEnvironmentVariable("TMPDIR", temp + Path.DirectorySeparatorChar);
                // The list is fixed-width: the code at 13, the city at 18, written as ISO-8859-1.
                string row = "PONOT20260101" + "13100" + "HÄMEENLINNA".PadRight(30) + "TAVASTEHUS\n";
                File.WriteAllText(Path.Combine(temp, "LatestPostNumbers.dat"), row, Encoding.Latin1);
                var service = new PostalService();

                // Nothing listens on the discard port, so the page fetch fails and the cache stays.
                bool fresh = service.Init("http://127.0.0.1:9/").GetAwaiter().GetResult();

                Assert.IsFalse(fresh);
                Assert.AreEqual("HÄMEENLINNA", service.TryGetCity("13100"));
                // A code absent from the list gives null, not an exception.
                Assert.IsNull(service.TryGetCity("99999"));
            }
            finally
            {
                // TMPDIR is restored and the folder removed even when an assertion fails.
                Environment.SetEnvironmentVariable("TMPDIR", oldTemp);
                Directory.Delete(temp, true);
            }
        }
    }
}
