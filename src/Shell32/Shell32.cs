using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#pragma warning disable 0108
#pragma warning disable 1591

namespace Shell32;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
[DefaultMember("Title")]
[Guid("BBCBDE60-C3FF-11CE-8350-444553540000")]
[TypeIdentifier]
public interface Folder
{
    /// <summary>
    /// DispId 0 makes Title the default member, matching DefaultMember above.
    /// </summary>
    [DispId(0)]
    string Title
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0)]
        [return: MarshalAs(UnmanagedType.BStr)]
        get;
    }

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(1610743812)]
    [return: MarshalAs(UnmanagedType.Interface)]
    FolderItems Items();
}

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
[Guid("FAC32C80-CBE4-11CE-8350-444553540000")]
[DefaultMember("Name")]
[TypeIdentifier]
public interface FolderItem
{
    /// <summary>
    /// Name is the default member and, unlike the other members here, can also be set.
    /// </summary>
    [DispId(0)]
    string Name
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0)]
		[return: MarshalAs(UnmanagedType.BStr)]
		get;
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0)]
		[param: In]
		[param: MarshalAs(UnmanagedType.BStr)]
		set;
	}

	[DispId(1610743812)]
	string Path
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1610743812)]
		[return: MarshalAs(UnmanagedType.BStr)]
		get;
	}

	[DispId(1610743813)]
	object GetLink
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1610743813)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		get;
	}

	[DispId(1610743815)]
	bool IsLink
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1610743815)]
		get;
	}

	/// <summary>
	/// Size is read as a 32-bit int.
	/// </summary>
	[DispId(1610743821)]
	int Size
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1610743821)]
		get;
	}
}

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
[Guid("744129E0-CBE5-11CE-8350-444553540000")]
[TypeIdentifier]
public interface FolderItems : IEnumerable
{
	[DispId(1610743808)]
	int Count
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1610743808)]
		get;
	}

	/// <summary>
	/// DispId -4 is the standard enumerator member. The custom marshaler wraps the returned COM
	/// enumerator as an IEnumerator, so foreach works over FolderItems, and new hides the inherited
	/// IEnumerable method.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(-4)]
	[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	new IEnumerator GetEnumerator();
}

/// <summary>
/// The shell's link object (IShellLinkDual), returned by FolderItem.GetLink.
/// </summary>
[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
[Guid("88A05C00-F000-11CE-8350-444553540000")]
[TypeIdentifier]
public interface ShellLinkObject
{
	[DispId(1610743808)]
	string Path
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1610743808)]
		[return: MarshalAs(UnmanagedType.BStr)]
		get;
	}
}
