/*
 * Exposes the native Web2DT_Xlat translation entry point and a guarded wrapper that calls it only
 * when the library loads. The wrapper lets one caller in at a time across processes, using a named
 * global semaphore shared with PInvokeHelper's availability check.
 */
using System;
using System.Diagnostics;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace Modules.T1.Conversions.FENVALIN.PInvoke
{
	public class FlatWrapper
	{
		public const int MAX_REC_LEN = 196605;
		public const string DLLFileName = "T1Convc.dll";

		[DllImport(DLLFileName, CallingConvention = CallingConvention.StdCall, CharSet = PInvokeHelper.PInvokeCharSet, EntryPoint = "Web2DT_Xlat", ExactSpelling = false)]
		public static extern byte Web2DT_Xlat(
			char chLang,
			int nYearYYYY,
			int memberId,
			[In] byte[] buff,
			uint buffLen,
			[Out] byte[] buffOut,
			uint maxCount,
			ref uint cbLen);

		/// <summary>
		/// The load check runs once per process and its answer is cached, so a library missing at
		/// first use stays unavailable for the life of the process.
		/// </summary>
		private static readonly Lazy<bool> _IsReady = new Lazy<bool>(() => PInvokeHelper.IsPInvokeAvailable(DLLFileName), LazyThreadSafetyMode.ExecutionAndPublication);

		public static bool IsReady => _IsReady.Value;

		/// <summary>
		/// Helper to only calls the underlying PInvoke if we know the dll is actually there.
		/// </summary>
		public static byte Web2DT_Xlat_Safe(
			char chLang,
			int nYearYYYY,
			int memberId,
			[In] byte[] buff,
			uint buffLen,
			[Out] byte[] buffOut,
			uint maxCount,
			ref uint cbLen)
		{
			// When the library is unavailable nothing is called and 0 is returned, leaving buffOut
			// and cbLen untouched.
			byte result = 0;
			if (IsReady)
			{
				Semaphore calcSem = PInvokeHelper.OpenGlobalSemaphore(DLLFileName);
				bool acquired = false;
				try
				{
					acquired = calcSem.WaitOne(PInvokeHelper.SemaphoreTimeout);
					if (!acquired)
					{
						// This timeout is thrown inside the try, so the general catch wraps it in
						// a ConversionException; only ConversionExceptions pass through unwrapped.
						throw new TimeoutException("Timed out waiting for the translation semaphore.");
					}
					result = Web2DT_Xlat(
						chLang,
						nYearYYYY,
						memberId,
						buff,
						buffLen,
						buffOut,
						maxCount,
						ref cbLen);
				}
				catch (ConversionException)
				{
					throw;
				}
				catch (Exception ex)
				{
					Trace.WriteLine(ex);
					throw new ConversionException(ConversionErrorCode.ConversionError, ex);
				}
				finally
				{
					if (acquired)
					{
						calcSem.Release();
					}
				}
			}

			return result;
		}
	}
}
