// Stand-in for the IL2CPP native runtime: classes registered by assembly, namespace and name (nested
// types, generic instances, fields at offsets, static storage, methods by metadata token), objects,
// boxes, strings, arrays and lists laid out in memory allocated here, and native exceptions. Nothing
// is freed: the stand-in has no collector.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Il2CppInterop.Runtime;

/// <summary>Native code of a method: the object and the argument pointers in, an object pointer or zero out.</summary>
internal unsafe delegate IntPtr NativeCode(IntPtr self, IntPtr* arguments);

/// <summary>A field: an instance field at its offset, or a static one with its own storage.</summary>
internal sealed record NativeField(string Name, NativeClass Type, int Offset, IntPtr StaticData);

internal sealed class NativeClass
{
	public IntPtr Handle, TypeHandle;
	public string Assembly, Namespace, Name;
	public NativeClass Declaring, Definition, Element;
	public NativeClass[] Arguments = Array.Empty<NativeClass>();
	/// <summary>Bytes of a value, or of an instance with its header.</summary>
	public int Size;
	public bool IsValueType;
	/// <summary>For a generic definition: fills in each of its instances.</summary>
	public Action<NativeClass> Construct;
	public readonly List<NativeClass> Nested = new();
	public readonly Dictionary<string, IntPtr> Fields = new();
	public readonly Dictionary<int, IntPtr> Methods = new();
	public int ElementSize => IsValueType ? Size : IntPtr.Size;
}

/// <summary>A native exception on its way out of native code; il2cpp_runtime_invoke hands it to its caller.</summary>
internal sealed class NativeThrow(IntPtr obj) : Exception
{
	public readonly IntPtr Object = obj;
}

internal static unsafe class Native
{
	/// <summary>Every object starts with its class pointer and a monitor word.</summary>
	public const int Header = 16;
	// An array: header, length, then its elements. A list: header, its items array, its size.
	const int ArrayData = Header + 8, ListItems = Header, ListSize = Header + 8;
	public const string Corlib = "mscorlib.dll";

	static readonly Dictionary<IntPtr, NativeClass> classes = new();
	static readonly Dictionary<IntPtr, NativeField> fields = new();
	static readonly Dictionary<IntPtr, NativeCode> methods = new();
	static readonly Dictionary<string, NativeClass> constructed = new();
	static readonly Dictionary<IntPtr, IntPtr> typeObjects = new();
	public static NativeClass Int32, Boolean, String, ListDefinition, EnumeratorDefinition;

	public static IntPtr Alloc(long size) => (IntPtr)NativeMemory.AllocZeroed((nuint)size);

	public static void RegisterCorlib()
	{
		Register(Corlib, "System", "Object", Header);
		Int32 = Register(Corlib, "System", "Int32", sizeof(int), true);
		Boolean = Register(Corlib, "System", "Boolean", sizeof(bool), true);
		String = Register(Corlib, "System", "String", Header);
		Register(Corlib, "System", "Type", Header + IntPtr.Size);
		foreach (string name in new[] { "ArgumentException", "ArgumentNullException", "ArgumentOutOfRangeException", "NullReferenceException" })
			Register(Corlib, "System", name, Header + IntPtr.Size);
		ListDefinition = Register(Corlib, "System.Collections.Generic", "List`1", 0);
		ListDefinition.Construct = c => c.Size = Header + 16;
		EnumeratorDefinition = Register(Corlib, "System.Collections.Generic", "Enumerator", 0, declaring: ListDefinition);
		EnumeratorDefinition.Construct = c => c.Size = Header + 16;
	}

	// Classes: a class block points at its type block, and the type block back at the class.
	public static NativeClass Register(string assembly, string ns, string name, int size, bool valueType = false, NativeClass declaring = null)
	{
		NativeClass c = new() { Handle = Alloc(IntPtr.Size), TypeHandle = Alloc(IntPtr.Size), Assembly = assembly, Namespace = ns, Name = name, Size = size, IsValueType = valueType, Declaring = declaring };
		*(IntPtr*)c.Handle = c.TypeHandle;
		*(IntPtr*)c.TypeHandle = c.Handle;
		classes[c.Handle] = c;
		declaring?.Nested.Add(c);
		return c;
	}

	public static NativeClass Class(IntPtr handle) =>
		classes.TryGetValue(handle, out NativeClass c) ? c : throw new ArgumentException($"0x{handle:X} is no native class (is the runtime loaded?)");

	public static NativeClass Find(string assembly, string ns, string name) =>
		classes.Values.FirstOrDefault(c => c.Assembly == assembly && c.Namespace == ns && c.Name == name && c.Declaring == null && c.Definition == null && c.Element == null)
		?? throw new TypeLoadException($"no native class {ns}.{name} in {assembly} (is the runtime loaded?)");

	public static NativeClass ClassOf(IntPtr obj) => Class(*(IntPtr*)obj);

	public static NativeClass Instantiate(NativeClass definition, params NativeClass[] arguments)
	{
		string key = definition.Handle + "[" + string.Join(",", arguments.Select(a => a.Handle)) + "]";
		if (constructed.TryGetValue(key, out NativeClass c))
			return c;
		if (definition.Construct == null || arguments.Length != 1)
			throw new ArgumentException($"{definition.Name} is no generic definition of one argument");
		c = Register(definition.Assembly, definition.Namespace, definition.Name, 0, definition.IsValueType);
		c.Declaring = definition.Declaring;
		c.Definition = definition;
		c.Arguments = arguments;
		constructed[key] = c;
		definition.Construct(c);
		return c;
	}

	public static IntPtr AddField(NativeClass c, string name, NativeClass type, int offset) => AddField(c, new NativeField(name, type, offset, IntPtr.Zero));
	public static IntPtr AddStaticField(NativeClass c, string name, NativeClass type) => AddField(c, new NativeField(name, type, 0, Alloc(type.ElementSize)));

	static IntPtr AddField(NativeClass c, NativeField field)
	{
		IntPtr handle = Alloc(IntPtr.Size);
		fields[handle] = field;
		c.Fields[field.Name] = handle;
		return handle;
	}

	public static NativeField Field(IntPtr handle) => fields.TryGetValue(handle, out NativeField f) ? f : throw new ArgumentException($"0x{handle:X} is no native field");

	/// <summary>A method block holds its metadata token, by which callers find it; the name only says what it is.</summary>
	public static void AddMethod(NativeClass c, int token, string name, NativeCode code)
	{
		IntPtr handle = Alloc(sizeof(int));
		*(int*)handle = token;
		methods[handle] = code;
		c.Methods[token] = handle;
	}

	public static IntPtr Invoke(IntPtr method, IntPtr obj, void** arguments, ref IntPtr exception)
	{
		if (!methods.TryGetValue(method, out NativeCode code))
			throw new ArgumentException($"0x{method:X} is no native method");
		try
		{
			return code(obj, (IntPtr*)arguments);
		}
		catch (NativeThrow thrown)
		{
			exception = thrown.Object;
			return IntPtr.Zero;
		}
	}

	// Objects, boxes, strings.
	public static IntPtr New(NativeClass c)
	{
		IntPtr obj = Alloc(c.Size);
		*(IntPtr*)obj = c.Handle;
		return obj;
	}

	public static IntPtr Box(NativeClass c, void* value)
	{
		IntPtr obj = Alloc(Header + c.Size);
		*(IntPtr*)obj = c.Handle;
		Buffer.MemoryCopy(value, (void*)(obj + Header), c.Size, c.Size);
		return obj;
	}

	public static IntPtr BoxInt(int value) => Box(Int32, &value);
	public static IntPtr BoxBool(bool value) => Box(Boolean, &value);

	public static IntPtr NewString(string text)
	{
		IntPtr obj = Alloc(Header + sizeof(int) + 2L * text.Length);
		*(IntPtr*)obj = String.Handle;
		*(int*)(obj + Header) = text.Length;
		fixed (char* chars = text)
			Buffer.MemoryCopy(chars, (void*)(obj + Header + sizeof(int)), 2L * text.Length, 2L * text.Length);
		return obj;
	}

	public static string ReadString(IntPtr obj) => new((char*)(obj + Header + sizeof(int)), 0, *(int*)(obj + Header));

	/// <summary>The System.Type object of a type handle: one per type, holding the handle after its header.</summary>
	public static IntPtr TypeObject(IntPtr typeHandle)
	{
		if (!typeObjects.TryGetValue(typeHandle, out IntPtr obj))
		{
			Class(*(IntPtr*)typeHandle);
			obj = typeObjects[typeHandle] = New(Find(Corlib, "System", "Type"));
			*(IntPtr*)(obj + Header) = typeHandle;
		}
		return obj;
	}

	// Native exceptions: an object of the exception class holding its message string.
	public static IntPtr Throw(string name, string message)
	{
		IntPtr obj = New(Find(Corlib, "System", name));
		*(IntPtr*)(obj + Header) = NewString(message);
		throw new NativeThrow(obj);
	}

	public static string Describe(IntPtr exception)
	{
		NativeClass c = ClassOf(exception);
		IntPtr message = *(IntPtr*)(exception + Header);
		return $"{c.Namespace}.{c.Name}: {(message == IntPtr.Zero ? "" : ReadString(message))}";
	}

	// Elements as a method takes them: a value type by a pointer to its bytes, a reference as the object pointer.
	public static void Store(NativeClass element, IntPtr slot, IntPtr argument)
	{
		if (element.IsValueType)
			Buffer.MemoryCopy((void*)argument, (void*)slot, element.Size, element.Size);
		else
			*(IntPtr*)slot = argument;
	}

	/// <summary>An element as a method returns it: a value type boxed, a reference as it is.</summary>
	public static IntPtr Load(NativeClass element, IntPtr slot) => element.IsValueType ? Box(element, (void*)slot) : *(IntPtr*)slot;

	public static bool Same(NativeClass element, IntPtr slot, IntPtr argument)
	{
		if (element.IsValueType)
			return new ReadOnlySpan<byte>((void*)slot, element.Size).SequenceEqual(new ReadOnlySpan<byte>((void*)argument, element.Size));
		IntPtr obj = *(IntPtr*)slot;
		return obj == argument || element == String && obj != IntPtr.Zero && argument != IntPtr.Zero && ReadString(obj) == ReadString(argument);
	}

	// Arrays.
	public static NativeClass ArrayClass(NativeClass element)
	{
		string key = element.Handle + "[]";
		if (!constructed.TryGetValue(key, out NativeClass c))
		{
			c = constructed[key] = Register(element.Assembly, element.Namespace, element.Name + "[]", 0);
			c.Element = element;
		}
		return c;
	}

	public static IntPtr NewArray(NativeClass element, long length)
	{
		IntPtr array = Alloc(ArrayData + length * element.ElementSize);
		*(IntPtr*)array = ArrayClass(element).Handle;
		*(long*)(array + Header) = length;
		return array;
	}

	public static long ArrayLength(IntPtr array) => *(long*)(array + Header);
	public static NativeClass ArrayElement(IntPtr array) => ClassOf(array).Element;
	public static IntPtr ArraySlot(IntPtr array, long index) => array + ArrayData + (int)index * ArrayElement(array).ElementSize;

	// Lists: a List`1 instance over an items array that grows by doubling.
	public static IntPtr ListNew(NativeClass element, int size)
	{
		IntPtr list = New(Instantiate(ListDefinition, element));
		*(IntPtr*)(list + ListItems) = NewArray(element, Math.Max(size, 4));
		*(int*)(list + ListSize) = size;
		return list;
	}

	public static NativeClass ListElement(IntPtr list) => ClassOf(list).Arguments[0];
	public static int ListCount(IntPtr list) => *(int*)(list + ListSize);
	public static IntPtr ListSlot(IntPtr list, int index) => ArraySlot(*(IntPtr*)(list + ListItems), index);

	static void ListReserve(IntPtr list, int size)
	{
		IntPtr items = *(IntPtr*)(list + ListItems);
		if (size <= ArrayLength(items))
			return;
		IntPtr grown = NewArray(ListElement(list), Math.Max(size, 2 * ArrayLength(items)));
		long bytes = ListCount(list) * (long)ListElement(list).ElementSize;
		Buffer.MemoryCopy((void*)(items + ArrayData), (void*)(grown + ArrayData), bytes, bytes);
		*(IntPtr*)(list + ListItems) = grown;
	}

	static void ListMove(IntPtr list, int from, int to)
	{
		long bytes = (ListCount(list) - from) * (long)ListElement(list).ElementSize;
		Buffer.MemoryCopy((void*)ListSlot(list, from), (void*)ListSlot(list, to), bytes, bytes);
	}

	public static void ListInsert(IntPtr list, int index, IntPtr argument)
	{
		ListReserve(list, ListCount(list) + 1);
		ListMove(list, index, index + 1);
		*(int*)(list + ListSize) += 1;
		Store(ListElement(list), ListSlot(list, index), argument);
	}

	public static void ListRemoveAt(IntPtr list, int index)
	{
		ListMove(list, index + 1, index);
		*(int*)(list + ListSize) -= 1;
		new Span<byte>((void*)ListSlot(list, ListCount(list)), ListElement(list).ElementSize).Clear();
	}

	public static void ListClear(IntPtr list)
	{
		new Span<byte>((void*)ListSlot(list, 0), ListCount(list) * ListElement(list).ElementSize).Clear();
		*(int*)(list + ListSize) = 0;
	}

	/// <summary>Appends the source list's elements; the source may be the list itself.</summary>
	public static void ListAddRange(IntPtr list, IntPtr source)
	{
		int count = ListCount(source), size = ListCount(list);
		ListReserve(list, size + count);
		long bytes = count * (long)ListElement(list).ElementSize;
		Buffer.MemoryCopy((void*)ListSlot(source, 0), (void*)ListSlot(list, size), bytes, bytes);
		*(int*)(list + ListSize) = size + count;
	}

	/// <summary>An enumerator over a list: the list after the header, then the index, before the first at -1.</summary>
	public static IntPtr NewEnumerator(IntPtr list)
	{
		IntPtr enumerator = New(Instantiate(EnumeratorDefinition, ListElement(list)));
		*(IntPtr*)(enumerator + Header) = list;
		*(int*)(enumerator + Header + 8) = -1;
		return enumerator;
	}

	public static bool MoveNext(IntPtr enumerator)
	{
		int index = *(int*)(enumerator + Header + 8);
		IntPtr list = *(IntPtr*)(enumerator + Header);
		if (index < ListCount(list))
			*(int*)(enumerator + Header + 8) = ++index;
		return index < ListCount(list);
	}

	public static IntPtr Current(IntPtr enumerator)
	{
		int index = *(int*)(enumerator + Header + 8);
		IntPtr list = *(IntPtr*)(enumerator + Header);
		if (index < 0 || index >= ListCount(list))
			throw new InvalidOperationException("Enumeration has either not started or has already finished.");
		return Load(ListElement(list), ListSlot(list, index));
	}
}
