/*
 * Treats a negative HResult as failure and zero or positive as success, following the HRESULT sign
 * bit, and maps failures to .NET exceptions through Marshal.
 */
namespace ElnoVan
{
	#region Using Directives...

	using System;
	using System.Runtime.InteropServices;

	#endregion

	public static class ResultOps
	{
		public static bool Succeeded(this HResult result)
		{
			return ((int)result >= 0);
		}

		public static bool Failed(this HResult result)
		{
			return ((int)result < 0);
		}

		public static void ThrowOnFail(this HResult result)
		{
			Marshal.ThrowExceptionForHR((int)result);
		}

		public static Exception GetException(this HResult result)
		{
			return Marshal.GetExceptionForHR((int)result);
		}
	}
}
