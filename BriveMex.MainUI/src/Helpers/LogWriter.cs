/*
 * Each method forwards to the ILogger call of the same level. Overloads that take an exception
 * pass it on as the exception argument, so its details are logged with the entry.
 */
using System;
using Microsoft.Extensions.Logging;
using ZALRIRO.Common.Utils;

namespace BriveMex.MainUI.Helpers
{
    /// <summary>
    /// An ILogWriter over one Microsoft.Extensions.Logging logger.
    /// </summary>
    public class LogWriter : ILogWriter
    {
        private readonly ILogger _logger;

        public LogWriter(ILogger logger)
        {
            _logger = logger;
        }

        public void Information(string message) => _logger.LogInformation(message);

        public void Warning(string message) => _logger.LogWarning(message);

        /// <summary>
        /// With no message given, the exception's own Message is the log text.
        /// </summary>
        public void Warning(Exception exception) => _logger.LogWarning(exception, exception.Message);

        public void Error(string message) => _logger.LogError(message);

        public void Error(Exception exception) => _logger.LogError(exception, exception.Message);

        /// <summary>
        /// The caller's message is the text, with the exception attached.
        /// </summary>
        public void Error(string message, Exception exception) => _logger.LogError(exception, message);
    }
}
