/*
 * Tests a ReorderableArray wrapper whose operations go through to a native IL2CPP list. The native
 * host is loaded before each test, and test parallelization is off for the assembly. The tests
 * cover ordering, cloning, copying, native exceptions surfacing as Il2CppException, and null
 * handling.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Il2CppInterop.Runtime;
using Malee;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Malee.Tests;

public class ReorderableArrayTests
{
	/// <summary>
	/// xUnit builds a new instance for each test, so this load runs before every test.
	/// </summary>
	public ReorderableArrayTests() => NativeHost.Load();

	/// <summary>
	/// Reads the items by enumeration into a managed list, so Assert.Equal can compare them as a
	/// sequence.
	/// </summary>
	static List<T> Enumerate<T>(ReorderableArray<T> items)
	{
		var read = new List<T>();
		foreach (T item in items)
			read.Add(item);
		return read;
	}

	[Fact]
	public void KeepsItsItemsInOrderThroughTheProxy()
	{
		var numbers = new ReorderableArray<int>();
		numbers.Add(3);
		numbers.Add(1);
		numbers.Add(4);
		// Trace: [3,1,4] becomes [3,9,1,4] after the insert, [3,9,1,5] after the set, [3,9,5]
		// after the remove, and [3,9,5,2,6] after AddRange.
		numbers.Insert(1, 9);
		numbers[3] = 5;
		Assert.True(numbers.Remove(1));
		var list = new Il2CppSystem.Collections.Generic.List<int>();
		list.Add(2);
		list.Add(6);
		numbers.AddRange(list);
		Assert.Equal(new[] { 3, 9, 5, 2, 6 }, Enumerate(numbers));
		Assert.Equal(3, numbers.IndexOf(2));
		Assert.True(numbers.Contains(9));
		Assert.False(numbers.Contains(1));

		// The clone still holds the old five items after CopyFrom, so it has its own storage.
		var clone = new ReorderableArray<int>(IL2CPP.Il2CppObjectBaseToPtr(numbers.Clone()));
		numbers.CopyFrom(list);
		// A sized array yields four zeros, so copying [2,6] at offset 2 gives [0,0,2,6].
		var target = new ReorderableArray<int>(4).ToArray();
		numbers.CopyTo(target, 2);
		Assert.Equal(new[] { 2, 6 }, Enumerate(numbers));
		Assert.Equal(new[] { 3, 9, 5, 2, 6 }, Enumerate(clone));
		Assert.Equal(new[] { 0, 0, 2, 6 }, new[] { target[0], target[1], target[2], target[3] });

		var words = new ReorderableArray<string>();
		words.Add("nail");
		words.Add("screw");
		Assert.Equal(1, words.IndexOf("screw"));
		Assert.Equal(new[] { "nail", "screw" }, Enumerate(words));
	}

	[Fact]
	public void RemovedOrOutOfRangeIndexRaisesTheNativeException()
	{
		var numbers = new ReorderableArray<int>();
		numbers.Add(7);
		numbers.Add(8);
		numbers.RemoveAt(1);
		// After the removal only index 0 is valid, and the message carries the native exception
		// type.
		Assert.Contains("System.ArgumentOutOfRangeException", Assert.Throws<Il2CppException>(() => numbers[1]).Message);
		Assert.Throws<Il2CppException>(() => numbers[1] = 0);
		Assert.Throws<Il2CppException>(() => numbers.RemoveAt(-1));
		Assert.Throws<Il2CppException>(() => numbers.Insert(2, 0));
		// The failed calls left the list unchanged.
		Assert.Equal(new[] { 7 }, Enumerate(numbers));
	}

	[Fact]
	public void NullArgumentIsPassedAsZeroPointer()
	{
		var numbers = new ReorderableArray<int>();
		// Null reaches the native side as a zero pointer.
		Assert.Contains("System.ArgumentNullException", Assert.Throws<Il2CppException>(() => numbers.CopyFrom(null)).Message);
		Assert.Contains("System.ArgumentNullException", Assert.Throws<Il2CppException>(() => numbers.AddRange(null)).Message);

		var words = new ReorderableArray<string>();
		words.Add(null);
		Assert.Null(words[0]);
		Assert.True(words.Contains(null));

		// With the backing list null, Count fails natively until a new list is assigned.
		numbers.array = null;
		Assert.Null(numbers.array);
		Assert.Contains("System.NullReferenceException", Assert.Throws<Il2CppException>(() => numbers.Count).Message);
		numbers.array = new Il2CppSystem.Collections.Generic.List<int>();
		Assert.Equal(0, numbers.Count);
	}

	[Fact]
	public void CountAndLengthOfASizedArray()
	{
		var numbers = new ReorderableArray<int>(3);
		Assert.Equal((3, 3), (numbers.Count, numbers.Length));
	}

	[Fact]
	public void StaticBlocksAreReadWhole()
	{
		Assert.Equal(58, Unsafe.SizeOf<_PrivateImplementationDetails_.StaticArrayInitTypeSize58>());
		Assert.Equal(163, Unsafe.SizeOf<_PrivateImplementationDetails_.StaticArrayInitTypeSize163>());
	}
}
