using Microsoft.Extensions.Logging;
using ZALRIRO.Common.Utils;

namespace BriveMex.MainUI.Helpers
{
    /// <summary>
    /// The program's ILogWriterFactory: each writer logs through the ILoggerFactory the start
    /// creates (the one the data contexts log to as well), under the source name as category.
    /// </summary>
    public class LogWriterFactory : ILogWriterFactory
    {
        private readonly ILoggerFactory _loggerFactory;

        public LogWriterFactory(ILoggerFactory loggerFactory)
        {
            _loggerFactory = loggerFactory;
        }

        public ILogWriter CreateWriter(string name)
        {
            return new LogWriter(_loggerFactory.CreateLogger(name));
        }
    }
}
