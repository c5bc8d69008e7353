namespace IxdaZo
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Every Lock or GetLine must be followed by Unlock. The text and attribute pointers from
	/// GetLine belong to the locked buffer, so copy them into managed memory before unlocking. Text
	/// sizes and cursor offsets count UTF-8 bytes, not characters: "é" adds 1 to charCount but 2 to
	/// textSize, and Send's textSize counts bytes as well. Boolean parameters are passed as bytes,
	/// 1 for true and 0 for false.
	/// </summary>
	internal class TerminalNativeAPI
	{
		/// <summary>The key codes of Send, as the enum TerminalKeys names them.</summary>
		public static class TerminalKeyType
		{
			/// <summary>
			/// Each constant mirrors a TerminalKeys value for Send's keyCode; None is used when no
			/// special key is pressed.
			/// </summary>
			public const int None = (int)TerminalKeys.TERMINAL_KEY_NORMAL;
			public const int KeyDelete = (int)TerminalKeys.TERMINAL_KEY_DELETE;
			public const int KeyESC = (int)TerminalKeys.TERMINAL_KEY_ESCAPE;
			public const int KeyReturn = (int)TerminalKeys.TERMINAL_KEY_ENTER;
			public const int KeyUp = (int)TerminalKeys.TERMINAL_KEY_UP;
			public const int KeyDown = (int)TerminalKeys.TERMINAL_KEY_DOWN;
			public const int KeyRight = (int)TerminalKeys.TERMINAL_KEY_RIGHT;
			public const int KeyLeft = (int)TerminalKeys.TERMINAL_KEY_LEFT;
			public const int KeyBackspace = (int)TerminalKeys.TERMINAL_KEY_BACKSPACE;
			public const int KeyTab = (int)TerminalKeys.TERMINAL_KEY_TAB;
			public const int KeyGoHome = (int)TerminalKeys.TERMINAL_KEY_HOME;
			public const int KeyGoEnd = (int)TerminalKeys.TERMINAL_KEY_END;
		}

		/// <summary>
		/// Must match the native attribute record that GetLine's attributes pointer refers to.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct Attribute
		{
			/// <summary>
			/// Four bytes followed by two single-byte colors: 6 bytes of fields, which
			/// Marshal.SizeOf pads to 8. Step through an attribute array by that size, not by 6.
			/// </summary>
			public uint flags;
			public byte backColor;
			public byte textColor;
		}

		// ----------------------------------------------------------------------------
		/// <summary>Lock terminal text</summary>
		/// <param name="isAll">true to lock all the text, false to lock the changes only</param>
		/// <param name="headDeleteCount">number of lines deleted on the head of the buffer since the last lock</param>
		/// <param name="charIndex">Index of the char changed, first if scroll</param>
		// ----------------------------------------------------------------------------
		[DllImport("IxdaZo", EntryPoint = "TerminalLockText", CallingConvention = CallingConvention.Cdecl)]
		public static extern void Lock(IntPtr context, byte isAll, out int headDeleteCount, out int charIndex);

		// ----------------------------------------------------------------------------
		/// <summary>Get End Line Text</summary>
		/// <param name="text">NUL terminated utf8 text</param>
		/// <param name="attributes">Buffer of text attributes</param>
		/// <param name="charCount">Number of printable chars</param>
		/// <param name="textSize">Size of returned text pointer in bytes</param>
		/// <returns>0 if no more text to be read before next call to terminal lock</returns>
		/// <remarks>You can call Terminal.Lock and Terminal.Unlock with no
		/// processing between the call to read all the text in the terminal.
		/// Altenratively, calling GetLine before receiving any update to the terminal
		/// will allow only to lock the line being read, and multiple thread to read the
		/// terminal simultaneously.
		/// GetLine reads the bottom line of the terminal and move all the remaining
		/// line up one, while the lines are locked. When GetLine has no more line to read,
		/// the current top line is removed, and so at each call to GetLine, the result
		/// is a new top line.
		/// TerminalGetText locks all the text held in the terminal buffer, so the client
		/// is responsible to unlock the buffer as soon as possible.
		/// </remarks>
		// ----------------------------------------------------------------------------
		[DllImport("IxdaZo", EntryPoint = "TerminalGetText", CallingConvention = CallingConvention.Cdecl)]
		public static extern byte GetLine(IntPtr context, out IntPtr text, out IntPtr attributes, out int charCount, out int textSize);

		// ----------------------------------------------------------------------------
		/// <summary>Get cursor position</summary>
		/// <param name="offset">offset in bytes from the beginning of the last read text</param>
		/// <param name="lineOffset">offset in bytes from the beginning of the last read line</param>
		/// <returns>line index in last read text. Cursor is visible on line index 0</returns>
		// ----------------------------------------------------------------------------
		[DllImport("IxdaZo", EntryPoint = "TerminalGetCursor", CallingConvention = CallingConvention.Cdecl)]
		public static extern int GetCursor(IntPtr context, out uint offset, out uint lineOffset);

		// ----------------------------------------------------------------------------
		/// <summary>Get the syntax searching context</summary>
		/// <returns>syntax searching context</returns>
		// ----------------------------------------------------------------------------
		[DllImport("IxdaZo", EntryPoint = "TerminalGetSyntaxSearchContext", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr GetSyntaxColoringContext(IntPtr context);

		// ----------------------------------------------------------------------------
		/// <summary>Unlock buffer that has been locked with TerminalLock and/or TerminalGetText</summary>
		// ----------------------------------------------------------------------------
		[DllImport("IxdaZo", EntryPoint = "TerminalUnlockText", CallingConvention = CallingConvention.Cdecl)]
		public static extern void Unlock(IntPtr context);

		// ----------------------------------------------------------------------------
		/// <summary>SendSocket text from keyboard input</summary>
		/// <param name="text">utf8 buffer to be sent</param>
		/// <param name="textSize">buffer size in bytes</param>
		/// <param name="isNumPad">true if key was pressed at the numeric pad/returns>
		/// <param name="isCtrl">true is Ctrl key pressed</param>
		/// <param name="keyCode">virtual key code (to detect arrows, home/end, page up/down</param>
		/// <returns>nonnull in case of error</returns>
		// ----------------------------------------------------------------------------
		[DllImport("IxdaZo", EntryPoint = "TerminalSend", CallingConvention = CallingConvention.Cdecl)]
		public static extern byte Send(IntPtr context, IntPtr text, int textSize, byte isNumPad, byte isCtrl, int keyCode);

		// ----------------------------------------------------------------------------
		/// <summary>SendSocket Mouse Event to remote</summary>
		/// <param name="button">button index. Use 0 for mouse move with no button pressed</param>
		/// <param name="isUp">true if button is up, false if down</param>
		/// <param name="column">mouse position</param>
		/// <param name="row">mouse position</param>
		/// <returns>nonnull in case of error</returns>
		// ----------------------------------------------------------------------------
		[DllImport("IxdaZo", EntryPoint = "TerminalSendMouse", CallingConvention = CallingConvention.Cdecl)]
		public static extern byte SendMouse(IntPtr context, byte button, byte isUp, int column, int row);

		// ----------------------------------------------------------------------------
		/// <summary>Set terminal size</summary>
		/// <param name="width">width in chars</param>
		/// <param name="height">height in chars</param>
		/// <returns>nonnull in case of error</returns>
		// ----------------------------------------------------------------------------
		[DllImport("IxdaZo", EntryPoint = "TerminalSetSize", CallingConvention = CallingConvention.Cdecl)]
		public static extern byte SetSize(IntPtr context, int width, int height);

	}
}
