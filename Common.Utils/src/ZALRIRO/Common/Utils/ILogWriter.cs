using System;

namespace ZALRIRO.Common.Utils
{
    /// <summary>
    /// Writes log entries of one source.
    /// </summary>
    public interface ILogWriter
    {
        void Information(string message);

        void Warning(string message);

        void Warning(Exception exception);

        void Error(string message);

        void Error(Exception exception);

        void Error(string message, Exception exception);
    }
}
