/*
 * Checks whether a native DLL beside this assembly can be loaded, and supplies the named
 * cross-process semaphore and the timeout used to serialize work on that DLL. The probe and
 * FlatWrapper's calls take the same semaphore, named from the DLL file name, so they never
 * overlap, even across processes.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using BRINEMEX.Infrastructure;

namespace Modules.T1.Conversions.FENVALIN.PInvoke
{
	internal static class PInvokeHelper
	{
		private static class NativeMethods
		{
			[DllImport("kernel32.dll", EntryPoint = "LoadLibrary", SetLastError = true)]
			internal static extern IntPtr LoadLibrary(string dllToLoad);

			[DllImport("kernel32.dll", EntryPoint = "GetProcAddress", SetLastError = true)]
			internal static extern IntPtr GetProcAddress(IntPtr hModule, string procedureName);

			[DllImport("kernel32.dll", EntryPoint = "FreeLibrary", SetLastError = true)]
			[return: MarshalAs(UnmanagedType.Bool)]
			internal static extern bool FreeLibrary(IntPtr hModule);

		}

		public const CallingConvention PInvokeCallingConvention = CallingConvention.Cdecl;
		public const CharSet PInvokeCharSet = CharSet.Ansi;

		/// <summary>
		/// Interrogate a dll to determine if a pinvoke is available.
		/// </summary>
		public static bool IsPInvokeAvailable(string dllName)
		{
			// Any failure, including a semaphore timeout or a load error, is traced and reported
			// as false rather than thrown; a null or empty name gives false without any attempt.
			bool result = false;
			if (!string.IsNullOrEmpty(dllName))
			{
				String updateDllName = PInvokeHelper.ExpandDllPath(dllName);
				IntPtr pDll = IntPtr.Zero;
				Semaphore calcSem = PInvokeHelper.OpenGlobalSemaphore(dllName);
				bool acquired = false;
				try
				{
					acquired = calcSem.WaitOne(PInvokeHelper.SemaphoreTimeout);
					if (!acquired)
					{
						throw new TimeoutException("Timed out waiting for the global semaphore.");
					}
					// The library is loaded only to prove it can be and is freed in finally; the
					// last Win32 error is read straight after the call, before another call can
					// overwrite it.
					pDll = PInvokeHelper.NativeMethods.LoadLibrary(updateDllName);
					int errBack = Marshal.GetLastWin32Error();
					if (pDll == IntPtr.Zero)
					{
						throw new Win32Exception(errBack);
					}
					else
					{
						result = true;
					}
				}
				catch(Exception ex)
				{
					Trace.WriteLine(ex);
				}
				finally
				{
					if (pDll != IntPtr.Zero)
					{
						PInvokeHelper.NativeMethods.FreeLibrary(pDll);
					}
					if (acquired)
					{
						calcSem.Release();
					}
				}
			}
			return result;
		}

		public static Semaphore OpenGlobalSemaphore(string dllName)
		{
			string name = PInvokeHelper.GetGlobalSemaphoreName(dllName);
			if (!Semaphore.TryOpenExisting(name, out Semaphore global))
			{
				//if we can't find it, make it.
				global = new Semaphore(1, 1, name);
			}
			return global;
		}

		public static string GetGlobalSemaphoreName(string dllName)
		{
			if (String.IsNullOrEmpty(dllName))
			{
				throw new ArgumentNullException(nameof(dllName));
			}

			// For example, "T1Convc.dll" becomes Global\t1convc, so names differing only in case
			// or extension share one semaphore.
			return string.Format(@"Global\{0}", System.IO.Path.GetFileNameWithoutExtension(dllName).ToLowerInvariant());
		}

		/// <summary>
		/// This is the only way to load a PInvoke lib. You can no longer set DLLImportSearchPath. So we're stuck doing it this safer way.
		/// </summary>
		public static string ExpandDllPath(string dllName)
		{
			Uri myCallingAssemblyDllUri = new Uri(Assembly.GetExecutingAssembly().CodeBase);
			Uri updateDllUri = new Uri(dllName, UriKind.Relative);
			Uri updateFullDllUri = new Uri(myCallingAssemblyDllUri, updateDllUri);
			return updateFullDllUri.LocalPath;
		}

		public static int SemaphoreTimeout
		{
			get
			{
				// A non-positive configured timeout maps to -1, which WaitOne treats as an
				// infinite wait.
				return ConfigValues.Instance.CalcTimeout > 0 ? ConfigValues.Instance.CalcTimeout : -1;
			}
		}
	}
}
