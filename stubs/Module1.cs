// Stand-in for the C++ natives of the C++/CLI module (the C++/CLI runtime, C++ class destructors
// and allocators), which cannot be had here: plain replacements that let Module1 and Marshaller run.
using System;
using System.Runtime.InteropServices;

namespace ModuleRuntime
{
  internal class ModuleLoadException : Exception
  {
    public ModuleLoadException(string message)
      : base(message)
    {
    }

    public ModuleLoadException(string message, Exception innerException)
      : base(message, innerException)
    {
    }
  }

  internal sealed class ModuleLoadExceptionHandlerException : ModuleLoadException
  {
    public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException)
      : base(message, innerException)
    {
      NestedException = nestedException;
    }

    public Exception NestedException { get; }
  }

  internal sealed class ModuleUninitializer
  {
    public static readonly ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

    /// <summary>The handler runs when the process exits.</summary>
    public void AddHandler(EventHandler handler)
    {
      AppDomain.CurrentDomain.ProcessExit += handler;
    }
  }

  internal enum Progress
  {
    NotStarted,
  }

  /// <summary>Holds the GCHandle of the load error message, as a GCHandleSlot.</summary>
  [StructLayout(LayoutKind.Sequential, Size = 8)]
  internal struct LanguageSupport
  {
    private long alignment;
  }

  /// <summary>Marks this module: its type's Module is the module itself.</summary>
  internal static class ThisModule
  {
  }
}

/// <summary>A GCHandle stored as a 64-bit value.</summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct GCHandleSlot
{
  private long alignment;
}

internal enum __scrt_native_startup_state
{
  uninitialized,
}

internal unsafe partial class Module1
{
  internal static bool nativeActive;
  internal static bool nativeStarted;
  internal static bool perProcessActive;
  internal static bool loaderInitialized;
  internal static int pendingCount;
  internal static bool pendingFlag;
  internal static int exitGuard;
  internal static int moduleCount;
  internal static ModuleRuntime.Progress progressQ;
  internal static ModuleRuntime.Progress progressG;
  internal static ModuleRuntime.Progress progressS;
  internal static ModuleRuntime.Progress progressI;
  internal static void* lockHandle;
  internal static int lockCount;
  internal static uint __scrt_native_dllmain_reason;
  internal static __scrt_native_startup_state __scrt_current_native_startup_state;
  internal static delegate*<void>* __onexitbegin_m;
  internal static delegate*<void>* __onexitend_m;
  internal static ulong __exit_list_size;
  internal static delegate*<void>* __onexitbegin_app_domain;
  internal static delegate*<void>* __onexitend_app_domain;
  internal static ulong __exit_list_size_app_domain;

  internal static void* NativeAlloc(ulong size)
  {
    return NativeMemory.Alloc((nuint)size);
  }

  internal static void delete(void* pointer, ulong size)
  {
    NativeMemory.Free(pointer);
  }

  internal static MagickCore.ChannelType* AllocateChannelMemory(ulong count, long hint, bool checkOverflow)
  {
    return (MagickCore.ChannelType*)NativeMemory.Alloc((nuint)count, (nuint)sizeof(MagickCore.ChannelType));
  }

  internal static void DeallocateChannelMemory(MagickCore.ChannelType* pointer, ulong count)
  {
    NativeMemory.Free(pointer);
  }

  // A Blob holds its data pointer at offset 0, its length at 8 and its Allocator at 16.
  internal static ulong Length(Magick.Blob* blob)
  {
    return ((ulong*)blob)[1];
  }

  internal static void* GetData(Magick.Blob* blob)
  {
    return *(void**)blob;
  }

  /// <summary>The blob frees the data that it held and takes over the new data.</summary>
  internal static void UpdateData(Magick.Blob* blob, void* data, ulong length, Magick.Blob.Allocator allocator)
  {
    NativeMemory.Free(*(void**)blob);
    *(void**)blob = data;
    ((ulong*)blob)[1] = length;
    ((long*)blob)[2] = (long)allocator;
  }

  internal static void ConstructContainer(std.ContainerProxy* container, bool construct, ulong size)
  {
    *container = default;
  }

  internal static void DestroyDrawable(Magick.Drawable* drawable)
  {
  }

  internal static void DestroyColor(Magick.Color* color)
  {
  }

  internal static void AssignColor(Magick.Color* target, Magick.Color* source)
  {
    *target = *source;
  }

  internal static void DestroyPixels(Magick.Pixels* pixels)
  {
  }

  internal static void DestroyAllocatorBase(std.AllocatorRef* allocator)
  {
  }

  /// <summary>No C++ runtime runs in this process.</summary>
  internal static bool HasNativeRuntime()
  {
    return false;
  }

  /// <summary>The per-process state is this class's static fields.</summary>
  internal static bool HasPerProcessState()
  {
    return true;
  }

  /// <summary>Runs the load stages; each sets the message that a failure reports.</summary>
  internal static void InitializeModule(ModuleRuntime.LanguageSupport* support)
  {
    SetAppDomainLoadError(support);
    RegisterUnloadHandlers(support);
  }

  internal static void InitializeDefaultAppDomain()
  {
  }

  internal static void FinalizeLastModule()
  {
    if (ShouldRunExitCleanup())
    {
      ExitCallbackCleanup(null);
    }
  }

  internal static void _app_exit_callback()
  {
  }

  internal static void _exit_callback()
  {
  }

  internal static void _cexit()
  {
  }

  internal static void* EncodePointer(void* pointer)
  {
    return pointer;
  }

  /// <summary>Runs the destructor on each of count elements of size bytes, the last first.</summary>
  internal static void __ehvec_dtor(void* ptr, ulong size, ulong count, delegate*<void*, void> destructor)
  {
    while (count > 0)
    {
      count--;
      destructor((byte*)ptr + count * size);
    }
  }

  /// <summary>The lock object lives in the GCHandle behind lockHandle.</summary>
  internal static void StoreLockObject(object value)
  {
    lockHandle = GCHandle.ToIntPtr(GCHandle.Alloc(value)).ToPointer();
  }

  internal static object GetLockObject()
  {
    ValueType handle = GetStoredValue();
    return handle == null ? null : ((GCHandle)handle).Target;
  }

  internal static void ClearLockObject()
  {
    ValueType handle = GetStoredValue();
    if (handle != null)
    {
      ((GCHandle)handle).Free();
      lockHandle = null;
    }
  }
}
