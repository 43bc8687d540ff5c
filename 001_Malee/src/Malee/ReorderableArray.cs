/*
 * Wraps a native IL2CPP generic collection object so managed code can call into it, with every
 * member forwarding to the matching native method. The static constructor builds the closed native
 * class for T, initializes it and resolves the field handle and every method handle once; all
 * instance members depend on those handles. Calls go through InvokeMethod, which passes this
 * object's native pointer and a stack block of argument pointers, and rethrows any native
 * exception. Value-type results come back boxed and are unboxed in place, while reference results
 * are wrapped through the object pool, with a zero pointer turned into null.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Il2CppInterop.Runtime;
using Il2CppInterop.Runtime.InteropTypes;
using Il2CppInterop.Runtime.InteropTypes.Arrays;
using Il2CppInterop.Runtime.Runtime;

using UnityEngine;

namespace Malee;

[Serializable]
public class ReorderableArray<T> : Il2CppSystem.Object
{
	/// <summary>
	/// Handle of the native "array" field, used by the array property to find the field's byte
	/// offset inside the native object.
	/// </summary>
	private static readonly IntPtr NativeFieldInfoPtr_array;

	/// <summary>
	/// Method handles, one per forwarded member, each set by GetMethod in the static constructor
	/// and passed to InvokeMethod.
	/// </summary>
	private static readonly IntPtr NativeMethodInfoPtr__ctor_Public_Void_0;

	private static readonly IntPtr NativeMethodInfoPtr__ctor_Public_Void_Int32_0;

	private static readonly IntPtr NativeMethodInfoPtr_get_Item_Public_Virtual_Final_New_get_T_Int32_0;

	private static readonly IntPtr NativeMethodInfoPtr_set_Item_Public_Virtual_Final_New_set_Void_Int32_T_0;

	private static readonly IntPtr NativeMethodInfoPtr_get_Length_Public_get_Int32_0;

	private static readonly IntPtr NativeMethodInfoPtr_get_IsReadOnly_Public_Virtual_Final_New_get_Boolean_0;

	private static readonly IntPtr NativeMethodInfoPtr_get_Count_Public_Virtual_Final_New_get_Int32_0;

	private static readonly IntPtr NativeMethodInfoPtr_Clone_Public_Virtual_Final_New_Object_0;

	private static readonly IntPtr NativeMethodInfoPtr_CopyFrom_Public_Void_IEnumerable_1_T_0;

	private static readonly IntPtr NativeMethodInfoPtr_Contains_Public_Virtual_Final_New_Boolean_T_0;

	private static readonly IntPtr NativeMethodInfoPtr_IndexOf_Public_Virtual_Final_New_Int32_T_0;

	private static readonly IntPtr NativeMethodInfoPtr_Insert_Public_Virtual_Final_New_Void_Int32_T_0;

	private static readonly IntPtr NativeMethodInfoPtr_RemoveAt_Public_Virtual_Final_New_Void_Int32_0;

	private static readonly IntPtr NativeMethodInfoPtr_Add_Public_Virtual_Final_New_Void_T_0;

	private static readonly IntPtr NativeMethodInfoPtr_AddRange_Public_Void_IEnumerable_1_T_0;

	private static readonly IntPtr NativeMethodInfoPtr_Clear_Public_Virtual_Final_New_Void_0;

	private static readonly IntPtr NativeMethodInfoPtr_CopyTo_Public_Virtual_Final_New_Void_Il2CppArrayBase_1_T_Int32_0;

	private static readonly IntPtr NativeMethodInfoPtr_Remove_Public_Virtual_Final_New_Boolean_T_0;

	private static readonly IntPtr NativeMethodInfoPtr_ToArray_Public_Il2CppArrayBase_1_T_0;

	private static readonly IntPtr NativeMethodInfoPtr_GetEnumerator_Public_Virtual_Final_New_IEnumerator_1_T_0;

	private static readonly IntPtr NativeMethodInfoPtr_System_Collections_IEnumerable_GetEnumerator_Private_Virtual_Final_New_IEnumerator_0;

	static ReorderableArray()
	{
		// The open generic definition is looked up by assembly, namespace and its arity-suffixed
		// name.
		IntPtr genericClass = IL2CPP.GetIl2CppClass("Malee.ReorderableList.dll", "Malee", "ReorderableArray`1");
		Il2CppSystem.Type genericType = Il2CppSystem.Type.internal_from_handle(IL2CPP.il2cpp_class_get_type(genericClass));
		// Relies on T's own native class pointer already being registered in
		// Il2CppClassPointerStore<T>.
		Il2CppSystem.Type argumentType = Il2CppSystem.Type.internal_from_handle(IL2CPP.il2cpp_class_get_type(Il2CppClassPointerStore<T>.NativeClassPtr));
		// MakeGenericType closes the definition over T, so for T = int the result is the native
		// ReorderableArray<int>, not the open definition.
		Il2CppSystem.Type constructedType = genericType.MakeGenericType(new Il2CppReferenceArray<Il2CppSystem.Type>(new Il2CppSystem.Type[] { argumentType }));
		// The closed class pointer is stored here because the constructors allocate from it and
		// GetMethod resolves against it.
		Il2CppClassPointerStore<ReorderableArray<T>>.NativeClassPtr = IL2CPP.il2cpp_class_from_type(constructedType.TypeHandle.value);
		// Runs the native class's static initialization before any field or method of it is
		// touched.
		IL2CPP.il2cpp_runtime_class_init(Il2CppClassPointerStore<ReorderableArray<T>>.NativeClassPtr);
		NativeFieldInfoPtr_array = IL2CPP.GetIl2CppField(Il2CppClassPointerStore<ReorderableArray<T>>.NativeClassPtr, "array");
		// Each handle is resolved by metadata token on the closed class, so these lines must stay
		// after the class pointer is stored.
		NativeMethodInfoPtr__ctor_Public_Void_0 = GetMethod(100663305);
		NativeMethodInfoPtr__ctor_Public_Void_Int32_0 = GetMethod(100663306);
		NativeMethodInfoPtr_get_Item_Public_Virtual_Final_New_get_T_Int32_0 = GetMethod(100663307);
		NativeMethodInfoPtr_set_Item_Public_Virtual_Final_New_set_Void_Int32_T_0 = GetMethod(100663308);
		NativeMethodInfoPtr_get_Length_Public_get_Int32_0 = GetMethod(100663309);
		NativeMethodInfoPtr_get_IsReadOnly_Public_Virtual_Final_New_get_Boolean_0 = GetMethod(100663310);
		NativeMethodInfoPtr_get_Count_Public_Virtual_Final_New_get_Int32_0 = GetMethod(100663311);
		NativeMethodInfoPtr_Clone_Public_Virtual_Final_New_Object_0 = GetMethod(100663312);
		NativeMethodInfoPtr_CopyFrom_Public_Void_IEnumerable_1_T_0 = GetMethod(100663313);
		NativeMethodInfoPtr_Contains_Public_Virtual_Final_New_Boolean_T_0 = GetMethod(100663314);
		NativeMethodInfoPtr_IndexOf_Public_Virtual_Final_New_Int32_T_0 = GetMethod(100663315);
		NativeMethodInfoPtr_Insert_Public_Virtual_Final_New_Void_Int32_T_0 = GetMethod(100663316);
		NativeMethodInfoPtr_RemoveAt_Public_Virtual_Final_New_Void_Int32_0 = GetMethod(100663317);
		NativeMethodInfoPtr_Add_Public_Virtual_Final_New_Void_T_0 = GetMethod(100663318);
		NativeMethodInfoPtr_AddRange_Public_Void_IEnumerable_1_T_0 = GetMethod(100663319);
		NativeMethodInfoPtr_Clear_Public_Virtual_Final_New_Void_0 = GetMethod(100663320);
		NativeMethodInfoPtr_CopyTo_Public_Virtual_Final_New_Void_Il2CppArrayBase_1_T_Int32_0 = GetMethod(100663321);
		NativeMethodInfoPtr_Remove_Public_Virtual_Final_New_Boolean_T_0 = GetMethod(100663322);
		NativeMethodInfoPtr_ToArray_Public_Il2CppArrayBase_1_T_0 = GetMethod(100663323);
		NativeMethodInfoPtr_GetEnumerator_Public_Virtual_Final_New_IEnumerator_1_T_0 = GetMethod(100663324);
		NativeMethodInfoPtr_System_Collections_IEnumerable_GetEnumerator_Private_Virtual_Final_New_IEnumerator_0 = GetMethod(100663325);
	}

	/// <summary>
	/// Allocation alone runs no native constructor, so the wrapper is bound to the fresh object
	/// first and the native parameterless constructor is then invoked on it.
	/// </summary>
	public unsafe ReorderableArray() : this(Il2CppInterop.Runtime.IL2CPP.il2cpp_object_new(Il2CppClassPointerStore<ReorderableArray<T>>.NativeClassPtr))
	{
		InvokeMethod(NativeMethodInfoPtr__ctor_Public_Void_0, null);
	}

	public unsafe ReorderableArray(int length) : this(Il2CppInterop.Runtime.IL2CPP.il2cpp_object_new(Il2CppClassPointerStore<ReorderableArray<T>>.NativeClassPtr))
	{
		// The argument block holds the address of the local length; the native call reads the int
		// through it while this frame is still alive.
		IntPtr* arguments = stackalloc IntPtr[1];
		arguments[0] = (IntPtr)(&length);
		InvokeMethod(NativeMethodInfoPtr__ctor_Public_Void_Int32_0, (void**)arguments);
	}

	/// <summary>
	/// Binds a wrapper to an existing native object without running any native constructor; the
	/// other constructors chain to it.
	/// </summary>
	public ReorderableArray(IntPtr pointer) : base(pointer)
	{
	}

	public unsafe Il2CppSystem.Collections.Generic.List<T> array
	{
		get
		{
			// The field is read directly from memory: object base address plus the field's offset,
			// then the stored pointer is loaded.
			IntPtr intPtr = (IntPtr)((byte*)(void*)IL2CPP.Il2CppObjectBaseToPtrNotNull(this) + (int)IL2CPP.il2cpp_field_get_offset(NativeFieldInfoPtr_array));
			IntPtr pointer = *(IntPtr*)(void*)intPtr;
			// An unset native field yields null rather than a wrapper around a zero pointer.
			if (pointer == IntPtr.Zero)
			{
				return null;
			}
			return Il2CppObjectPool.Get<Il2CppSystem.Collections.Generic.List<T>>(pointer);
		}
		set
		{
			IntPtr pointer = IL2CPP.Il2CppObjectBaseToPtrNotNull(this);
			// The write goes through the GC write barrier so the native collector records the new
			// reference held by this object.
			IL2CPP.il2cpp_gc_wbarrier_set_field(pointer, (IntPtr)((byte*)(void*)pointer + (int)IL2CPP.il2cpp_field_get_offset(NativeFieldInfoPtr_array)), IL2CPP.Il2CppObjectBaseToPtr(value));
		}
	}

	public virtual unsafe T this[int index]
	{
		get
		{
			IntPtr* arguments = stackalloc IntPtr[1];
			arguments[0] = (IntPtr)(&index);
			// The returned pointer is converted to T by the interop helper, which handles both
			// value and reference types.
			return IL2CPP.PointerToValueGeneric<T>(InvokeMethod(NativeMethodInfoPtr_get_Item_Public_Virtual_Final_New_get_T_Int32_0, (void**)arguments), false, true);
		}
		set
		{
			IntPtr* arguments = stackalloc IntPtr[2];
			arguments[0] = (IntPtr)(&index);
			// Marshalling rule shared by every T argument: value types pass the address of the
			// local, strings are converted to a native string, and other objects pass their native
			// pointer.
			arguments[1] = typeof(T).IsValueType ? (IntPtr)(&value) : (value is string ? IL2CPP.ManagedStringToIl2Cpp(value as string) : IL2CPP.Il2CppObjectBaseToPtr(value as Il2CppObjectBase));
			InvokeMethod(NativeMethodInfoPtr_set_Item_Public_Virtual_Final_New_set_Void_Int32_T_0, (void**)arguments);
		}
	}

	/// <summary>
	/// Each of these getters returns a boxed primitive; the box is unboxed and the int or bool read
	/// straight from it.
	/// </summary>
	public unsafe int Length => *(int*)(void*)IL2CPP.il2cpp_object_unbox(InvokeMethod(NativeMethodInfoPtr_get_Length_Public_get_Int32_0, null));

	public virtual unsafe bool IsReadOnly => *(bool*)(void*)IL2CPP.il2cpp_object_unbox(InvokeMethod(NativeMethodInfoPtr_get_IsReadOnly_Public_Virtual_Final_New_get_Boolean_0, null));

	public virtual unsafe int Count => *(int*)(void*)IL2CPP.il2cpp_object_unbox(InvokeMethod(NativeMethodInfoPtr_get_Count_Public_Virtual_Final_New_get_Int32_0, null));

	public virtual unsafe Il2CppSystem.Object Clone()
	{
		// The clone is created on the native side and wrapped here, or null if the native call
		// returns a zero pointer.
		return WrapResult<Il2CppSystem.Object>(InvokeMethod(NativeMethodInfoPtr_Clone_Public_Virtual_Final_New_Object_0, null));
	}

	/// <summary>
	/// Only the native pointer of the source sequence is passed; the copying itself happens in the
	/// native method.
	/// </summary>
	public unsafe void CopyFrom(Il2CppSystem.Collections.Generic.IEnumerable<T> value)
	{
		IntPtr* arguments = stackalloc IntPtr[1];
		arguments[0] = IL2CPP.Il2CppObjectBaseToPtr(value);
		InvokeMethod(NativeMethodInfoPtr_CopyFrom_Public_Void_IEnumerable_1_T_0, (void**)arguments);
	}

	public virtual unsafe bool Contains(T item)
	{
		IntPtr* arguments = stackalloc IntPtr[1];
		arguments[0] = typeof(T).IsValueType ? (IntPtr)(&item) : (item is string ? IL2CPP.ManagedStringToIl2Cpp(item as string) : IL2CPP.Il2CppObjectBaseToPtr(item as Il2CppObjectBase));
		// Same argument marshalling as the indexer setter; the boxed bool result is unboxed and
		// read.
		return *(bool*)(void*)IL2CPP.il2cpp_object_unbox(InvokeMethod(NativeMethodInfoPtr_Contains_Public_Virtual_Final_New_Boolean_T_0, (void**)arguments));
	}

	public virtual unsafe int IndexOf(T item)
	{
		IntPtr* arguments = stackalloc IntPtr[1];
		arguments[0] = typeof(T).IsValueType ? (IntPtr)(&item) : (item is string ? IL2CPP.ManagedStringToIl2Cpp(item as string) : IL2CPP.Il2CppObjectBaseToPtr(item as Il2CppObjectBase));
		// The native int result is unboxed; the value comes straight from the native method.
		return *(int*)(void*)IL2CPP.il2cpp_object_unbox(InvokeMethod(NativeMethodInfoPtr_IndexOf_Public_Virtual_Final_New_Int32_T_0, (void**)arguments));
	}

	public virtual unsafe void Insert(int index, T item)
	{
		IntPtr* arguments = stackalloc IntPtr[2];
		arguments[0] = (IntPtr)(&index);
		// Index is passed by address first and the item second, matching the native method's
		// parameter order.
		arguments[1] = typeof(T).IsValueType ? (IntPtr)(&item) : (item is string ? IL2CPP.ManagedStringToIl2Cpp(item as string) : IL2CPP.Il2CppObjectBaseToPtr(item as Il2CppObjectBase));
		InvokeMethod(NativeMethodInfoPtr_Insert_Public_Virtual_Final_New_Void_Int32_T_0, (void**)arguments);
	}

	public virtual unsafe void RemoveAt(int index)
	{
		IntPtr* arguments = stackalloc IntPtr[1];
		arguments[0] = (IntPtr)(&index);
		InvokeMethod(NativeMethodInfoPtr_RemoveAt_Public_Virtual_Final_New_Void_Int32_0, (void**)arguments);
	}

	public virtual unsafe void Add(T item)
	{
		IntPtr* arguments = stackalloc IntPtr[1];
		arguments[0] = typeof(T).IsValueType ? (IntPtr)(&item) : (item is string ? IL2CPP.ManagedStringToIl2Cpp(item as string) : IL2CPP.Il2CppObjectBaseToPtr(item as Il2CppObjectBase));
		InvokeMethod(NativeMethodInfoPtr_Add_Public_Virtual_Final_New_Void_T_0, (void**)arguments);
	}

	public unsafe void AddRange(Il2CppSystem.Collections.Generic.IEnumerable<T> items)
	{
		IntPtr* arguments = stackalloc IntPtr[1];
		arguments[0] = IL2CPP.Il2CppObjectBaseToPtr(items);
		InvokeMethod(NativeMethodInfoPtr_AddRange_Public_Void_IEnumerable_1_T_0, (void**)arguments);
	}

	public virtual unsafe void Clear()
	{
		InvokeMethod(NativeMethodInfoPtr_Clear_Public_Virtual_Final_New_Void_0, null);
	}

	/// <summary>
	/// Argument order is the native array pointer, then the address of arrayIndex, as the native
	/// signature expects.
	/// </summary>
	public virtual unsafe void CopyTo(Il2CppArrayBase<T> array, int arrayIndex)
	{
		IntPtr* arguments = stackalloc IntPtr[2];
		arguments[0] = IL2CPP.Il2CppObjectBaseToPtr(array);
		arguments[1] = (IntPtr)(&arrayIndex);
		InvokeMethod(NativeMethodInfoPtr_CopyTo_Public_Virtual_Final_New_Void_Il2CppArrayBase_1_T_Int32_0, (void**)arguments);
	}

	public virtual unsafe bool Remove(T item)
	{
		IntPtr* arguments = stackalloc IntPtr[1];
		arguments[0] = typeof(T).IsValueType ? (IntPtr)(&item) : (item is string ? IL2CPP.ManagedStringToIl2Cpp(item as string) : IL2CPP.Il2CppObjectBaseToPtr(item as Il2CppObjectBase));
		return *(bool*)(void*)IL2CPP.il2cpp_object_unbox(InvokeMethod(NativeMethodInfoPtr_Remove_Public_Virtual_Final_New_Boolean_T_0, (void**)arguments));
	}

	public unsafe Il2CppArrayBase<T> ToArray()
	{
		// The native array pointer is wrapped as a generic array view over the native elements.
		return Il2CppArrayBase<T>.WrapNativeGenericArrayPointer(InvokeMethod(NativeMethodInfoPtr_ToArray_Public_Il2CppArrayBase_1_T_0, null));
	}

	public virtual unsafe Il2CppSystem.Collections.Generic.IEnumerator<T> GetEnumerator()
	{
		return WrapResult<Il2CppSystem.Collections.Generic.IEnumerator<T>>(InvokeMethod(NativeMethodInfoPtr_GetEnumerator_Public_Virtual_Final_New_IEnumerator_1_T_0, null));
	}

	/// <summary>
	/// The native non-generic enumerator method is private, so it is reached here through a public
	/// method with this long name.
	/// </summary>
	public virtual unsafe Il2CppSystem.Collections.IEnumerator System_Collections_IEnumerable_GetEnumerator()
	{
		return WrapResult<Il2CppSystem.Collections.IEnumerator>(InvokeMethod(NativeMethodInfoPtr_System_Collections_IEnumerable_GetEnumerator_Private_Virtual_Final_New_IEnumerator_0, null));
	}

	/// <summary>
	/// Resolves a token against the closed class; only valid once the static constructor has stored
	/// that class pointer.
	/// </summary>
	private static IntPtr GetMethod(int token)
	{
		return IL2CPP.GetIl2CppMethodByToken(Il2CppClassPointerStore<ReorderableArray<T>>.NativeClassPtr, token);
	}

	private unsafe IntPtr InvokeMethod(IntPtr method, void** arguments)
	{
		// The exception slot starts at zero and is filled by the runtime if the native method
		// throws.
		IntPtr exception = default;
		IntPtr result = IL2CPP.il2cpp_runtime_invoke(method, IL2CPP.Il2CppObjectBaseToPtrNotNull(this), arguments, ref exception);
		// A native exception is raised here as a managed one, so callers never read the result of
		// a failed call.
		Il2CppException.RaiseExceptionIfNecessary(exception);
		return result;
	}

	/// <summary>
	/// Zero pointers become null; any other pointer is handed to the object pool, which supplies
	/// the wrapper of type TResult.
	/// </summary>
	private static TResult WrapResult<TResult>(IntPtr pointer) where TResult : Il2CppObjectBase
	{
		if (pointer == IntPtr.Zero)
		{
			return null;
		}
		return Il2CppObjectPool.Get<TResult>(pointer);
	}
}
