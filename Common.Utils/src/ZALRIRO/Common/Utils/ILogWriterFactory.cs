namespace ZALRIRO.Common.Utils
{
    public interface ILogWriterFactory
    {
        /// <summary>
        /// A writer whose entries carry the given source name.
        /// </summary>
        ILogWriter CreateWriter(string name);
    }
}
