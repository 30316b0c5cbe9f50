/*
 * Owns one ReportProcessorCache, created in the constructor and disposed with this object, so the
 * cache lives exactly as long as its holder.
 */
using System;
using TemplateEngine.Docx.Helpers;

namespace BriveMex.MainUI.Helpers
{
    public class GlobalCache : IDisposable
    {
        public ReportProcessorCache ApplicationCache { get; }

        public GlobalCache()
        {
            // Inicjuj cache aplikacji
            ApplicationCache = new ReportProcessorCache();
        }

        /// <summary>
        /// ApplicationCache is not cleared here, so it still returns the disposed instance
        /// afterwards.
        /// </summary>
        public void Dispose()
        {
            // Zwolnij cache aplikacji
            ApplicationCache.Dispose();
        }
    }
}
