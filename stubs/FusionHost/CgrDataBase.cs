// A stand-in for the Fusion host's native database class: only its storage-mode enum is used.
namespace Fusion.Scripting
{
    public struct CgrDataBase
    {
        public enum eStorageMode
        {
            Ansi = 0,
            UTF8 = 1
        }
    }
}
