// A stand-in for the Fusion host's native functions that the scripting wrapper calls. Each works
// on the in-memory model (HostSystem and the objects it holds); addresses lead to model objects
// through NativeHeap.
using System;
using System.Runtime.InteropServices;
using FusionHost;

public static unsafe partial class Module1
{
    // ---- memory and small value types ----

    /// <summary>Allocates a block for a native object the wrapper constructs itself.</summary>
    public static void* utBaseAllocPtr(ulong size)
    {
        return (void*)NativeHeap.Alloc(size);
    }

    /// <summary>The destructor handed to ___CxxCallUnwindDelDtor: frees the block.</summary>
    public static readonly IntPtr cyp = new IntPtr(1);

    /// <summary>Frees a block whose construction failed.</summary>
    public static void ___CxxCallUnwindDelDtor(IntPtr destructor, void* block)
    {
        if (block != null)
            Marshal.FreeHGlobal(new IntPtr(block));
    }

    /// <summary>Copies a GUID value (24 bytes).</summary>
    public static void dsn(void* destination, void* source)
    {
        Buffer.MemoryCopy(source, destination, 24, 24);
    }

    /// <summary>Destroys a GUID value: nothing is held outside the value.</summary>
    public static void dso(void* target)
    {
    }

    /// <summary>Destroys a file spec value: nothing is held outside the value.</summary>
    public static void dsu(void* target)
    {
    }

    /// <summary>Destroys a JSON value: nothing is held outside the value.</summary>
    public static void dxh(void* target)
    {
    }

    // ---- the program ----

    public static CssSystem* ssGetSystem()
    {
        return NativeHeap.Ptr<CssSystem>(HostSystem.Current);
    }

    public static string ssGetApplicationFolder(CssSystem* system)
    {
        return NativeHeap.Get<HostSystem>(system).ApplicationFolder;
    }

    public static int utGetUserFoldersMode()
    {
        return HostSystem.Current.UserFoldersMode;
    }

    public static void utSetUserFoldersMode(int mode)
    {
        HostSystem.Current.UserFoldersMode = mode;
    }

    public static void wuSetRunInvisible(bool value)
    {
        HostSystem.Current.RunInvisible = value;
    }
}
