// Stand-in for Il2CppSystem, the proxies of mscorlib's classes: Object, Type, the generic List and
// the enumerable and enumerator interfaces, as wrappers of native objects of the stand-in runtime.
using System;
using System.Runtime.CompilerServices;

using Il2CppInterop.Runtime;
using Il2CppInterop.Runtime.InteropTypes;
using Il2CppInterop.Runtime.InteropTypes.Arrays;
using Il2CppInterop.Runtime.Runtime;

namespace Il2CppSystem
{
	public class Object(IntPtr pointer) : Il2CppObjectBase(pointer);

	public struct RuntimeTypeHandle
	{
		public IntPtr value;
	}

	/// <summary>A native System.Type object: its type handle lies after the object header.</summary>
	public class Type(IntPtr pointer) : Object(pointer)
	{
		static Type()
		{
			Il2CppClassPointerStore<Type>.NativeClassPtr = IL2CPP.GetIl2CppClass(Native.Corlib, "System", "Type");
		}

		public static Type internal_from_handle(IntPtr handle) => Il2CppObjectPool.Get<Type>(Native.TypeObject(handle));

		public unsafe RuntimeTypeHandle TypeHandle => new() { value = *(IntPtr*)(IL2CPP.Il2CppObjectBaseToPtrNotNull(this) + Native.Header) };

		/// <summary>Closes this generic definition over the classes of the native Type objects in the array.</summary>
		public unsafe Type MakeGenericType(Il2CppReferenceArray<Type> typeArguments)
		{
			NativeClass[] arguments = new NativeClass[typeArguments.Length];
			for (int i = 0; i < arguments.Length; i++)
				arguments[i] = Native.Class(IL2CPP.il2cpp_class_from_type(typeArguments[i].TypeHandle.value));
			NativeClass definition = Native.Class(IL2CPP.il2cpp_class_from_type(TypeHandle.value));
			return internal_from_handle(IL2CPP.il2cpp_class_get_type(Native.Instantiate(definition, arguments).Handle));
		}
	}
}

namespace Il2CppSystem.Collections
{
	public class IEnumerator(IntPtr pointer) : Object(pointer)
	{
		public bool MoveNext() => Native.MoveNext(IL2CPP.Il2CppObjectBaseToPtrNotNull(this));
	}
}

namespace Il2CppSystem.Collections.Generic
{
	public class IEnumerable<T>(IntPtr pointer) : Object(pointer);

	public class IEnumerator<T>(IntPtr pointer) : Collections.IEnumerator(pointer)
	{
		public T Current => IL2CPP.PointerToValueGeneric<T>(Native.Current(IL2CPP.Il2CppObjectBaseToPtrNotNull(this)), false, true);
	}

	/// <summary>A native List`1 of T; as in mscorlib it is an enumerable of T.</summary>
	public class List<T>(IntPtr pointer) : IEnumerable<T>(pointer)
	{
		public List() : this(Native.ListNew(Native.Class(Il2CppClassPointerStore<T>.NativeClassPtr), 0))
		{
		}

		public int Count => Native.ListCount(IL2CPP.Il2CppObjectBaseToPtrNotNull(this));

		public unsafe void Add(T item) => Native.ListInsert(IL2CPP.Il2CppObjectBaseToPtrNotNull(this), Count,
			typeof(T).IsValueType ? (IntPtr)Unsafe.AsPointer(ref item) : (item is string ? IL2CPP.ManagedStringToIl2Cpp(item as string) : IL2CPP.Il2CppObjectBaseToPtr(item as Il2CppObjectBase)));
	}
}
