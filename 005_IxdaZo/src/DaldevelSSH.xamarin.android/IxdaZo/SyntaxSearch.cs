/*
 * Declares the three cdecl entry points that ApplyChanges calls on a native syntax-search context:
 * Clear, then AddWord once per keyword, then AddTerminator. Words are passed as native UTF-8
 * pointers that the caller builds.
 */
namespace IxdaZo
{
	using System;
	using System.Runtime.InteropServices;

	internal class SyntaxColoringNativeAPI
	{
		[DllImport("IxdaZo", EntryPoint = "SyntaxSearchAddWord", CallingConvention = CallingConvention.Cdecl)]
		public static extern void AddWord(IntPtr context, IntPtr word, IntPtr wordUpper, byte isComplete, byte textColor, byte backColor, byte isUnderlined);

		[DllImport("IxdaZo", EntryPoint = "SyntaxSearchClear", CallingConvention = CallingConvention.Cdecl)]
		public static extern void Clear(IntPtr context);

		[DllImport("IxdaZo", EntryPoint = "SyntaxSearchAddTerminator", CallingConvention = CallingConvention.Cdecl)]
		public static extern void AddTerminator(IntPtr context);
	}
}
