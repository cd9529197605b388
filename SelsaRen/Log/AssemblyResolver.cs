using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace SelsaRen.Log
{
	/// <summary>
	/// Handles resolving of assemblies - necessary since the Engine contains some unmanaged (C++) code
	/// </summary>
	public static class AssemblyResolver
	{
		#region Constants

		/// <summary>
		/// Matched against the simple name only, the part of the requested full name before the
		/// first comma, so any version or culture of the core assembly is served.
		/// </summary>
		private const string CORE_ASSEMBLY_NAME = "SelsaRen.LogCore";
		private const string DLL_X86_SUFFIX = "x86.dll";
		private const string DLL_X64_SUFFIX = "x64.dll";

		#endregion

		#region Variables

		/// <summary>
		/// Indicates whether the current process is 64-bit or not
		/// </summary>
		private static bool Is64BitProcess
		{
			get
			{
				// Pointer size is 8 bytes only in a 64-bit process, which decides which native
				// build can be loaded.
				return IntPtr.Size == 8;
			}
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Sets up an assembly resolver
		/// Handles AssemblyResove event
		/// </summary>
		public static void SetupAssemblyResolver()
		{
			AppDomain.CurrentDomain.AssemblyResolve += LoadAssembly;
		}
		#endregion

		#region Private methods

		/// <summary>
		/// This will be called whenever the .NET assembly resolver
		/// is unable to find an assembly.	Based on AssemblyName passed and
		/// runtime environment it will either return the Core .dll compiled
		/// for x86 or x64 (or cause exception by other means)
		/// </summary>
		private static Assembly LoadAssembly(object sender, ResolveEventArgs args)
		{
			// Every other name gets null below, letting other handlers or the default failure take
			// over.
			if (args.Name.Split(',')[0] == CORE_ASSEMBLY_NAME)
			{
				// Try to load the .dll from current directory
				var coreAssemblyPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), CORE_ASSEMBLY_NAME);
				if (Is64BitProcess)
				{
					coreAssemblyPath += DLL_X64_SUFFIX;
				}
				else
				{
					coreAssemblyPath += DLL_X86_SUFFIX;
				}

				// LoadFrom throws if the file for the current bitness is missing beside this
				// assembly, rather than returning null.
				return Assembly.LoadFrom(coreAssemblyPath);
			}

			return null;
		}

		#endregion
	}
}
