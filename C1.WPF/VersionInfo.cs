using System;
using System.Reflection;
using System.Runtime.InteropServices;

//
// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
//
[assembly : ComVisible(false)]
[assembly : AssemblyDescription("C1.WPF.Bitmap.4 is a collection of convenient Imaging operations with WPF BitmapSource.")]
[assembly : AssemblyTitle("C1.WPF.Bitmap.4")]
[assembly : AssemblyCompany("Northwind Components, Inc.")]
[assembly : AssemblyCopyright("Copyright © Northwind Components, Inc. 1988-2022")]
[assembly: AssemblyProduct("Northwind Bitmap for WPF")]
[assembly : System.CLSCompliant(true)]

//
// Version information for an assembly consists of the following four values:
//
//      Major Version
//      Minor Version 
//      Build Number
//      Revision
//
[assembly : AssemblyVersion("4.6.20222.770")]
[assembly : AssemblyFileVersion("4.6.20222.770")]
[assembly : AssemblyInformationalVersion("4.6.20222.770")]

//
// Other
//
[assembly : Guid("10981f05-8c9b-45b4-9eae-c21efb77607b")]
//
// Add targetFramework to suppress MSBuild warning MSB3644
//
[assembly: System.Runtime.Versioning.TargetFramework(".NETFramework,Version=v4.6.2", FrameworkDisplayName = "")]

namespace C1.WPF
{
	/// <summary>
	/// The class that contains version info.
	/// </summary>
	internal class VersionInfo
	{
		internal const string Version = "20222.770";
	}
}
