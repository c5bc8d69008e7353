/*
 * Defines the terminal's key codes, the indices into a cell's attribute record, the bit flags
 * stored in that record, and the delegate that sends text or key input along with modifier state.
 */
using System;

namespace IxdaZo
{
    public enum TerminalKeys
    {
        TERMINAL_KEY_NORMAL = 0,
        TERMINAL_KEY_DELETE = 1,
        TERMINAL_KEY_ESCAPE = 2,
        TERMINAL_KEY_ENTER = 3,
        /// <summary>
        /// The value 4 is skipped, so UP through TAB take the values 5 to 14.
        /// </summary>
        TERMINAL_KEY_UP = 5,
        TERMINAL_KEY_DOWN,
        TERMINAL_KEY_RIGHT,
        TERMINAL_KEY_LEFT,
        TERMINAL_KEY_BACKSPACE,
        TERMINAL_KEY_PAGEUP,
        TERMINAL_KEY_PAGEDOWN,
        TERMINAL_KEY_HOME,
        TERMINAL_KEY_END,
        TERMINAL_KEY_TAB,

        /// <summary>
        /// The function keys start at 100, so F1 to F12 take the values 100 to 111.
        /// </summary>
        TERMINAL_KEY_F1 = 100,
        TERMINAL_KEY_F2,
        TERMINAL_KEY_F3,
        TERMINAL_KEY_F4,
        TERMINAL_KEY_F5,
        TERMINAL_KEY_F6,
        TERMINAL_KEY_F7,
        TERMINAL_KEY_F8,
        TERMINAL_KEY_F9,
        TERMINAL_KEY_F10,
        TERMINAL_KEY_F11,
        TERMINAL_KEY_F12
    };

    public static class TerminalAttribute
    {
        public const Int32 TEXT_COLOR = 0;
        public const Int32 BACK_COLOR = 1;
        public const Int32 FLAGS = 2;
        /// <summary>
        /// SIZE equals 3, one past the last index, so it serves as the length of an attribute
        /// record.
        /// </summary>
        public const Int32 SIZE = 3;
    }

    public static class TerminalAttributeFlag
    {
        /// <summary>
        /// Each flag takes one bit of a byte, so flags combine with bitwise OR: for example, BOLD |
        /// INVERSE = 0x09.
        /// </summary>
        public const byte BOLD = (1 << 0);
        public const byte UNDERLINE = (1 << 1);
        public const byte BLINK = (1 << 2);
        public const byte INVERSE = (1 << 3);
        public const byte SYNTAX_UNDERLINE = (1 << 4);
        public const byte USE_TEXT_COLOR = (1 << 5);
        public const byte USE_BACK_COLOR = (1 << 6);
        public const byte USE_SYNTAX_COLOR = (1 << 7);
    }

    /// <summary>
    /// The text arrives as a pointer plus a byte count, and the numpad and ctrl states are passed
    /// as bytes rather than bools.
    /// </summary>
    public delegate void TerminalSendEventHandler(IntPtr text, Int32 textSize, byte isNumPad, byte isCtrl, Int32 keyCode);
}
