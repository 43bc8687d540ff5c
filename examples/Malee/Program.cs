// The library's one short example: the host loads the native runtime (the stand-in), then the proxy
// is used as a caller would use it. Every value printed comes back from native memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using Il2CppInterop.Runtime;
using Malee;

// Comes before any proxy is created, since every proxy call below goes to the native runtime this
// loads.
NativeHost.Load();

var numbers = new ReorderableArray<int>();
foreach (int n in new[] { 10, 20, 30 })
	numbers.Add(n);
numbers.Insert(0, 5);
numbers.Insert(2, 15);
Show("after Add and Insert", numbers);
Console.WriteLine($"by enumeration: {string.Join(", ", Enumerate(numbers))}");
// Each pair probes one present and one absent value, so both outcomes of Contains and IndexOf are
// printed.
Console.WriteLine($"Contains(20) {numbers.Contains(20)}, Contains(25) {numbers.Contains(25)}, IndexOf(30) {numbers.IndexOf(30)}, IndexOf(99) {numbers.IndexOf(99)}");

numbers.RemoveAt(0);
// Remove is tried on 15, which was inserted above, and on 99, which never was, so both results
// show.
Console.WriteLine($"Remove(15) {numbers.Remove(15)}, Remove(99) {numbers.Remove(99)}");
Show("after RemoveAt(0) and Remove", numbers);

var array = numbers.ToArray();
// The array is read only through its Length and indexer, over a range of positions, not by
// enumeration.
Console.WriteLine($"ToArray: Length {array.Length}: {string.Join(", ", Enumerable.Range(0, array.Length).Select(i => array[i]))}");

// Clone returns an object base, so its native pointer is wrapped in a new typed proxy; it is
// printed last, after numbers has changed, for comparison.
var clone = new ReorderableArray<int>(IL2CPP.Il2CppObjectBaseToPtr(numbers.Clone()));
var list = new Il2CppSystem.Collections.Generic.List<int>();
list.Add(1);
list.Add(2);
numbers.CopyFrom(list);
Show("after CopyFrom([1, 2])", numbers);
numbers.AddRange(list);
Show("after AddRange([1, 2])", numbers);
Show("the clone, unchanged", clone);
numbers.Clear();
Show("after Clear", numbers);

Block("58-byte block", _PrivateImplementationDetails_.D3460598BAEA6440B4EA9A1D54E342BE95C89D3296BA5678EF704607B7D8B64F);
Block("163-byte block", _PrivateImplementationDetails_.InitData163);

// Reads through Count and the indexer, while Enumerate reads the same items through foreach, so
// the two paths can be compared.
static void Show(string label, ReorderableArray<int> items)
{
	var read = new List<int>();
	for (int i = 0; i < items.Count; i++)
		read.Add(items[i]);
	Console.WriteLine($"{label}: [{string.Join(", ", read)}] (Count {items.Count}, Length {items.Length})");
}

static IEnumerable<int> Enumerate(ReorderableArray<int> items)
{
	var read = new List<int>();
	foreach (int item in items)
		read.Add(item);
	return read;
}

static void Block<TBlock>(string label, TBlock block) where TBlock : struct
{
	byte[] bytes = MemoryMarshal.AsBytes(MemoryMarshal.CreateSpan(ref block, 1)).ToArray();
	Console.WriteLine($"{label}: {bytes.Length} bytes, {bytes.Count(b => b != 0)} of them non-zero");
}
