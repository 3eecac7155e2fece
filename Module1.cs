/*
 * Holds native-interop helpers and load and unload handling for the C++ module. Many one-line
 * shims read, write, advance or cast pointers over channel arrays, treating each entry as a 4-byte
 * value, and allocate or free them through AllocateChannelMemory and DeallocateChannelMemory.
 * During loading, a GCHandle slot holds an error message that is updated before each stage, so a
 * failure reports where it happened. Loaded modules are counted in moduleCount; the unload and
 * failure paths decrement it and finalize when it reaches zero. A reference-counted lock object
 * with Monitor wrappers guards creation of the per-module and per-appdomain exit lists.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;

internal unsafe partial class Module1
{
		/// <summary>
		/// Destroys the drawable, then frees its memory only when bit 0 of flags is set, so a
		/// caller that owns the storage can keep it. The same pointer is returned in both cases,
		/// but after a free it must not be dereferenced.
		/// </summary>
		internal static void* DisposeDrawable(Magick.Drawable* drawable, uint flags)
		{
			DestroyDrawable(drawable);
			if ((flags & 1u) != 0u)
			{
				delete(drawable, 8ul);
			}
			return drawable;
		}

		/// <summary>
		/// Treats the image pointer's address as a Color. CopyColor and AssignTransparentColor use
		/// the same cast.
		/// </summary>
		internal static void ReleaseImageColor(Magick.transparentImage* image)
		{
			DestroyColor((Magick.Color*)image);
		}

		internal static Magick.transparentImage* CopyColor(Magick.transparentImage* target, Magick.transparentImage* source)
		{
			AssignColor((Magick.Color*)target, (Magick.Color*)source);
			// Returning target lets assignments be chained.
			return target;
		}

		internal static void ReleaseAllocator(std.AllocatorRef* allocator)
		{
			DestroyAllocatorBase(allocator);
		}

		internal static std.AllocatorHandle* Identity(std.AllocatorHandle* allocator)
		{
			return allocator;
		}

		/// <summary>
		/// Copies nothing and returns target unchanged; AssignFromAllocator behaves the same way.
		/// </summary>
		internal static std.AllocatorHandle* CopyAllocator(std.AllocatorHandle* target, std.AllocatorHandle* source)
		{
			return target;
		}

		/// <summary>
		/// The vector argument is ignored; memory is released by pointer and count alone, as
		/// DeallocateChannelsChecked also does.
		/// </summary>
		internal static void DeallocateChannels(std.ChannelVector* vector, MagickCore.ChannelType* _Ptr, ulong _Count)
		{
			DeallocateChannelMemory(_Ptr, _Count);
		}

		/// <summary>
		/// Reinterprets the same address under another pointer type without reading or moving it;
		/// the cast helpers below follow the same pattern.
		/// </summary>
		internal static MagickCore.ChannelType** GetChannelPointers(std.ChannelIterator* iterator)
		{
			return (MagickCore.ChannelType**)iterator;
		}

		internal static std.ChannelVector* AsChannelVector(std.ChannelIterator* iterator)
		{
			return (std.ChannelVector*)iterator;
		}

		/// <summary>
		/// Empty: the shown code does nothing per element when cleaning up or destroying a range,
		/// and the same holds for NoOpRange, NoOpRangeAlt, DestroyRange and DestroyRangeTagged.
		/// </summary>
		internal static void NoOpCleanup(std.ChannelIterator* iterator)
		{
		}

		internal static void NoOpRange(std.AllocatorRef* allocator, MagickCore.ChannelType* _First, MagickCore.ChannelType* _Last)
		{
		}

		internal static std.ChannelVector* CastToChannelVector(std.ChannelIteratorView* view)
		{
			return (std.ChannelVector*)view;
		}

		internal static std.ChannelPointerIterator* CastToPointerIterator(std.ChannelIterator* iterator)
		{
			return (std.ChannelPointerIterator*)iterator;
		}

		internal static void DeallocateChannelsChecked(std.AllocatorHandle* allocator, MagickCore.ChannelType* _Ptr, ulong _Count)
		{
			DeallocateChannelMemory(_Ptr, _Count);
		}

		internal static std.ChannelPointerIterator* CastToPointerIteratorView(std.ChannelIteratorView* view)
		{
			return (std.ChannelPointerIterator*)view;
		}

		internal static void DestroyRange(MagickCore.ChannelType* _First, MagickCore.ChannelType* _Last, std.ChannelVector* _Al)
		{
		}

		internal static Magick.transparentImage* AssignTransparentColor(Magick.transparentImage* target, Magick.transparentImage* source)
		{
			AssignColor((Magick.Color*)target, (Magick.Color*)source);
			return target;
		}

		/// <summary>
		/// Reads the element pointer stored in the wrapper's first 8 bytes. ResetValue writes 0
		/// there, so a reset wrapper reads back null.
		/// </summary>
		internal static MagickCore.ChannelType* ReadValue(std.ValuePointer* pointer)
		{
			return *(MagickCore.ChannelType**)pointer;
		}

		internal static std.ValuePointer* ResetValue(std.ValuePointer* pointer)
		{
			*(long*)pointer = 0L;
			return pointer;
		}

		internal static std.ChannelVector* AssignFromAllocator(std.ChannelVector* vector, std.AllocatorHandle* _Right)
		{
			return vector;
		}

		internal static std.ValuePointer* CopyValue(std.AllocatorRef* source, std.ValuePointer* target)
		{
			*(long*)target = *(long*)source;
			return target;
		}

		internal static MagickCore.ChannelType* ReadPointer(std.PointerCursor* cursor)
		{
			return *(MagickCore.ChannelType**)cursor;
		}

		internal static std.PointerCursor* ResetPointer(std.PointerCursor* cursor)
		{
			*(long*)cursor = 0L;
			return cursor;
		}

		/// <summary>
		/// Moves the stored address forward by 4 bytes, one channel entry, which matches the 4-byte
		/// copies in CopyChannelValue. For example, address 1000 becomes 1004. AdvancePointer does
		/// the same for PointerCursor.
		/// </summary>
		internal static std.ValuePointer* AdvanceValue(std.ValuePointer* pointer)
		{
			*(long*)pointer = *(long*)pointer + 4L;
			return pointer;
		}

		/// <summary>
		/// The container argument is ignored; only the element pointer is stored.
		/// </summary>
		internal static std.ValuePointer* SetValue(std.ValuePointer* pointer, MagickCore.ChannelType* _Parg, std._Container_base0* _Pvector)
		{
			*(MagickCore.ChannelType**)pointer = _Parg;
			return pointer;
		}

		internal static void NoOpRangeAlt(std.AllocatorRef* allocator, MagickCore.ChannelType* first, MagickCore.ChannelType* last)
		{
		}

		internal static std.PointerCursor* AdvancePointer(std.PointerCursor* cursor)
		{
			*(long*)cursor = *(long*)cursor + 4L;
			return cursor;
		}

		internal static std.PointerCursor* SetPointer(std.PointerCursor* cursor, MagickCore.ChannelType* _Parg, std._Container_base0* _Pvector)
		{
			*(MagickCore.ChannelType**)cursor = _Parg;
			return cursor;
		}

		internal static MagickCore.ChannelType** GetChannelPointersAlt(std.ChannelIterator* iterator)
		{
			return (MagickCore.ChannelType**)iterator;
		}

		/// <summary>
		/// Returns the same fixed limit for any allocator; MaxSizeNil, MaxSizeAlloc and
		/// MaxSizeChecked return the identical constant.
		/// </summary>
		internal static ulong MaxSize(std.AllocatorRef* allocator)
		{
			return 4611686018427387903ul;
		}

		internal static ulong MaxSizeNil(std.ChannelVector* vector, std.NilTag tag)
		{
			return 4611686018427387903ul;
		}

		/// <summary>
		/// Delegates to AllocateChannelMemory with the requested count and does not consult the
		/// vector.
		/// </summary>
		internal static MagickCore.ChannelType* AllocateChannels(std.ChannelVector* vector, ulong _Count)
		{
			return AllocateChannelMemory(_Count, 0L, true);
		}

		internal static std.ChannelPointerIterator* CastToPointerIteratorAlt(std.ChannelIterator* iterator)
		{
			return (std.ChannelPointerIterator*)iterator;
		}

		internal static std.ChannelVector* AsChannelVectorAlt(std.ChannelIterator* iterator)
		{
			return (std.ChannelVector*)iterator;
		}

		internal static std.ChannelPointerIterator* CastToPointerIteratorAlt2(std.ChannelIteratorView* view)
		{
			return (std.ChannelPointerIterator*)view;
		}

		internal static std.ChannelVector* AsChannelVectorAlt2(std.ChannelIteratorView* view)
		{
			return (std.ChannelVector*)view;
		}

		internal static ulong MaxSizeAlloc(std.AllocatorHandle* _Al)
		{
			return 4611686018427387903ul;
		}

		internal static MagickCore.ChannelType* AllocateChannelsFromAlloc(std.AllocatorHandle* allocator, ulong _Count)
		{
			return AllocateChannelMemory(_Count, 0L, true);
		}

		internal static ulong MaxSizeChecked(std.AllocatorHandle* allocator)
		{
			return 4611686018427387903ul;
		}

		internal static Magick.transparentImage* PassThroughImage(Magick.transparentImage* _Arg)
		{
			return _Arg;
		}

		internal static std.AllocatorHandle* PassThroughAllocator(std.AllocatorHandle* _Arg)
		{
			return _Arg;
		}

		internal static std._Scalar_ptr_iterator_tag CreateIteratorTag(MagickCore.ChannelType* first, MagickCore.ChannelType* last)
		{
			return default(std._Scalar_ptr_iterator_tag);
		}

		internal static void DestroyRangeTagged(MagickCore.ChannelType* _First, MagickCore.ChannelType* _Last, std.ChannelVector* _Al, std._Scalar_ptr_iterator_tag tag)
		{
		}

		internal static MagickCore.ChannelType* PassThroughChannel(MagickCore.ChannelType* _Val)
		{
			return _Val;
		}

		/// <summary>
		/// Copies one 4-byte entry from source to _Ptr. A null destination is skipped, and source
		/// must point to a readable entry. The copy and store variants below repeat this logic with
		/// different first parameters.
		/// </summary>
		internal static void CopyChannelValue(std.ChannelVector* vector, MagickCore.ChannelType* _Ptr, MagickCore.ChannelType* source)
		{
			if (_Ptr != null)
			{
				*(int*)_Ptr = *(int*)source;
			}
		}

		internal static void CopyChannelValueAlt(std.ChannelVector* vector, MagickCore.ChannelType* _Ptr, MagickCore.ChannelType* source)
		{
			if (_Ptr != null)
			{
				*(int*)_Ptr = *(int*)source;
			}
		}

		/// <summary>
		/// Reads the Image pointer stored in the holder's first 8 bytes.
		/// </summary>
		internal static Magick.Image* ReadImageHandle(std.ImageHandleHolder* holder)
		{
			return *(Magick.Image**)holder;
		}

		internal static MagickCore.ChannelType* PassThroughChannelTagged(MagickCore.ChannelType* _Val, std.GenericTag tag)
		{
			return _Val;
		}

		internal static MagickCore.ChannelType* PassThroughChannelArg(MagickCore.ChannelType* _Arg)
		{
			return _Arg;
		}

		internal static void CopyChannelFromAlloc(std.AllocatorHandle* _Al, MagickCore.ChannelType* _Ptr, MagickCore.ChannelType* source)
		{
			if (_Ptr != null)
			{
				*(int*)_Ptr = *(int*)source;
			}
		}

		internal static MagickCore.ChannelType* PassThroughChannelValue(MagickCore.ChannelType* _Arg)
		{
			return _Arg;
		}

		internal static void CopyChannelValueB(std.AllocatorHandle* _Al, MagickCore.ChannelType* _Ptr, MagickCore.ChannelType* source)
		{
			if (_Ptr != null)
			{
				*(int*)_Ptr = *(int*)source;
			}
		}

		internal static void StoreChannelValue(std.AllocatorHandle* allocator, MagickCore.ChannelType* _Ptr, MagickCore.ChannelType* source)
		{
			if (_Ptr != null)
			{
				*(int*)_Ptr = *(int*)source;
			}
		}

		internal static void StoreChannelValueAlt(std.AllocatorHandle* allocator, MagickCore.ChannelType* _Ptr, MagickCore.ChannelType* source)
		{
			if (_Ptr != null)
			{
				*(int*)_Ptr = *(int*)source;
			}
		}

		internal static MagickCore.ChannelType* PassThroughSource(MagickCore.ChannelType* _Src)
		{
			return _Src;
		}

		/// <summary>
		/// Writes _Src into *_Dest and returns _Dest.
		/// </summary>
		internal static MagickCore.ChannelType** StorePointer(MagickCore.ChannelType** _Dest, MagickCore.ChannelType* _Src)
		{
			*_Dest = _Src;
			return _Dest;
		}

		/// <summary>
		/// Returns null whatever value is passed.
		/// </summary>
		internal static MagickCore.ChannelType* NullChannel(MagickCore.ChannelType* value)
		{
			return null;
		}

		/// <summary>
		/// Same pattern as DisposeDrawable: destroy the pixels first, then free the storage only
		/// when bit 0 of flags is set.
		/// </summary>
		internal static void* DisposePixels(Magick.Pixels* pixels, uint flags)
		{
			DestroyPixels(pixels);
			if ((flags & 1u) != 0u)
			{
				delete(pixels, 56ul);
			}
			return pixels;
		}

		/// <summary>
		/// Values at or below 0 and at or above 255 clamp to the bounds. Values in between round
		/// half up: 127.4 becomes 127.9 and truncates to 127, while 127.5 becomes 128.
		/// </summary>
		internal static byte ToByteClamped(float value)
		{
			if (value <= 0f)
			{
				return 0;
			}
			if (value >= 255f)
			{
				return 255;
			}
			return (byte)((uint)(value + 0.5) & 255u);
		}

		/// <summary>
		/// Wraps both the primary and the nested exception, so neither is lost when cleanup fails
		/// after a load failure.
		/// </summary>
		internal static void ThrowNestedLoadFailure(Exception innerException, Exception nestedException)
		{
			throw new ModuleRuntime.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
		}

		internal static void ThrowLoadFailure(string errorMessage)
		{
			throw new ModuleRuntime.ModuleLoadException(errorMessage);
		}

		internal static void ThrowLoadFailureWithInner(string errorMessage, Exception innerException)
		{
			throw new ModuleRuntime.ModuleLoadException(errorMessage, innerException);
		}

		internal static void RegisterUninitializer(EventHandler handler)
		{
			ModuleRuntime.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
		}

		/// <summary>
		/// True only when the stored reason value is greater than 1.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal static bool __scrt_is_safe_for_managed_code()
		{
			return __scrt_native_dllmain_reason > 1u;
		}

		/// <summary>
		/// Ignores cookie and returns 0 in every case.
		/// </summary>
		[SecuritySafeCritical]
		internal static int KeepAliveCookie(void* cookie)
		{
			GC.KeepAlive(int.MaxValue);
			return 0;
		}

		[SecuritySafeCritical]
		[return: MarshalAs(UnmanagedType.U1)]
		internal static bool ShouldRunExitCleanup()
		{
			// By precedence, this is true if the native runtime exists and nativeActive is false,
			// or if per-process state exists, perProcessActive is false and native startup is
			// uninitialized.
			return HasNativeRuntime() && !nativeActive || HasPerProcessState() && !perProcessActive && __scrt_current_native_startup_state == __scrt_native_startup_state.uninitialized;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal static bool IsLoaderInitialized()
		{
			return loaderInitialized;
		}

		/// <summary>
		/// Each of these reset helpers returns exactly one counter, flag or progress field to its
		/// initial value.
		/// </summary>
		internal static void ResetPendingCount()
		{
			pendingCount = 0;
		}

		internal static void ResetExitGuard()
		{
			exitGuard = 0;
		}

		internal static void ClearPendingFlag()
		{
			pendingFlag = false;
		}

		internal static void ResetProgressQ()
		{
			progressQ = ModuleRuntime.Progress.NotStarted;
		}

		internal static void ResetProgressG()
		{
			progressG = ModuleRuntime.Progress.NotStarted;
		}

		internal static void ResetProgressS()
		{
			progressS = ModuleRuntime.Progress.NotStarted;
		}

		internal static void ResetProgressI()
		{
			progressI = ModuleRuntime.Progress.NotStarted;
		}

		[SecuritySafeCritical]
		internal static void SetAppDomainLoadError(ModuleRuntime.LanguageSupport* support)
		{
			// The message is set before the work, so if InitializeDefaultAppDomain throws,
			// GetErrorMessage reports this stage.
			SetErrorMessage((GCHandleSlot*)support, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
			InitializeDefaultAppDomain();
		}

		[SecurityCritical]
		[DebuggerStepThrough]
		internal static void RegisterUnloadHandlers(ModuleRuntime.LanguageSupport* support)
		{
			// Sets this stage's message first, then registers OnModuleUnload to run on unload.
			SetErrorMessage((GCHandleSlot*)support, "The C++ module failed to load during registration for the unload events.\n");
			RegisterUninitializer(new EventHandler(OnModuleUnload));
		}

		[SecurityCritical]
		internal static void RunAppExitCallback()
		{
			_app_exit_callback();
		}

		[SecurityCritical]
		internal static int ExitCallbackCleanup(void* cookie)
		{
			// Runs the exit callback, then clears nativeActive. The CRT shutdown and state reset
			// happen only if native startup had run. perProcessActive is cleared in all cases, and
			// the method returns 0.
			_exit_callback();
			nativeActive = false;
			if (nativeStarted)
			{
				_cexit();
				__scrt_current_native_startup_state = __scrt_native_startup_state.uninitialized;
				nativeStarted = false;
			}
			perProcessActive = false;
			return 0;
		}

		[SecurityCritical]
		[PrePrepareMethod]
		[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
		internal static void OnModuleUnload(object sender, EventArgs e)
		{
			// Proceeds only when pendingCount is nonzero. Interlocked.Exchange lets only the first
			// caller that flips exitGuard from 0 to 1 continue, so repeated unload events run the
			// exit callback once.
			if (pendingCount != 0 && Interlocked.Exchange(ref exitGuard, 1) == 0)
			{
				// The decrement comes first, so only the call that reaches zero runs
				// FinalizeLastModule after the app exit callback.
				bool isLast = Interlocked.Decrement(ref moduleCount) == 0;
				RunAppExitCallback();
				if (isLast)
				{
					FinalizeLastModule();
				}
			}
		}

		[DebuggerStepThrough]
		[SecurityCritical]
		[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
		internal static void HandleRegistrationFailure(ModuleRuntime.LanguageSupport* support, Exception innerException)
		{
			// Does the same undo as OnModuleUnload but without the guard, because it runs only
			// when a registration failed after the count was raised.
			try
			{
				bool isLast = Interlocked.Decrement(ref moduleCount) == 0;
				RunAppExitCallback();
				if (isLast)
				{
					FinalizeLastModule();
				}
			}
			catch (Exception nestedException)
			{
				// Any exception thrown during cleanup becomes a nested load exception that holds
				// both failures.
				ThrowNestedLoadFailure(innerException, nestedException);
			}
		}

		[SecurityCritical]
		internal static ModuleRuntime.LanguageSupport* AllocateHandle(ModuleRuntime.LanguageSupport* support)
		{
			// Must run before SetErrorMessage or GetErrorMessage, which read the handle from this
			// slot.
			AllocErrorHandle((GCHandleSlot*)support);
			return support;
		}

		[SecurityCritical]
		internal static void FreeHandle(ModuleRuntime.LanguageSupport* support)
		{
			// Pairs with AllocateHandle; after this call the slot no longer holds a usable handle.
			FreeErrorHandle((GCHandleSlot*)support);
		}

		[SecurityCritical]
		[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
		[DebuggerStepThrough]
		internal static void InitializeModuleOrFail(ModuleRuntime.LanguageSupport* support)
		{
			bool counted = false;
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				// The generic message stands until a later stage overwrites it.
				SetErrorMessage((GCHandleSlot*)support, "The C++ module failed to load.\n");
				RuntimeHelpers.PrepareConstrainedRegions();
				try
				{
				}
				finally
				{
					// The increment sits in the finally block of an empty try inside a constrained
					// region, so a thread abort cannot land between the increment and setting
					// counted. The catch therefore knows reliably whether to undo the count.
					Interlocked.Increment(ref moduleCount);
					counted = true;
				}
				InitializeModule(support);
			}
			catch (Exception exception)
			{
				// The count is undone only if it was actually raised.
				if (counted)
				{
					HandleRegistrationFailure(support, exception);
				}
				// Counted or not, it ends by throwing a load exception that carries the stage
				// message and the original exception.
				ThrowLoadFailureWithInner(GetErrorMessage((GCHandleSlot*)support), exception);
			}
		}

		[SecuritySafeCritical]
		internal static string GetErrorMessage(GCHandleSlot* slot)
		{
			// The slot holds the IntPtr form of a GCHandle created by AllocErrorHandle, and its
			// target is the current message string.
			GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
			return (string)handle.Target;
		}

		[DebuggerStepThrough]
		[SecurityCritical]
		internal static GCHandleSlot* SetErrorMessage(GCHandleSlot* slot, string message)
		{
			GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
			handle.Target = message;
			return slot;
		}

		[DebuggerStepThrough]
		[SecurityCritical]
		internal static void FreeErrorHandle(GCHandleSlot* slot)
		{
			GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
			// The slot is zeroed after Free so the released handle's value is not left in it.
			handle.Free();
			*(long*)slot = 0L;
		}

		[DebuggerStepThrough]
		[SecuritySafeCritical]
		internal static GCHandleSlot* AllocErrorHandle(GCHandleSlot* slot)
		{
			*(void**)slot = GCHandle.ToIntPtr(GCHandle.Alloc(null)).ToPointer();
			return slot;
		}

		[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
		[SecurityCritical]
		internal static void __ehvec_dtor(void* ptr, ulong size, int count, delegate*<void*, void> destructor)
		{
			// Widens count to ulong and forwards to the overload that takes a 64-bit count.
			__ehvec_dtor(ptr, size, (ulong)count, destructor);
		}

		[SecurityCritical]
		[DebuggerStepThrough]
		internal static ValueType GetStoredValue()
		{
			// Returns the boxed GCHandle rebuilt from lockHandle, or null when no handle is
			// stored.
			if (lockHandle != null)
			{
				return GCHandle.FromIntPtr(new IntPtr(lockHandle));
			}
			return null;
		}

		[DebuggerStepThrough]
		[SecurityCritical]
		internal static void SetStoredValue(object value)
		{
			// Clears lockHandle before storing the new object through StoreLockObject.
			lockHandle = null;
			StoreLockObject(value);
		}

		[SecurityCritical]
		[DebuggerStepThrough]
		[return: MarshalAs(UnmanagedType.U1)]
		internal static bool HasLockObject()
		{
			return GetLockObject() != null;
		}

		[SecurityCritical]
		[DebuggerStepThrough]
		internal static void EnterLockScope()
		{
			// Reference-counted: the lock object is created and the count reset only when none
			// exists. For example, two enters make the count 2, the first exit leaves 1 and keeps
			// the object, and the second exit reaches 0 and clears it.
			if (!HasLockObject())
			{
				SetStoredValue(new object());
				lockCount = 0;
			}
			lockCount++;
		}

		[DebuggerStepThrough]
		[SecurityCritical]
		internal static void ExitLockScope()
		{
			lockCount--;
			if (lockCount == 0)
			{
				ClearLockObject();
			}
		}

		[DebuggerStepThrough]
		[SecurityCritical]
		internal static void EnterMonitor()
		{
			// Requires an existing lock object; TryEnterMonitor and TryExitMonitor check for one
			// first.
			Monitor.Enter(GetLockObject());
		}

		[DebuggerStepThrough]
		[SecurityCritical]
		internal static void ExitMonitor()
		{
			Monitor.Exit(GetLockObject());
		}

		[DebuggerStepThrough]
		[SecurityCritical]
		[return: MarshalAs(UnmanagedType.U1)]
		internal static bool TryEnterMonitor()
		{
			bool result = false;
			// Returns false without locking when no lock object exists, so callers can tell
			// whether a matching exit is needed.
			if (HasLockObject())
			{
				EnterMonitor();
				result = true;
			}
			return result;
		}

		[DebuggerStepThrough]
		[SecurityCritical]
		[return: MarshalAs(UnmanagedType.U1)]
		internal static bool TryExitMonitor()
		{
			bool result = false;
			if (HasLockObject())
			{
				ExitMonitor();
				result = true;
			}
			return result;
		}

		[SecurityCritical]
		[DebuggerStepThrough]
		[return: MarshalAs(UnmanagedType.U1)]
		internal static bool EnsureLockObject()
		{
			// Each call raises lockCount, so each call needs a matching ReleaseLockScope.
			EnterLockScope();
			return HasLockObject();
		}

		[SecurityCritical]
		[DebuggerStepThrough]
		internal static void ReleaseLockScope()
		{
			ExitLockScope();
		}

		[SecurityCritical]
		[DebuggerStepThrough]
		internal static int _initatexit_m()
		{
			int result = 0;
			if (EnsureLockObject())
			{
				// Allocates 256 bytes for the exit list and stores the encoded start; end equals
				// begin, so the list starts empty, and the size field records 32.
				IntPtr intPtr = Marshal.AllocHGlobal(256);
				__onexitbegin_m = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
				__onexitend_m = __onexitbegin_m;
				__exit_list_size = 32ul;
				result = 1;
			}
			// Returns 1 only when the lock object was obtained. _initatexit_app_domain returns 1
			// in every case.
			return result;
		}

		[SecurityCritical]
		[DebuggerStepThrough]
		internal static int _initatexit_app_domain()
		{
			if (EnsureLockObject())
			{
				IntPtr intPtr = Marshal.AllocHGlobal(256);
				__onexitbegin_app_domain = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
				__onexitend_app_domain = __onexitbegin_app_domain;
				__exit_list_size_app_domain = 32ul;
			}
			return 1;
		}

		[DebuggerStepThrough]
		internal static ModuleHandle GetThisModuleHandle()
		{
			return typeof(ModuleRuntime.ThisModule).Module.ModuleHandle;
		}

		[DebuggerStepThrough]
		[SecurityCritical]
		internal static delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken)
		{
			ModuleHandle moduleHandle = GetThisModuleHandle();
			// The pointer's value is treated as a metadata token and resolved against this module.
			// GetFunctionPointer then gives the method's entry address, which is returned as a
			// function pointer.
			RuntimeMethodHandle runtimeMethodHandle = moduleHandle.ResolveMethodHandle((int)(nint)methodToken);
			IntPtr functionPointer = runtimeMethodHandle.GetFunctionPointer();
			return (delegate*<void*>)functionPointer.ToPointer();
		}
}
