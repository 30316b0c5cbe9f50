// A stand-in for the Fusion host's catalogue-library functions.
using System;
using FusionHost;

public static unsafe partial class Module1
{
    public static CcgFileLibrary* cgGetCatLib()
    {
        return NativeHeap.Ptr<CcgFileLibrary>(HostSystem.Current.Library);
    }

    /// <summary>Makes the program's library a copy of the given one.</summary>
    public static void cgCopyCatLib(CcgFileLibrary* library)
    {
        HostSystem.Current.Library = NativeHeap.Get<HostCatLib>(library).Copy();
    }

    /// <summary>The number of files in the library.</summary>
    public static ulong dti(CcgFileLibrary* library)
    {
        return (ulong)NativeHeap.Get<HostCatLib>(library).Entries.Count;
    }

    /// <summary>The catalogue id of the file at a 0-based index.</summary>
    public static int dth(CcgFileLibrary* library, ulong index)
    {
        return NativeHeap.Get<HostCatLib>(library).Entries[checked((int)index)].Id;
    }

    /// <summary>Empties the library.</summary>
    public static void dta(CcgFileLibrary* library)
    {
        NativeHeap.Get<HostCatLib>(library).Entries.Clear();
    }

    /// <summary>Adds a catalogue file to the library.</summary>
    public static void cgAddCatLibFile(CcgFileLibrary* library, string fileName, int id, string name, int type, int parentId, bool retired)
    {
        NativeHeap.Get<HostCatLib>(library).Add(new HostCatLibEntry { FileName = fileName, Id = id, Name = name, Type = type, ParentId = parentId, Retired = retired });
    }
}
