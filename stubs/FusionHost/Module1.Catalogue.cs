// A stand-in for the Fusion host's catalogue functions: opening, closing and reading catalogues
// loaded from the stand-in's plain catalogue files.
using System;
using FusionHost;

public static unsafe partial class Module1
{
    /// <summary>The catalogue behind a catalogue script object (the same model here).</summary>
    public static CcgSSCatalogue* dsq(CcgSSCatalogue* catalogue)
    {
        return catalogue;
    }

    /// <summary>Closes a catalogue; 0 when it was open, 1 when it was not.</summary>
    public static int cgCloseCat(CcgSSCatalogue* catalogue, long options)
    {
        var model = NativeHeap.Find<HostCatalogue>(catalogue);
        if (model == null || !model.IsOpen)
            return 1;
        model.IsOpen = false;
        return 0;
    }

    /// <summary>Rewrites the catalogue file in the given text storage mode; 0 on success.</summary>
    public static int cgCompactCat(CcgSSCatalogue* catalogue, long options, Fusion.Scripting.CgrDataBase.eStorageMode mode)
    {
        var model = NativeHeap.Get<HostCatalogue>(catalogue);
        return model.Save(mode == Fusion.Scripting.CgrDataBase.eStorageMode.UTF8) ? 0 : 1;
    }
}

public static unsafe partial class Module1
{
    /// <summary>
    /// Opens a catalogue file (the stand-in's plain format). Returns null with a reason in error:
    /// 2 no such file, 3 unreadable file, 4 already open exclusively.
    /// </summary>
    public static CcgSSCatalogue* cgOpenCat(string fileName, int access, bool exclusive, string password, int* error)
    {
        *error = 0;
        HostCatalogue catalogue;
        int result = HostSystem.Current.OpenCatalogue(fileName, (access & 2) != 0, exclusive, out catalogue);
        *error = result;
        return catalogue == null ? null : NativeHeap.Ptr<CcgSSCatalogue>(catalogue);
    }

    public static string cgGetCatFileSpec(CcgSSCatalogue* catalogue)
    {
        return NativeHeap.Get<HostCatalogue>(catalogue).FileName;
    }

    public static int cgGetCatUniqueID(CcgSSCatalogue* catalogue)
    {
        return NativeHeap.Get<HostCatalogue>(catalogue).UniqueId;
    }

    public static int cgGetCatParentUniqueID(CcgSSCatalogue* catalogue)
    {
        return NativeHeap.Get<HostCatalogue>(catalogue).ParentId;
    }

    public static string cgGetCatLongName(CcgSSCatalogue* catalogue)
    {
        return NativeHeap.Get<HostCatalogue>(catalogue).LongName;
    }

    public static int cgGetCatType(CcgSSCatalogue* catalogue)
    {
        return NativeHeap.Get<HostCatalogue>(catalogue).Type;
    }
}
