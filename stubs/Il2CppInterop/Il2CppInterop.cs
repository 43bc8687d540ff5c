// Stand-in for Il2CppInterop's runtime: the IL2CPP calls that the proxies make, the class pointer
// store, the object pool, native exceptions raised as managed ones, and the object and array
// wrappers; plus the host's part, loading the native runtime. All of it works on the native memory
// of the stand-in runtime in Native.cs.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Il2CppInterop.Common.Attributes
{
	/// <summary>The native name of a proxy type whose own name had to be changed.</summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
	public sealed class ObfuscatedNameAttribute(string obfuscatedName) : Attribute
	{
		public readonly string ObfuscatedName = obfuscatedName;
	}
}

namespace Il2CppInterop.Runtime.Attributes
{
	// 001's proxies import this namespace but use nothing from it.
	internal static class NamespaceMarker
	{
	}
}

namespace Il2CppInterop.Runtime
{
	using Il2CppInterop.Runtime.InteropTypes;
	using Il2CppInterop.Runtime.Runtime;

	/// <summary>The host's part: the game process would start the native runtime with its assemblies loaded.</summary>
	public static class NativeHost
	{
		static bool loaded;

		/// <summary>Registers mscorlib's classes and the library's native classes; later calls do nothing.</summary>
		public static void Load()
		{
			if (loaded)
				return;
			loaded = true;
			Native.RegisterCorlib();
			NativeReorderableList.Register();
		}
	}

	public static unsafe class IL2CPP
	{
		public static IntPtr GetIl2CppClass(string assemblyName, string namespaze, string className) => Native.Find(assemblyName, namespaze, className).Handle;

		public static IntPtr GetIl2CppNestedType(IntPtr enclosingType, string nestedTypeName) =>
			Native.Class(enclosingType).Nested.Find(c => c.Name == nestedTypeName)?.Handle ?? throw new TypeLoadException($"no nested type {nestedTypeName}");

		public static IntPtr GetIl2CppField(IntPtr clazz, string fieldName) =>
			Native.Class(clazz).Fields.TryGetValue(fieldName, out IntPtr field) ? field : throw new MissingFieldException(Native.Class(clazz).Name, fieldName);

		public static IntPtr GetIl2CppMethodByToken(IntPtr clazz, int token) =>
			Native.Class(clazz).Methods.TryGetValue(token, out IntPtr method) ? method : throw new MissingMethodException($"no method with token {token} in {Native.Class(clazz).Name}");

		public static IntPtr il2cpp_class_get_type(IntPtr klass) => *(IntPtr*)Native.Class(klass).Handle;
		public static IntPtr il2cpp_class_from_type(IntPtr type) => Native.Class(*(IntPtr*)type).Handle;
		/// <summary>The stand-in's classes have no static initializers to run; the class is only checked.</summary>
		public static void il2cpp_runtime_class_init(IntPtr klass) => Native.Class(klass);
		public static IntPtr il2cpp_object_new(IntPtr klass) => Native.New(Native.Class(klass));
		public static IntPtr il2cpp_object_unbox(IntPtr obj) => obj + Native.Header;
		public static uint il2cpp_field_get_offset(IntPtr field) => (uint)Native.Field(field).Offset;

		public static void il2cpp_field_static_get_value(IntPtr field, void* value)
		{
			NativeField f = Native.Field(field);
			Buffer.MemoryCopy((void*)f.StaticData, value, f.Type.ElementSize, f.Type.ElementSize);
		}

		/// <summary>The stand-in has no collector, so the write barrier is a plain store.</summary>
		public static void il2cpp_gc_wbarrier_set_field(IntPtr obj, IntPtr targetAddress, IntPtr value) => *(IntPtr*)targetAddress = value;
		public static IntPtr il2cpp_runtime_invoke(IntPtr method, IntPtr obj, void** param, ref IntPtr exc) => Native.Invoke(method, obj, param, ref exc);
		public static IntPtr Il2CppObjectBaseToPtr(Il2CppObjectBase obj) => obj?.Pointer ?? IntPtr.Zero;
		public static IntPtr Il2CppObjectBaseToPtrNotNull(Il2CppObjectBase obj) => obj?.Pointer ?? throw new NullReferenceException("The native object is null.");
		public static IntPtr ManagedStringToIl2Cpp(string str) => Native.NewString(str);

		/// <summary>
		/// A native method's result as T: a value type unboxed, a string read, an object wrapped by the
		/// pool, zero as null. The proxies pass only results, never a field pointer, with value types boxed.
		/// </summary>
		public static T PointerToValueGeneric<T>(IntPtr pointer, bool isFieldPointer, bool valueTypeWouldBeBoxed)
		{
			if (typeof(T).IsValueType)
				return Unsafe.Read<T>((void*)il2cpp_object_unbox(pointer));
			if (pointer == IntPtr.Zero)
				return default;
			if (typeof(T) == typeof(string))
				return (T)(object)Native.ReadString(pointer);
			return (T)(object)Il2CppObjectPool.Get(typeof(T), pointer);
		}
	}

	/// <summary>
	/// The native class of T. Primitives and strings are mscorlib's System classes; for a proxy type
	/// its own static constructor sets the pointer, so the store runs it.
	/// </summary>
	public static class Il2CppClassPointerStore<T>
	{
		public static IntPtr NativeClassPtr;

		static Il2CppClassPointerStore()
		{
			if (typeof(T).IsPrimitive || typeof(T) == typeof(string))
				NativeClassPtr = Native.Find(Native.Corlib, "System", typeof(T).Name).Handle;
			else
				RuntimeHelpers.RunClassConstructor(typeof(T).TypeHandle);
		}
	}

	/// <summary>A native exception raised as a managed one, carrying its class and message.</summary>
	public class Il2CppException(IntPtr exception) : Exception(Native.Describe(exception))
	{
		public static void RaiseExceptionIfNecessary(IntPtr returnedException)
		{
			if (returnedException != IntPtr.Zero)
				throw new Il2CppException(returnedException);
		}
	}
}

namespace Il2CppInterop.Runtime.Runtime
{
	using Il2CppInterop.Runtime.InteropTypes;

	/// <summary>One wrapper per native object, made through the wrapper type's (IntPtr) constructor.</summary>
	public static class Il2CppObjectPool
	{
		static readonly Dictionary<IntPtr, Il2CppObjectBase> wrappers = new();

		public static T Get<T>(IntPtr ptr) where T : Il2CppObjectBase => (T)Get(typeof(T), ptr);

		internal static Il2CppObjectBase Get(Type type, IntPtr ptr)
		{
			if (!wrappers.TryGetValue(ptr, out Il2CppObjectBase wrapper) || !type.IsInstanceOfType(wrapper))
				wrappers[ptr] = wrapper = (Il2CppObjectBase)Activator.CreateInstance(type, ptr);
			return wrapper;
		}
	}
}

namespace Il2CppInterop.Runtime.InteropTypes
{
	/// <summary>A managed wrapper holding the pointer of its native object.</summary>
	public abstract class Il2CppObjectBase(IntPtr pointer)
	{
		internal readonly IntPtr Pointer = pointer;
	}
}

namespace Il2CppInterop.Runtime.InteropTypes.Arrays
{
	/// <summary>A native array of T, read in place.</summary>
	public class Il2CppArrayBase<T>(IntPtr pointer) : Il2CppObjectBase(pointer)
	{
		public static Il2CppArrayBase<T> WrapNativeGenericArrayPointer(IntPtr pointer) => pointer == IntPtr.Zero ? null : new Il2CppArrayBase<T>(pointer);

		public int Length => (int)Native.ArrayLength(Pointer);

		public T this[int index] => index >= 0 && index < Length
			? IL2CPP.PointerToValueGeneric<T>(Native.Load(Native.ArrayElement(Pointer), Native.ArraySlot(Pointer, index)), false, true)
			: throw new IndexOutOfRangeException();
	}

	/// <summary>A native array of object pointers, filled from a managed array of wrappers.</summary>
	public class Il2CppReferenceArray<T>(T[] items) : Il2CppArrayBase<T>(NewArray(items)) where T : Il2CppObjectBase
	{
		static unsafe IntPtr NewArray(T[] items)
		{
			IntPtr array = Native.NewArray(Native.Class(Il2CppClassPointerStore<T>.NativeClassPtr), items.Length);
			for (int i = 0; i < items.Length; i++)
				*(IntPtr*)Native.ArraySlot(array, i) = IL2CPP.Il2CppObjectBaseToPtr(items[i]);
			return array;
		}
	}
}
