using System;
using System.Runtime.InteropServices;
using System.Security;

namespace BRINEMEX.Utilities.Parsers;

/// <summary>
/// Defines a set of helper routines and functions for interacting with string objects that are considered "special".
/// </summary>
public static class StringFunc
{
	/// <summary> Converts an normal string into a read-only secure string.
	/// </summary>
	/// <param name="input">Any string of characters.</param>
	/// <returns>A <see cref="SecureString"/> representation of the input string. </returns>
	public static SecureString SecureFrom(string input)
	{
		if( input == null ) return null;

		var temp = new SecureString();

		for( int i = 0; i < input.Length; i++ )
		{
			temp.AppendChar(input[i]);
		}

		temp.MakeReadOnly();

		return temp;
	}

	/// <summary>
	/// Convert a secure string to its insecure (aka "plain") counterpart.
	/// </summary>
	/// <param name="input">The secure string.</param>
	/// <returns>The plain string value represented by the "input".</returns>
	public static string FromSecure(this SecureString input)
	{
		string value;

		if( input != null )
		{
			IntPtr valuePtr = IntPtr.Zero;
			try
			{
				valuePtr = Marshal.SecureStringToGlobalAllocUnicode(input);
				value = Marshal.PtrToStringUni(valuePtr);
			}
			finally
			{
				Marshal.ZeroFreeGlobalAllocUnicode(valuePtr);
				valuePtr = IntPtr.Zero;
			}
		}
		else
		{
			return null;
		}

		return value;
	}
}
