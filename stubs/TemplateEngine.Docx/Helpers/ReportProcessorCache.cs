// Stand-in for TemplateEngine.Docx's ReportProcessorCache (TemplateEngine.Docx), which no registry here serves.
using System;
using System.Collections.Concurrent;

namespace TemplateEngine.Docx.Helpers
{
    /// <summary>
    /// Data that reports share for the life of the program, handed to each processor through its
    /// Cache property. This stand-in's processor fills every document afresh and keeps nothing
    /// here; Dispose frees and empties whatever is held.
    /// </summary>
    public class ReportProcessorCache : IDisposable
    {
        private readonly ConcurrentDictionary<string, object> _items = new ConcurrentDictionary<string, object>();

        public void Dispose()
        {
            foreach (var item in _items.Values)
            {
                (item as IDisposable)?.Dispose();
            }
            _items.Clear();
        }
    }
}
