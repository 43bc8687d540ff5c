/*
 * Reads two static data fields of a native helper class as fixed-size structs. The static
 * constructor resolves the native class and both field handles by name, and each property copies
 * the field's raw bytes into a fresh struct of matching size. The nested structs register their
 * own native class pointers as nested types of the outer class, so the outer class pointer has to
 * be resolved before them.
 */
using System;
using System.Runtime.InteropServices;

using Il2CppInterop.Common.Attributes;
using Il2CppInterop.Runtime;
using Il2CppInterop.Runtime.Attributes;

using UnityEngine;

[ObfuscatedName("<PrivateImplementationDetails>")]
public sealed class _PrivateImplementationDetails_ : Il2CppSystem.Object
{
	/// <summary>
	/// Explicit layout with a fixed size and no fields gives a 58-byte block, so a field copy into
	/// it fills exactly that many bytes.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 58)]
	[ObfuscatedName("<PrivateImplementationDetails>/__StaticArrayInitTypeSize=58")]
	public struct StaticArrayInitTypeSize58
	{
		static StaticArrayInitTypeSize58()
		{
			// Depends on the outer class pointer; looking up the nested type by name fails to find
			// it if that pointer is not yet set.
			Il2CppClassPointerStore<StaticArrayInitTypeSize58>.NativeClassPtr = IL2CPP.GetIl2CppNestedType(Il2CppClassPointerStore<_PrivateImplementationDetails_>.NativeClassPtr, "__StaticArrayInitTypeSize=58");
		}
	}

	[StructLayout(LayoutKind.Explicit, Size = 163)]
	[ObfuscatedName("<PrivateImplementationDetails>/__StaticArrayInitTypeSize=163")]
	public struct StaticArrayInitTypeSize163
	{
		static StaticArrayInitTypeSize163()
		{
			Il2CppClassPointerStore<StaticArrayInitTypeSize163>.NativeClassPtr = IL2CPP.GetIl2CppNestedType(Il2CppClassPointerStore<_PrivateImplementationDetails_>.NativeClassPtr, "__StaticArrayInitTypeSize=163");
		}
	}

	private static readonly IntPtr NativeFieldInfoPtr_22B1174F347095985B4EA6A53A2B5508695800689F7C6F1892AF3A0A3642BE4E;

	private static readonly IntPtr NativeFieldInfoPtr_D3460598BAEA6440B4EA9A1D54E342BE95C89D3296BA5678EF704607B7D8B64F;

	public static unsafe StaticArrayInitTypeSize163 InitData163
	{
		get
		{
			// The result is a local copy; changing it does not alter the native static field.
			StaticArrayInitTypeSize163 result = default(StaticArrayInitTypeSize163);
			IL2CPP.il2cpp_field_static_get_value(NativeFieldInfoPtr_22B1174F347095985B4EA6A53A2B5508695800689F7C6F1892AF3A0A3642BE4E, (void*)&result);
			return result;
		}
	}

	/// <summary>
	/// The property keeps the native field's name as it stands.
	/// </summary>
	public static unsafe StaticArrayInitTypeSize58 D3460598BAEA6440B4EA9A1D54E342BE95C89D3296BA5678EF704607B7D8B64F
	{
		get
		{
			StaticArrayInitTypeSize58 result = default(StaticArrayInitTypeSize58);
			IL2CPP.il2cpp_field_static_get_value(NativeFieldInfoPtr_D3460598BAEA6440B4EA9A1D54E342BE95C89D3296BA5678EF704607B7D8B64F, (void*)&result);
			return result;
		}
	}

	static _PrivateImplementationDetails_()
	{
		// The empty namespace string places the lookup at the assembly's global namespace.
		Il2CppClassPointerStore<_PrivateImplementationDetails_>.NativeClassPtr = IL2CPP.GetIl2CppClass("Malee.ReorderableList.dll", "", "<PrivateImplementationDetails>");
		NativeFieldInfoPtr_22B1174F347095985B4EA6A53A2B5508695800689F7C6F1892AF3A0A3642BE4E = IL2CPP.GetIl2CppField(Il2CppClassPointerStore<_PrivateImplementationDetails_>.NativeClassPtr, "22B1174F347095985B4EA6A53A2B5508695800689F7C6F1892AF3A0A3642BE4E");
		NativeFieldInfoPtr_D3460598BAEA6440B4EA9A1D54E342BE95C89D3296BA5678EF704607B7D8B64F = IL2CPP.GetIl2CppField(Il2CppClassPointerStore<_PrivateImplementationDetails_>.NativeClassPtr, "D3460598BAEA6440B4EA9A1D54E342BE95C89D3296BA5678EF704607B7D8B64F");
	}

	/// <summary>
	/// Wraps an existing native object pointer without calling any native constructor.
	/// </summary>
	public _PrivateImplementationDetails_(IntPtr pointer)
		: base(pointer)
	{
	}
}
