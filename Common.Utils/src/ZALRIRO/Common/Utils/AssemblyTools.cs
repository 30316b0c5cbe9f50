namespace ZALRIRO.Common.Utils
{
    public static class AssemblyTools
    {
        /// <summary>
        /// A key naming the object's kind across runs: its type's full name (generic arguments
        /// included), e.g. for storing a window's placement per content type.
        /// </summary>
        public static string GetObjectKey(object obj)
        {
            return obj?.GetType().FullName;
        }
    }
}
