// A stand-in for the Fusion host's native memory: every model object the scripting wrapper may
// point at gets one small unmanaged block, and the block's address leads back to the object.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

public static unsafe class NativeHeap
{
    private static readonly object sLock = new object();
    private static readonly Dictionary<IntPtr, object> sObjects = new Dictionary<IntPtr, object>();
    private static readonly ConditionalWeakTable<object, Box> sAddresses = new ConditionalWeakTable<object, Box>();

    private sealed class Box { public IntPtr Address; }

    /// <summary>
    /// The address of a model object; the same object always gives the same address.
    /// </summary>
    public static IntPtr AddressOf(object model)
    {
        if (model == null)
            return IntPtr.Zero;
        lock (sLock)
        {
            Box box;
            if (!sAddresses.TryGetValue(model, out box) || box.Address == IntPtr.Zero)
            {
                if (box == null)
                {
                    box = new Box();
                    sAddresses.Add(model, box);
                }
                box.Address = Marshal.AllocHGlobal(16);
                *(long*)box.Address = 0;
                sObjects[box.Address] = model;
            }
            return box.Address;
        }
    }

    public static T* Ptr<T>(object model) where T : unmanaged
    {
        return (T*)AddressOf(model);
    }

    public static T Get<T>(void* address) where T : class
    {
        if (address == null)
            throw new NullReferenceException("Null native object");
        lock (sLock)
        {
            object model;
            if (!sObjects.TryGetValue(new IntPtr(address), out model))
                throw new InvalidOperationException("Unknown native object " + new IntPtr(address));
            var result = model as T;
            if (result == null)
                throw new InvalidCastException("Native object " + new IntPtr(address) + " is a " + model.GetType().Name + ", not a " + typeof(T).Name);
            return result;
        }
    }

    public static T Find<T>(void* address) where T : class
    {
        if (address == null)
            return null;
        lock (sLock)
        {
            object model;
            sObjects.TryGetValue(new IntPtr(address), out model);
            return model as T;
        }
    }

    /// <summary>
    /// Releases the block of a deleted object; its address leads nowhere afterwards.
    /// </summary>
    public static void Free(object model)
    {
        lock (sLock)
        {
            Box box;
            if (model != null && sAddresses.TryGetValue(model, out box) && box.Address != IntPtr.Zero)
            {
                sObjects.Remove(box.Address);
                Marshal.FreeHGlobal(box.Address);
                box.Address = IntPtr.Zero;
            }
        }
    }

    /// <summary>
    /// Makes an already allocated block the address of a model object.
    /// </summary>
    public static void Adopt(void* address, object model)
    {
        lock (sLock)
        {
            Box box;
            if (!sAddresses.TryGetValue(model, out box))
            {
                box = new Box();
                sAddresses.Add(model, box);
            }
            box.Address = new IntPtr(address);
            sObjects[box.Address] = model;
        }
    }

    public static IntPtr Alloc(ulong size)
    {
        IntPtr block = Marshal.AllocHGlobal((IntPtr)(long)Math.Max(size, 16UL));
        return block;
    }
}
