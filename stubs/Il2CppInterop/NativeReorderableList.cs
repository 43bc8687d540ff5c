// Stand-in for the native classes of Malee.ReorderableList.dll as the IL2CPP runtime holds them,
// written from the proxy's names and calls: ReorderableArray`1 over a native list (its methods at
// tokens 100663305 to 100663325), and <PrivateImplementationDetails> with its two static blocks of
// 58 and 163 bytes. What the blocks hold is not known, so they hold zero bytes.
using System;

namespace Il2CppInterop.Runtime;

/// <summary>
/// Registers the ReorderableArray`1 definition and the details class with its two static fields.
/// Each time a closed ReorderableArray`1 is instantiated, Construct sizes it to the header plus one
/// pointer and adds its methods as delegates over the native list held in that slot. RegisterCorlib
/// must run first, as NativeHost.Load orders it, because instances build List`1 classes. Errors are
/// raised as mscorlib exception objects through Native.Throw, which Native.Invoke turns into the
/// caller's exception pointer with a zero result. While that slot is still zero, any method that
/// reads the list raises NullReferenceException.
/// </summary>
internal static unsafe class NativeReorderableList
{
	const string Assembly = "Malee.ReorderableList.dll";
	const string OutOfRange = "Index was out of range. Must be non-negative and less than the size of the collection.";

	public static void Register()
	{
		NativeClass details = Native.Register(Assembly, "", "<PrivateImplementationDetails>", Native.Header);
		NativeClass size58 = Native.Register(Assembly, "", "__StaticArrayInitTypeSize=58", 58, true, details);
		NativeClass size163 = Native.Register(Assembly, "", "__StaticArrayInitTypeSize=163", 163, true, details);
		Native.AddStaticField(details, "22B1174F347095985B4EA6A53A2B5508695800689F7C6F1892AF3A0A3642BE4E", size163);
		Native.AddStaticField(details, "D3460598BAEA6440B4EA9A1D54E342BE95C89D3296BA5678EF704607B7D8B64F", size58);
		Native.Register(Assembly, "Malee", "ReorderableArray`1", 0).Construct = Construct;
	}

	/// <summary>Fills in ReorderableArray`1 closed over one element class: its list field and its methods.</summary>
	static void Construct(NativeClass c)
	{
		NativeClass element = c.Arguments[0];
		c.Size = Native.Header + IntPtr.Size;
		Native.AddField(c, "array", Native.Instantiate(Native.ListDefinition, element), Native.Header);
		Native.AddMethod(c, 100663305, ".ctor", (self, a) => SetList(self, Native.ListNew(element, 0)));
		Native.AddMethod(c, 100663306, ".ctor", (self, a) => SetList(self, Native.ListNew(element, *(int*)a[0] >= 0 ? *(int*)a[0] : Fail("length"))));
		Native.AddMethod(c, 100663307, "get_Item", (self, a) => Native.Load(element, Native.ListSlot(List(self), Index(self, a[0], 0))));
		Native.AddMethod(c, 100663308, "set_Item", (self, a) => Done(() => Native.Store(element, Native.ListSlot(List(self), Index(self, a[0], 0)), a[1])));
		Native.AddMethod(c, 100663309, "get_Length", (self, a) => Native.BoxInt(Native.ListCount(List(self))));
		Native.AddMethod(c, 100663310, "get_IsReadOnly", (self, a) => Native.BoxBool(false));
		Native.AddMethod(c, 100663311, "get_Count", (self, a) => Native.BoxInt(Native.ListCount(List(self))));
		Native.AddMethod(c, 100663312, "Clone", (self, a) =>
		{
			IntPtr clone = Native.New(c);
			SetList(clone, Native.ListNew(element, 0));
			Native.ListAddRange(List(clone), List(self));
			return clone;
		});
		Native.AddMethod(c, 100663313, "CopyFrom", (self, a) =>
		{
			IntPtr source = Source(a[0]);
			return Done(() => { Native.ListClear(List(self)); Native.ListAddRange(List(self), source); });
		});
		Native.AddMethod(c, 100663314, "Contains", (self, a) => Native.BoxBool(IndexOf(self, a[0]) >= 0));
		Native.AddMethod(c, 100663315, "IndexOf", (self, a) => Native.BoxInt(IndexOf(self, a[0])));
		Native.AddMethod(c, 100663316, "Insert", (self, a) => Done(() => Native.ListInsert(List(self), Index(self, a[0], 1), a[1])));
		Native.AddMethod(c, 100663317, "RemoveAt", (self, a) => Done(() => Native.ListRemoveAt(List(self), Index(self, a[0], 0))));
		Native.AddMethod(c, 100663318, "Add", (self, a) => Done(() => Native.ListInsert(List(self), Native.ListCount(List(self)), a[0])));
		Native.AddMethod(c, 100663319, "AddRange", (self, a) => Done(() => Native.ListAddRange(List(self), Source(a[0]))));
		Native.AddMethod(c, 100663320, "Clear", (self, a) => Done(() => Native.ListClear(List(self))));
		Native.AddMethod(c, 100663321, "CopyTo", (self, a) =>
		{
			IntPtr target = a[0] != IntPtr.Zero ? a[0] : Native.Throw("ArgumentNullException", "Value cannot be null. (Parameter 'array')");
			int at = *(int*)a[1], count = Native.ListCount(List(self));
			if (Native.ArrayElement(target) != element || at < 0 || at + count > Native.ArrayLength(target))
				Native.Throw("ArgumentException", "Destination array was not long enough or of another element type.");
			long bytes = count * (long)element.ElementSize;
			Buffer.MemoryCopy((void*)Native.ListSlot(List(self), 0), (void*)Native.ArraySlot(target, at), bytes, bytes);
			return IntPtr.Zero;
		});
		Native.AddMethod(c, 100663322, "Remove", (self, a) =>
		{
			int index = IndexOf(self, a[0]);
			if (index >= 0)
				Native.ListRemoveAt(List(self), index);
			return Native.BoxBool(index >= 0);
		});
		Native.AddMethod(c, 100663323, "ToArray", (self, a) =>
		{
			int count = Native.ListCount(List(self));
			IntPtr array = Native.NewArray(element, count);
			long bytes = count * (long)element.ElementSize;
			Buffer.MemoryCopy((void*)Native.ListSlot(List(self), 0), (void*)Native.ArraySlot(array, 0), bytes, bytes);
			return array;
		});
		Native.AddMethod(c, 100663324, "GetEnumerator", (self, a) => Native.NewEnumerator(List(self)));
		Native.AddMethod(c, 100663325, "System.Collections.IEnumerable.GetEnumerator", (self, a) => Native.NewEnumerator(List(self)));
	}

	static IntPtr List(IntPtr self)
	{
		IntPtr list = *(IntPtr*)(self + Native.Header);
		return list != IntPtr.Zero ? list : Native.Throw("NullReferenceException", "Object reference not set to an instance of an object.");
	}

	static IntPtr SetList(IntPtr self, IntPtr list)
	{
		*(IntPtr*)(self + Native.Header) = list;
		return IntPtr.Zero;
	}

	static IntPtr Done(Action action)
	{
		action();
		return IntPtr.Zero;
	}

	static int Fail(string parameter)
	{
		Native.Throw("ArgumentOutOfRangeException", $"{OutOfRange} (Parameter '{parameter}')");
		return 0;
	}

	/// <summary>The index argument, checked against the count (plus one where inserting at the end is allowed).</summary>
	static int Index(IntPtr self, IntPtr argument, int extra)
	{
		int index = *(int*)argument;
		return index >= 0 && index < Native.ListCount(List(self)) + extra ? index : Fail("index");
	}

	static int IndexOf(IntPtr self, IntPtr item)
	{
		IntPtr list = List(self);
		for (int i = 0; i < Native.ListCount(list); i++)
			if (Native.Same(Native.ListElement(list), Native.ListSlot(list, i), item))
				return i;
		return -1;
	}

	/// <summary>The enumerable argument: a native list; null raises ArgumentNullException.</summary>
	static IntPtr Source(IntPtr enumerable)
	{
		if (enumerable == IntPtr.Zero)
			Native.Throw("ArgumentNullException", "Value cannot be null. (Parameter 'collection')");
		if (Native.ClassOf(enumerable).Definition != Native.ListDefinition)
			Native.Throw("ArgumentException", "The collection is not a native list.");
		return enumerable;
	}
}
