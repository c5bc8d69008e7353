/*
 * Shows a native terminal engine's screen inside an Android EditText and forwards keystrokes, IME
 * text and clipboard pastes to that engine through TerminalNativeAPI, using the terminalContext
 * handle. Input comes from OnKeyDown, from the Input connection's SendKeyEvent and CommitText, and
 * from the action-mode paste handlers; each takes the shared mutex and does nothing when
 * terminalContext is zero. Output goes the other way: OnNewData locks the native buffer, pulls
 * lines with GetLine, turns per-cell rendering bytes into color, underline and bold spans, splices
 * them into the editable text and paints a one-cell cursor. A change in view size or text size
 * recomputes the column and row counts from glyph metrics and pushes them with SetSize; a nonzero
 * result posts a full redraw. The resumed event gates drawing and resizing between OnPause and
 * OnResume, and SavedState carries colors, cursor, text size and backscroll settings across view
 * recreation.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Views.InputMethods;
using Android.Graphics;

namespace IxdaZo
{
    public class VT100Terminal : EditText
    {
        #region Types definition

        /// <summary>
        /// Paste handlers in both action-mode callbacks go ahead only when State is Connected.
        /// </summary>
        public enum ConnectionState
        {
            Disconnected,
            Connecting,
            Connected,
            Paused
        }

        /// <summary>
        /// Parcelable snapshot of the terminal's view settings, built by OnSaveInstanceState and
        /// applied by OnRestoreInstanceState.
        /// </summary>
        private class SavedState : BaseSavedState
        {
            public SavedState(IParcelable superState) :
                base(superState)
            {
            }
            /// <summary>
            /// Reads values in exactly the order WriteToParcel writes them: backscroll, 16 palette
            /// ints, the cursor colors, the cursor flag, the default colors, then text size. A new
            /// field must go at the same position in both methods, or every later value is read
            /// from the wrong slot.
            /// </summary>
            private SavedState(Parcel parcel) :
                base(parcel)
            {
                BackscrollMax = parcel.ReadInt();
                Colors = new Color[16];
                for (var i = 0; i < 16; ++i)
                    Colors[i] = new Color(parcel.ReadInt());
                CursorBackground = new Color(parcel.ReadInt());
                CursorForeground = new Color(parcel.ReadInt());
                // The bool is stored as an int; any nonzero value reads back as true, matching the
                // 1 or 0 written below.
                CursorVisible = parcel.ReadInt() != 0;
                DefaultBackground = new Color(parcel.ReadInt());
                DefaultForeground = new Color(parcel.ReadInt());
                TerminalTextSize = parcel.ReadFloat();
            }
            public override void WriteToParcel(Parcel dest, [GeneratedEnum] ParcelableWriteFlags flags)
            {
                base.WriteToParcel(dest, flags);
                dest.WriteInt(BackscrollMax);
                // Colors converts to int implicitly; the array must hold at least 16 entries or
                // indexing throws.
                for (var i = 0; i < 16; ++i)
                    dest.WriteInt(Colors[i]);
                dest.WriteInt(CursorBackground);
                dest.WriteInt(CursorForeground);
                dest.WriteInt(CursorVisible ? 1 : 0);
                dest.WriteInt(DefaultBackground);
                dest.WriteInt(DefaultForeground);
                dest.WriteFloat(TerminalTextSize);
            }

            public int BackscrollMax { get; set; }

            public Color[] Colors { get; set; }

            public Color CursorBackground { get; set; }

            public Color CursorForeground { get; set; }

            public bool CursorVisible { get; set; }

            public Color DefaultBackground { get; set; }

            public Color DefaultForeground { get; set; }

            public float TerminalTextSize { get; set; }

            /// <summary>
            /// Android rebuilds parcelables through a static field named CREATOR; this attribute
            /// exposes the method's return value as that field, so restore can call the parcel
            /// constructor.
            /// </summary>
            [Java.Interop.ExportField("CREATOR")]
            public static SavedStateCreator InitializeCreator()
            {
                return new SavedStateCreator();
            }
            public class SavedStateCreator : Java.Lang.Object, IParcelableCreator
            {
                public Java.Lang.Object CreateFromParcel(Parcel source)
                {
                    return new SavedState(source);
                }

                /// <summary>
                /// Used by Android when it unparcels arrays of this type; it only allocates, and
                /// the slots start null.
                /// </summary>
                public Java.Lang.Object[] NewArray(int size)
                {
                    return new SavedState[size];
                }
            }
        }
        #endregion

        #region Fields

        /// <summary>
        /// Tolerance for comparing text sizes, so assigning a size that differs by less than this
        /// skips remeasuring and the native resize.
        /// </summary>
        private const float textSizePrecision = 0.0001f;
        /// <summary>
        /// True while a selection or insertion action mode is open; OnSizeChanged returns early
        /// while it is set, so the grid isn't resized while the menu is open.
        /// </summary>
        protected bool actionOn;
        /// <summary>
        /// Set on AltLeft down and cleared on AltLeft up by Input.SendKeyEvent; while set, input
        /// sent through Input is preceded by an ESC key, except arrow keys.
        /// </summary>
        protected bool altOn;
        /// <summary>
        /// Holds only the first exception passed to RecordCallbackException; later ones are
        /// dropped.
        /// </summary>
        protected Exception callbackException;
        /// <summary>
        /// Grid width in character cells from CalculateTerminalSize; it never goes below 1.
        /// </summary>
        protected int columnCount;
        /// <summary>
        /// Ctrl state set by Input.SendKeyEvent from CtrlLeft; OnKeyDown ignores this field and
        /// reads the event's own Ctrl flag instead.
        /// </summary>
        protected bool controlOn;
        /// <summary>
        /// The cursor is drawn as one highlighted cell, using this span and cursorForeSpan; both
        /// are removed and re-added at each redraw or color change.
        /// </summary>
        protected BackgroundColorSpan cursorBackSpan;
        protected ForegroundColorSpan cursorForeSpan;
        /// <summary>
        /// Number of newlines and spaces OnNewData added so the cursor has a cell to sit on; the
        /// next OnNewData deletes them, starting at cursorOffsetStart, before it applies the native
        /// offsets.
        /// </summary>
        protected uint cursorOffsetLength;
        protected uint cursorOffsetStart;
        /// <summary>
        /// Text index of the cell painted as the cursor.
        /// </summary>
        protected uint cursorStart;
        protected Color defaultBackground;
        protected Color defaultForeground;
        protected IVT100TerminalEventSink eventSink;
        /// <summary>
        /// Cell height and width in pixels; CalculateTerminalSize divides the view's drawing area
        /// by them.
        /// </summary>
        protected float fontHeight;
        protected float fontWidth;
        /// <summary>
        /// IME connection returned to the framework, so soft-keyboard input goes to the terminal
        /// rather than into the view's text.
        /// </summary>
        private Input input;
        /// <summary>
        /// When false, OnNewData paints no cursor and adds no padding.
        /// </summary>
        protected bool cursorVisible;
        /// <summary>
        /// Accent from the last dead key, with the dead-key bit cleared; OnKeyDown combines it with
        /// the next character and then resets it to 0.
        /// </summary>
        protected int lastDeadKey;
        /// <summary>
        /// Guards terminalContext and every TerminalNativeAPI call; the input paths, resizing and
        /// OnNewData all lock it.
        /// </summary>
        protected object mutex;
        /// <summary>
        /// Set when SetSize returns nonzero; OnNewData passes it to Lock and clears it after a
        /// redraw.
        /// </summary>
        protected bool needAllData;
        /// <summary>
        /// Signaled while the host is resumed; WaitOne(0) only polls it and never blocks the UI
        /// thread.
        /// </summary>
        protected System.Threading.ManualResetEvent resumed;
        protected int rowCount;
        /// <summary>
        /// Native session handle; zero means no session, and every sender returns early or skips
        /// the call.
        /// </summary>
        protected IntPtr terminalContext;
        protected float terminalTextSize;
        protected Encoding utf8;
        public SyntaxColoring SyntaxColoring;
        #endregion

        #region Constructor

        public VT100Terminal(Context context) : base(context)
        {
            Initialize();
        }

        public VT100Terminal(Context context, IAttributeSet attributeSet) : base(context, attributeSet)
        {
            Initialize();
        }

        void Initialize()
        {
            // Created first because the property setters below can reach code that locks it.
            mutex = new System.Object();
            SyntaxColoring = new SyntaxColoring();
            // 16-entry palette indexed 0-15 by the nibbles OnNewData reads from the rendering
            // bytes: eight normal-intensity colors, then eight bright ones. Default background is
            // entry 0 (black) and default foreground entry 15 (white).
            TerminalColors = new Color[]{ new Color (0, 0, 0),
                                          new Color (187, 0, 0),
                                          new Color (0, 187, 0),
                                          new Color (187, 187, 0),
                                          new Color (0, 0, 187),
                                          new Color (187, 0, 187),
                                          new Color (0, 187, 187),
                                          new Color (187, 187, 187),
                                          Color.DarkGray,
                                          Color.Red,
                                          Color.Green,
                                          Color.Yellow,
                                          Color.Blue,
                                          Color.Magenta,
                                          Color.Cyan,
                                          Color.White };
            defaultBackground = TerminalColors[0];
            defaultForeground = TerminalColors[15];
            CursorBackground = TerminalColors[15];
            CursorForeground = TerminalColors[0];
            cursorBackSpan = new BackgroundColorSpan(CursorBackground);
            cursorForeSpan = new ForegroundColorSpan(CursorForeground);
            SetTextColor(defaultForeground);
            SetBackgroundColor(defaultBackground);
            // Multi-line text without suggestions; OnCreateInputConnection replaces these
            // attributes for the IME.
            InputType = InputTypes.ClassText | InputTypes.TextFlagMultiLine | InputTypes.TextFlagNoSuggestions;
            Typeface = Typeface.Monospace;
            // No added spacing and a multiplier of 1, so LineHeight equals one terminal row when
            // fontHeight is measured.
            SetLineSpacing(0, 1);
            Gravity = GravityFlags.Top;
            // Hides EditText's own caret; the terminal cursor is painted with spans instead.
            SetCursorVisible(false);
            Focusable = true;
            FocusableInTouchMode = true;
            CustomSelectionActionModeCallback = new SelectionCallback(this);
            // The insertion action-mode callback property exists only from API level 23, so older
            // devices keep the default insertion menu.
            if ((int)Build.VERSION.SdkInt >= 23)
                CustomInsertionActionModeCallback = new InsertionCallback(this);
            input = new Input(this);
            utf8 = Encoding.UTF8;
            // Must exist before TerminalTextSize is assigned below, because that setter polls
            // resumed.
            resumed = new System.Threading.ManualResetEvent(false);
            BackscrollMax = 1000;
            // Assigned last because its setter measures the font and computes the grid; since
            // resumed is still unsignaled here, no native resize happens yet.
            TerminalTextSize = 11.5F;
        }
        #endregion

        #region Properties
        /// <summary>
        /// The getter reads the color back from the live span; the setter swaps in a new span and
        /// re-applies it at cursorStart.
        /// </summary>
        public Color CursorBackground
        {
            get
            {
                return new Color(cursorBackSpan.BackgroundColor);
            }
            set
            {
                EditableText.RemoveSpan(cursorBackSpan);
                cursorBackSpan = new BackgroundColorSpan(value);
                // Paints the new span only while cursorStart is inside the text; otherwise the
                // cursor stays unpainted until the next OnNewData.
                if (cursorStart < Length())
                    EditableText.SetSpan(cursorBackSpan, (int)cursorStart, (int)(cursorStart + 1), SpanTypes.ExclusiveExclusive);
            }
        }
        public Color CursorForeground
        {
            get
            {
                return new Color(cursorForeSpan.ForegroundColor);
            }
            set
            {
                var ed = EditableText;
                ed.RemoveSpan(cursorForeSpan);
                cursorForeSpan = new ForegroundColorSpan(value);
                if (cursorStart < Length())
                    EditableText.SetSpan(cursorForeSpan, (int)cursorStart, (int)(cursorStart + 1), SpanTypes.ExclusiveExclusive);
            }
        }
        /// <summary>
        /// Besides storing the value, applies it as the view background, the color behind cells
        /// that have no background span.
        /// </summary>
        public Color DefaultBackground
        {
            get
            {
                return defaultBackground;
            }
            set
            {
                defaultBackground = value;
                SetBackgroundColor(value);
            }
        }
        /// <summary>
        /// Applied as the view's text color, so cells whose foreground index is -1 use it.
        /// </summary>
        public Color DefaultForeground
        {
            get
            {
                return defaultForeground;
            }
            set
            {
                defaultForeground = value;
                SetTextColor(value);
            }
        }
        public CompletionCode DisconnectionReason { get; protected set; }
        /// <summary>
        /// Same Input instance that OnCreateInputConnection hands to the IME.
        /// </summary>
        public IInputConnection InputConnection
        {
            get
            {
                return input;
            }
        }
        public bool LogToTerminal { get; set; }
        public int BackscrollMax { get; set; }
        public ConnectionState State { get; protected set; }
        public Color[] TerminalColors { get; private set; }
        /// <summary>
        /// The setter updates the view text size, remeasures the cell size and recomputes the grid
        /// on every real change. It then calls SetSize only when resumed and a session exists.
        /// </summary>
        public float TerminalTextSize
        {
            get { return terminalTextSize; }
            set
            {
                if (Math.Abs(value - terminalTextSize) < textSizePrecision)
                    return;
                terminalTextSize = value;
                TextSize = value;
                var paint = Paint;
                // The font is monospace, so one glyph's advance gives the cell width for the whole
                // grid.
                fontWidth = paint.MeasureText("l");
                fontHeight = LineHeight;
                CalculateTerminalSize();
                // While paused, only the local grid size changes; native SetSize and the redraw
                // are skipped.
                if (!resumed.WaitOne(0))
                    return;
                lock (mutex)
                {
                    if (terminalContext != System.IntPtr.Zero)
                        needAllData = (TerminalNativeAPI.SetSize(terminalContext, columnCount, rowCount) != 0);
                    if (needAllData)
                        Post(() => OnNewData());
                }
            }
        }
        public bool Verbose { get; set; }
        #endregion

        #region Overriden methods

        /// <summary>
        /// Lets the base class fill outAttrs first, then overrides the IME options. There is no
        /// enter action and no fullscreen extract UI, and the visible-password variation keeps the
        /// keyboard from autocorrecting or capitalizing. Returns Input, not the base connection, so
        /// committed text never edits the view.
        /// </summary>
        public override IInputConnection OnCreateInputConnection(EditorInfo outAttrs)
        {
            var outConnection = base.OnCreateInputConnection(outAttrs);
            outAttrs.ImeOptions = ImeFlags.NoEnterAction | ImeFlags.NoExtractUi | (ImeFlags)ImeAction.None;
            outAttrs.InitialCapsMode = 0;
            outAttrs.InputType = InputTypes.ClassText | InputTypes.TextVariationVisiblePassword | InputTypes.TextFlagMultiLine;
            return input;
        }

        /// <summary>
        /// Handles hardware keys: special keys become TerminalKeyType values, numpad keys become
        /// literal characters, and everything else is sent as one character with the Ctrl flag.
        /// Returns true for all but the system keys, so EditText never edits its own text.
        /// </summary>
        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            // Local Ctrl flag from this event; it shadows the controlOn field used by the IME
            // path.
            var controlOn = (e.IsCtrlPressed ? 1 : 0);
            switch (keyCode)
            {
                case Keycode.Back:
                case Keycode.VolumeUp:
                case Keycode.VolumeDown:
                case Keycode.Menu:
                    // System keys go to the base class so Back, volume and Menu keep working.
                    return base.OnKeyDown(keyCode, e);
                #region Other handled key
                case Keycode.AltLeft:
                case Keycode.AltRight:
                case Keycode.CtrlLeft:
                case Keycode.CtrlRight:
                    // Lone modifier presses are consumed; their state is read on the next key
                    // through IsCtrlPressed.
                    return true;
                #endregion
            }
            lock (mutex)
            {
                if (terminalContext == System.IntPtr.Zero)
                {
                    // With no session the key is swallowed, so it doesn't reach EditText either.
                    return true;
                }
                switch (keyCode)
                {
                    case Keycode.NumpadEnter:
                        // Numpad Enter passes 1 as the fourth argument where the main Enter key
                        // passes 0.
                        var cn = TerminalNativeAPI.Send(terminalContext, IntPtr.Zero, 0, 1, (byte)controlOn, TerminalNativeAPI.TerminalKeyType.KeyReturn);
                        break;

                    case Keycode.Enter:
                        TerminalNativeAPI.Send(terminalContext, IntPtr.Zero, 0, 0, (byte)controlOn, TerminalNativeAPI.TerminalKeyType.KeyReturn);
                        break;

                    case Keycode.DpadUp:
                        var no = TerminalNativeAPI.Send(terminalContext, IntPtr.Zero, 0, 0, (byte)controlOn, TerminalNativeAPI.TerminalKeyType.KeyUp);
                        break;

                    case Keycode.DpadDown:
                        TerminalNativeAPI.Send(terminalContext, IntPtr.Zero, 0, 0, (byte)controlOn, TerminalNativeAPI.TerminalKeyType.KeyDown);
                        break;

                    case Keycode.DpadRight:
                        TerminalNativeAPI.Send(terminalContext, IntPtr.Zero, 0, 0, (byte)controlOn, TerminalNativeAPI.TerminalKeyType.KeyRight);
                        break;

                    case Keycode.DpadLeft:
                        TerminalNativeAPI.Send(terminalContext, IntPtr.Zero, 0, 0, (byte)controlOn, TerminalNativeAPI.TerminalKeyType.KeyLeft);
                        break;

                    case Keycode.Del:
                        var nc = TerminalNativeAPI.Send(terminalContext, IntPtr.Zero, 0, 0, (byte)controlOn, TerminalNativeAPI.TerminalKeyType.KeyBackspace);
                        break;
                    case Keycode.ForwardDel:
                        TerminalNativeAPI.Send(terminalContext, IntPtr.Zero, 0, 0, (byte)controlOn, TerminalNativeAPI.TerminalKeyType.KeyDelete);
                        break;

                    case Keycode.Tab:
                        TerminalNativeAPI.Send(terminalContext, IntPtr.Zero, 0, 0, (byte)controlOn, TerminalNativeAPI.TerminalKeyType.KeyTab);
                        break;

                    case Keycode.Numpad0:
                    case Keycode.Numpad1:
                    case Keycode.Numpad2:
                    case Keycode.Numpad3:
                    case Keycode.Numpad4:
                    case Keycode.Numpad5:
                    case Keycode.Numpad6:
                    case Keycode.Numpad7:
                    case Keycode.Numpad8:
                    case Keycode.Numpad9:
                        // Maps the keycode to its ASCII digit by offset: for Numpad7, 7 - 0 + '0'
                        // gives '7'.
                        var b = (Byte)((int)keyCode - (int)Keycode.Numpad0 + (int)'0');
                        // The native buffer is freed right after Send, so Send must not keep the
                        // pointer.
                        var s = IxdaZoHelper.NativeUtf8FromString(new string((char)b, 1));
                        var cntt = TerminalNativeAPI.Send(terminalContext, s, 1, 1, (byte)controlOn, TerminalNativeAPI.TerminalKeyType.None);
                        IxdaZoHelper.FreeNativeUtf8(s);
                        break;

                    case Keycode.NumpadSubtract:
                        var sSub = IxdaZoHelper.NativeUtf8FromString("-");
                        var cntSub = TerminalNativeAPI.Send(terminalContext, sSub, 1, 1, (byte)controlOn, TerminalNativeAPI.TerminalKeyType.None);
                        IxdaZoHelper.FreeNativeUtf8(sSub);
                        break;

                    case Keycode.NumpadDot:
                        var sDot = IxdaZoHelper.NativeUtf8FromString(".");
                        var cntDot = TerminalNativeAPI.Send(terminalContext, sDot, 1, 1, (byte)controlOn, TerminalNativeAPI.TerminalKeyType.None);
                        IxdaZoHelper.FreeNativeUtf8(sDot);
                        break;
                    case Keycode.NumpadAdd:
                        var sAdd = IxdaZoHelper.NativeUtf8FromString("+");
                        var cntAdd = TerminalNativeAPI.Send(terminalContext, sAdd, 1, 1, (byte)controlOn, TerminalNativeAPI.TerminalKeyType.None);
                        IxdaZoHelper.FreeNativeUtf8(sAdd);
                        break;
                    default:
                        string str;
                        // Without Ctrl, the key's Unicode character is sent, with dead-key
                        // composition applied.
                        if (controlOn == 0)
                        {
                            var c = e.UnicodeChar;
                            // Android marks a dead key by setting the sign bit of UnicodeChar.
                            // Masking with int.MaxValue keeps the accent, which is remembered and
                            // still sent as a character below.
                            if ((c & int.MinValue) != 0)
                            {
                                c &= int.MaxValue;
                                lastDeadKey = c;
                            }
                            else if (lastDeadKey != 0)
                            {
                                // Combines the stored accent with this key. For an acute accent
                                // followed by e this yields é; then Left and Delete remove the
                                // accent already sent, and é replaces it. If there is no
                                // combination, c is sent unchanged.
                                var newchar = KeyCharacterMap.GetDeadChar(lastDeadKey, c);
                                if (newchar != 0)
                                {
                                    c = newchar;
                                    var cr = TerminalNativeAPI.Send(terminalContext, IntPtr.Zero, 0, 0, 0, TerminalNativeAPI.TerminalKeyType.KeyLeft);
                                    var cr1 = TerminalNativeAPI.Send(terminalContext, IntPtr.Zero, 0, 0, 0, TerminalNativeAPI.TerminalKeyType.KeyDelete);
                                }
                                lastDeadKey = 0;
                            }
                            str = new string((char)c, 1);
                        }
                        else
                        {
                            // With Ctrl held, the key's printed label is sent, so the engine
                            // receives the base letter along with the control flag.
                            str = new string((char)e.DisplayLabel, 1);
                        }
                        var sint = IxdaZoHelper.NativeUtf8FromString(str);
                        TerminalNativeAPI.Send(terminalContext, sint, -1, 1, (byte)controlOn, 0);
                        IxdaZoHelper.FreeNativeUtf8(sint);
                        break;
                }
            }
            return true;
        }

        /// <summary>
        /// Consumes every key-up except the system keys, matching OnKeyDown, so EditText never sees
        /// half a key press.
        /// </summary>
        public override bool OnKeyUp(Keycode keyCode, KeyEvent e)
        {
            switch (keyCode)
            {
                case Keycode.Back:
                case Keycode.VolumeUp:
                case Keycode.VolumeDown:
                case Keycode.Menu:
                    return base.OnKeyUp(keyCode, e);
                default:
                    return true;
            }
        }

        /// <summary>
        /// Until OnResume, OnNewData, OnSizeChanged and the native resize in TerminalTextSize
        /// return early.
        /// </summary>
        public void OnPause()
        {
            resumed.Reset();
        }

        public void OnResume()
        {
            resumed.Set();
            // Redraws after resuming to show output that arrived while drawing was suspended.
            Post(new Action(() => { OnNewData(); }));
        }

        public override void OnRestoreInstanceState(IParcelable state)
        {
            // Hands the base class only its own nested state; the cast expects an AbsSavedState.
            base.OnRestoreInstanceState(((AbsSavedState)state).SuperState);
            if (state is SavedState)
            {
                var tss = (SavedState)state;
                BackscrollMax = tss.BackscrollMax;
                // Copies into the existing palette array, so anything holding TerminalColors sees
                // the restored colors.
                for (var i = 0; i < 16; ++i)
                    TerminalColors[i] = tss.Colors[i];
                CursorBackground = tss.CursorBackground;
                CursorForeground = tss.CursorForeground;
                cursorVisible = tss.CursorVisible;
                DefaultBackground = tss.DefaultBackground;
                DefaultForeground = tss.DefaultForeground;
                // Goes through the setter, so a changed size remeasures the cells and recomputes
                // the grid.
                TerminalTextSize = tss.TerminalTextSize;
            }
        }
        /// <summary>
        /// The live palette array is referenced rather than copied; WriteToParcel writes its 16
        /// entries.
        /// </summary>
        public override IParcelable OnSaveInstanceState()
        {
            return new SavedState(base.OnSaveInstanceState())
            {
                BackscrollMax = BackscrollMax,
                Colors = TerminalColors,
                CursorBackground = CursorBackground,
                CursorForeground = CursorForeground,
                CursorVisible = cursorVisible,
                DefaultBackground = DefaultBackground,
                DefaultForeground = DefaultForeground,
                TerminalTextSize = TerminalTextSize
            };
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Sends text as UTF-8 through a native buffer that is freed right after the call. It is a
        /// no-op without a session.
        /// </summary>
        public void Send(string text)
        {
            lock (mutex)
            {
                if (terminalContext == IntPtr.Zero)
                {
                    return;
                }
                var s = IxdaZoHelper.NativeUtf8FromString(text);
                TerminalNativeAPI.Send(terminalContext, s, -1, 0, 0, 0);
                IxdaZoHelper.FreeNativeUtf8(s);
            }
        }

        /// <summary>
        /// Receives the AltUsed and ControlUsed notifications; it must be set before Alt or Ctrl
        /// input reaches Input, because those posts call it without a null check.
        /// </summary>
        public void SetEventSink(IVT100TerminalEventSink newEventSink)
        {
            eventSink = newEventSink;
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Get returns an unmanaged UTF-16 buffer that is read into a managed string, written, then
        /// freed with FreeHGlobal. A null secret is written as a null string, so
        /// ReadIntoSecureString returns null for it.
        /// </summary>
        protected static void WriteFromSecureString(Parcel parcel, SecretString s)
        {
            if(s != null)
            {
                var ptr = s.Get();
                var str = Marshal.PtrToStringUni(ptr);
                parcel.WriteString(str);
                Marshal.FreeHGlobal(ptr);
            }
            else
            {
                parcel.WriteString(null);
            }
        }

        /// <summary>
        /// Rebuilds the secret char by char from the parcel string, then makes it read-only, so the
        /// caller gets a sealed value.
        /// </summary>
        protected static SecretString ReadIntoSecureString(Parcel parcel)
        {
            var str = parcel.ReadString();
            if (str == null)
                return null;
            var s = new SecretString();
            foreach (var c in str)
                s.AppendChar(c);
            s.MakeReadOnly();
            return s;
        }

        /// <summary>
        /// Skips resizing while paused or while an action mode is open. Otherwise it recomputes the
        /// grid on the UI thread and sends SetSize from a thread-pool thread, so the native call
        /// doesn't hold up layout.
        /// </summary>
        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            if (!resumed.WaitOne(0))
                return;
            if (actionOn)
                return;
            CalculateTerminalSize();
            System.Threading.ThreadPool.QueueUserWorkItem((o) => { CalculateSize(o); });
        }

        /// <summary>
        /// Cell counts are truncated and kept at 1 or more. For example, 1080 px usable width with
        /// 20 px cells gives 54 columns, and 1070 px gives 53.5, which truncates to 53.
        /// </summary>
        void CalculateTerminalSize()
        {
            // Horizontal space subtracts the total padding (including compound drawables),
            // vertical space subtracts only the plain padding.
            var getWidth = Width - TotalPaddingLeft - TotalPaddingRight;
            var getHeight = Height - PaddingTop - PaddingBottom;
            var neededColumns = getWidth / fontWidth;
            var neededRows = getHeight / fontHeight;
            columnCount = (neededColumns <= 1 ? 1 : (int)neededColumns);
            rowCount = (neededRows <= 1 ? 1 : (int)neededRows);
        }

        /// <summary>
        /// Runs on the thread pool and reads the grid values CalculateTerminalSize just wrote; when
        /// a full resend is needed, the redraw is posted to the UI thread.
        /// </summary>
        void CalculateSize(object state)
        {
            lock (mutex)
            {
                if (terminalContext != System.IntPtr.Zero)
                    needAllData = (TerminalNativeAPI.SetSize(terminalContext, columnCount, rowCount) != 0);
            }
            if (needAllData)
                Post(() => OnNewData());
        }

        /// <summary>
        /// Rebuilds the visible text from the native buffer. It first undoes the previous cursor
        /// decoration, builds spanned lines from GetLine, drops or replaces text by the offsets
        /// Lock returned, then re-adds cursor padding and spans. It runs only on the UI thread and
        /// returns early while paused or without a session.
        /// </summary>
        protected unsafe void OnNewData()
        {
            if (!resumed.WaitOne(0))
                return;
            var s = EditableText;
            // Cursor spans and padding come off before the native offsets are applied, because
            // those offsets refer to text without the decoration.
            s.RemoveSpan(cursorBackSpan);
            s.RemoveSpan(cursorForeSpan);
            if (cursorOffsetLength > 0)
            {
                var ne = s.Delete((int)cursorOffsetStart, (int)(cursorOffsetStart + cursorOffsetLength));
            }
            lock (mutex)
            {
                if (terminalContext == System.IntPtr.Zero)
                {
                    var d = Android.Util.Log.Debug("TSS", "Internal connection is null");
                    return;
                }
                int offset, offsetEnd;
                // Lock fills offset with the number of leading characters to drop and offsetEnd
                // with the position from which the rebuilt text replaces the tail. The flag asks
                // for the whole screen when a resize required it.
                TerminalNativeAPI.Lock(terminalContext, needAllData ? (byte)1 : (byte)0, out offset, out offsetEnd);
                var ssb = new SpannableStringBuilder();
                var ptr = (IntPtr)0;
                var textOffset = 0;
                byte lastLine = 0;
                while (true)
                {
                    IntPtr renderingPtr;
                    int length;
                    int c;
                    // Each call yields one line: ptr holds c bytes of UTF-8, renderingPtr holds 3
                    // bytes per cell for length cells, and a nonzero result marks the last line.
                    lastLine = TerminalNativeAPI.GetLine(terminalContext, out ptr, out renderingPtr, out length, out c);
                    if (length > 0)
                    {
                        // Span positions advance by cells (length), so they line up with the
                        // decoded text only when each cell decodes to one UTF-16 char.
                        var line = utf8.GetString((byte*)ptr.ToPointer(), c);
                        ssb.Append(line);
                        var rendering = (byte*)renderingPtr.ToPointer();
                        var pointer = 0;
                        var nextIMax = 1;
                        var colorChar = 0;
                        var styleChar = 0;
                        var underlineChar = 0;
                        var boldChar = 0;
                        int currentFore, currentBack;
                        bool currentReverse, currentUnderline;
                        // Per cell, byte 0 carries the foreground index, byte 1 the background
                        // index and byte 2 the flags. With flag 128 set, both colors are the high
                        // nibbles and reverse is off. Otherwise each color is the low nibble when
                        // its flag (32 or 64) is set, or -1 for the view default. Bold is flag 1
                        // in both layouts.
                        if ((rendering[2] & 128) != 0)
                        {
                            currentFore = rendering[0] >> 4;
                            currentBack = rendering[1] >> 4;
                            currentReverse = false;
                            currentUnderline = (rendering[2] & 16) != 0;
                        }
                        else
                        {
                            currentFore = (rendering[2] & 32) != 0 ? rendering[0] & 15 : -1;
                            currentBack = (rendering[2] & 64) != 0 ? rendering[1] & 15 : -1;
                            currentReverse = (rendering[2] & 8) != 0;
                            currentUnderline = (rendering[2] & 2) != 0;
                        }
                        var currentBold = (rendering[2] & 1) != 0;
                        // Walks runs of identical cells. Each attribute keeps its own run start
                        // (colorChar, styleChar, underlineChar, boldChar), so a span closes only
                        // when its own attribute changes. For example, cells 0-3 red then 4-5
                        // green: the scan stops at 4, a red span covers 0..4, and colorChar
                        // becomes 4.
                        while (pointer < length)
                        {
                            var currentPointer = rendering + pointer * 3;
                            var pointerFore = currentPointer;
                            // Advances nextIMax to the first cell whose three bytes differ from
                            // the run's first cell; at line end pointerFore is left on the last
                            // cell.
                            for (; nextIMax < length; nextIMax++)
                            {
                                pointerFore = rendering + nextIMax * 3;
                                if ((*currentPointer != *pointerFore) || (currentPointer[1] != pointerFore[1]) || (currentPointer[2] != pointerFore[2]))
                                    break;
                            }
                            var nextBold = (pointerFore[2] & 1) != 0;
                            int nextForeColor, nextBackColor;
                            bool nextReverse, nextUnderline;
                            if ((pointerFore[2] & 128) != 0)
                            {
                                nextForeColor = *pointerFore >> 4;
                                nextBackColor = pointerFore[1] >> 4;
                                nextReverse = false;
                                nextUnderline = (pointerFore[2] & 16) != 0;
                            }
                            else
                            {
                                nextForeColor = (pointerFore[2] & 32) != 0 ? *pointerFore & 15 : -1;
                                nextBackColor = (pointerFore[2] & 64) != 0 ? pointerFore[1] & 15 : -1;
                                nextReverse = (pointerFore[2] & 8) != 0;
                                nextUnderline = (pointerFore[2] & 2) != 0;
                            }
                            // Once the scan reaches the end of the line, every open span is closed
                            // at the line's length, whatever the next attributes are.
                            var lineEnd = nextIMax >= length;
                            if (nextForeColor != currentFore || nextReverse != currentReverse || lineEnd)
                            {
                                // Reverse video swaps the two indexes; an index of -1 adds no
                                // span, so the view's default color shows through.
                                var foreColor = currentReverse ? currentBack : currentFore;
                                if (foreColor >= 0)
                                    ssb.SetSpan(new ForegroundColorSpan(TerminalColors[foreColor]), textOffset + colorChar, textOffset + nextIMax, SpanTypes.ExclusiveExclusive);
                                colorChar = nextIMax;
                            }
                            if (nextBackColor != currentBack || nextReverse != currentReverse || lineEnd)
                            {
                                var backgroundColor = currentReverse ? currentFore : currentBack;
                                if (backgroundColor >= 0)
                                    ssb.SetSpan(new BackgroundColorSpan(TerminalColors[backgroundColor]), textOffset + styleChar, textOffset + nextIMax, SpanTypes.ExclusiveExclusive);
                                styleChar = nextIMax;
                            }
                            if (nextUnderline != currentUnderline || lineEnd)
                            {
                                if (currentUnderline)
                                    ssb.SetSpan(new UnderlineSpan(), textOffset + underlineChar, textOffset + nextIMax, SpanTypes.ExclusiveExclusive);
                                underlineChar = nextIMax;
                            }
                            if (nextBold != currentBold || lineEnd)
                            {
                                if (currentBold)
                                    ssb.SetSpan(new StyleSpan(TypefaceStyle.Bold), textOffset + boldChar, textOffset + nextIMax, SpanTypes.ExclusiveExclusive);
                                boldChar = nextIMax;
                            }
                            currentFore = nextForeColor;
                            currentBack = nextBackColor;
                            currentUnderline = nextUnderline;
                            currentBold = nextBold;
                            currentReverse = nextReverse;
                            pointer = nextIMax;
                            // The cell at nextIMax already starts the new run, so scanning resumes
                            // one past it.
                            ++nextIMax;
                        }
                        textOffset += length;
                    }
                    // Newlines go only between lines, and each one counts as one position in
                    // textOffset.
                    if (lastLine != 0)
                        break;
                    var nee = ssb.Append("\n");
                    textOffset++;
                }
                // Groups the deletes, replace and cursor inserts into one batch, so layout and the
                // IME see a single change.
                BeginBatchEdit();
                if (offset > 0)
                {
                    // When the drop count exceeds the current text, the whole text is cleared
                    // instead of deleting past its end.
                    if (offset > s.Length())
                    {
                        var ne = s.Delete(0, s.Length());
                    }
                    else
                        s.Delete(0, offset);
                }
                // Clamped so Replace never starts beyond the text; the tail from offsetEnd onward
                // is replaced by the rebuilt lines.
                if (offsetEnd > s.Length())
                    offsetEnd = s.Length();
                var nex = s.Replace(offsetEnd, s.Length(), ssb);
                if (cursorVisible)
                {
                    uint row, column;
                    // Returns the cursor's text offset, or a negative value. row and column give
                    // how far past that offset the cursor sits, in lines and cells.
                    var cursorOffset = TerminalNativeAPI.GetCursor(terminalContext, out column, out row);
                    if (cursorOffset < 0)
                    {
                        // No cursor position: no padding is recorded, and the spans removed above
                        // stay off.
                        cursorOffsetLength = 0;
                    }
                    else
                    {
                        // The cursor is below the text: row newlines then column spaces are
                        // appended, and the cursor sits on the last padding char. For row 2,
                        // column 3 the padding is 5 chars and cursorStart is the padding start
                        // plus 4.
                        if (row > 0)
                        {
                            cursorOffsetStart = (uint)s.Length();
                            cursorOffsetLength = row + column;
                            cursorStart = cursorOffsetStart + cursorOffsetLength - 1;
                            var ssbcursor = new SpannableStringBuilder();
                            for (uint i = 0; i < row; ++i)
                            {
                                var e = ssbcursor.Append("\n");
                            }
                            for (uint i = 0; i < column; ++i)
                            {
                                var e = ssbcursor.Append(" ");
                            }
                            var ne = s.Append(ssbcursor);
                        }
                        else if (column > 0)
                        {
                            var ssbcursor = new SpannableStringBuilder();
                            for (uint i = 0; i < column; ++i)
                            {
                                ssbcursor.Append(" ");
                            }
                            var ne = s.Insert(cursorOffset, ssbcursor);
                            cursorOffsetStart = (uint)cursorOffset;
                            cursorOffsetLength = column;
                            cursorStart = (uint)cursorOffset + column - 1;
                        }
                        else
                        {
                            // The cursor is on an existing char, so no padding is needed.
                            cursorStart = (uint)cursorOffset;
                            cursorOffsetLength = 0;
                        }
                        // Keeps the one-cell spans inside the text.
                        if (cursorStart < s.Length())
                        {
                            s.SetSpan(cursorBackSpan, (int)cursorStart, (int)cursorStart + 1, SpanTypes.ExclusiveExclusive);
                            s.SetSpan(cursorForeSpan, (int)cursorStart, (int)cursorStart + 1, SpanTypes.ExclusiveExclusive);
                        }
                    }
                }
                EndBatchEdit();
                // Cleared only after a completed redraw, so a pending full resend survives an
                // early return.
                needAllData = false;
                TerminalNativeAPI.Unlock(terminalContext);
                // Puts the selection at the end of the text, keeping the newest output in view.
                SetSelection(s.Length());
            }
        }

        /// <summary>
        /// Frees a string pointer with FreeHGlobal; the pointer must come from an
        /// AllocHGlobal-compatible allocation.
        /// </summary>
        protected void OnReleaseString(IntPtr str)
        {
            Marshal.FreeHGlobal(str);
        }

        /// <summary>
        /// Keeps only the first exception, so later ones do not overwrite the original cause.
        /// </summary>
        protected void RecordCallbackException(Exception e)
        {
            if (callbackException == null)
                callbackException = e;
        }
        #endregion

        /// <summary>
        /// Required for handling the KeyEvent sent by the software keyboards
        /// </summary>
        class Input : Java.Lang.Object, IInputConnection
        {
            VT100Terminal parent;
            public Input(VT100Terminal terminal)
            {
                parent = terminal;
            }

            /// <summary>
            /// Editing and query calls on this connection report no support or return nothing, so
            /// the IME can neither read nor change the view's text; input arrives only through
            /// CommitText, SendKeyEvent and the delete calls.
            /// </summary>
            public bool BeginBatchEdit()
            {
                return false;
            }

            public bool ClearMetaKeyStates(MetaKeyStates states)
            {
                return false;
            }

            public void CloseConnection()
            {
            }

            public bool CommitCompletion(CompletionInfo info)
            {
                return false;
            }

            public bool CommitContent(InputContentInfo info, InputContentFlags flags, Android.OS.Bundle bundle)
            {
                return false;
            }
            public bool CommitCorrection(CorrectionInfo info)
            {
                return false;
            }

            /// <summary>
            /// Sends committed IME text to the terminal. Alt sends ESC first and posts AltUsed;
            /// text starting with a newline becomes a single Return key, and any remaining chars
            /// are dropped. Other text goes out as UTF-8 with the Ctrl flag, followed by a
            /// ControlUsed post when Ctrl is on.
            /// </summary>
            public bool CommitText(Java.Lang.ICharSequence text, int newCursorPosition)
            {
                lock (parent.mutex)
                {
                    if (parent.altOn)
                    {
                        if (parent.terminalContext != IntPtr.Zero)
                        {
                            var cnt = TerminalNativeAPI.Send(parent.terminalContext, IntPtr.Zero, 0, 0, 0, TerminalNativeAPI.TerminalKeyType.KeyESC);
                        }
                        parent.Post(new Action(() => { parent.eventSink.AltUsed(); }));
                    }
                    if (text.Length() > 0 && text.CharAt(0) == '\n')
                    {
                        if (parent.terminalContext != IntPtr.Zero)
                        {
                            var cnt = TerminalNativeAPI.Send(parent.terminalContext, IntPtr.Zero, 0, 0, 0, TerminalNativeAPI.TerminalKeyType.KeyReturn);
                        }
                    }
                    else
                    {
                        if (parent.terminalContext != IntPtr.Zero)
                        {
                            IntPtr s = IxdaZoHelper.NativeUtf8FromString(text.ToString());
                            var cnt = TerminalNativeAPI.Send(parent.terminalContext, s, -1, 0, parent.controlOn ? (byte)1 : (byte)0, 0);
                            IxdaZoHelper.FreeNativeUtf8(s);
                        }
                    }
                    if (parent.controlOn)
                    {
                        var cnt = parent.Post(new Action(() => { parent.eventSink.ControlUsed(); }));
                    }
                }
                return false;
            }

            /// <summary>
            /// Any IME delete request becomes one Backspace key, whatever the lengths: beforeLength
            /// 3 still deletes one char.
            /// </summary>
            public bool DeleteSurroundingText(int beforeLength, int afterLength)
            {
                //backspace
                var ev = new KeyEvent(KeyEventActions.Down, Keycode.Del);
                var res = SendKeyEvent(ev);
                return true;
            }

            public bool DeleteSurroundingTextInCodePoints(int beforeLength, int afterLength)
            {
                //backspace
                var ev = new KeyEvent(KeyEventActions.Down, Keycode.Del);
                var res = SendKeyEvent(ev);
                return true;
            }

            public bool EndBatchEdit()
            {
                return false;
            }

            public bool FinishComposingText()
            {
                return false;
            }

            public CapitalizationMode GetCursorCapsMode(CapitalizationMode flags)
            {
                return 0;
            }

            public ExtractedText GetExtractedText(ExtractedTextRequest request, GetTextFlags flags)
            {
                return null;
            }

            public Java.Lang.ICharSequence GetSelectedTextFormatted(GetTextFlags flags)
            {
                return null;
            }

            public Java.Lang.ICharSequence GetTextAfterCursorFormatted(int n, GetTextFlags flags)
            {
                return null;
            }

            public Java.Lang.ICharSequence GetTextBeforeCursorFormatted(int n, GetTextFlags flags)
            {
                return null;
            }

            public Android.OS.Handler Handler
            {
                get
                {
                    return null;
                }
            }

            public bool PerformContextMenuAction(int id)
            {
                return false;
            }

            /// <summary>
            /// Consumes editor actions, so an IME action button does nothing in the view.
            /// </summary>
            public bool PerformEditorAction(ImeAction editorAction)
            {
                return true;
            }

            public bool PerformPrivateCommand(string action, Android.OS.Bundle data)
            {
                return false;
            }

            public bool ReportFullscreenMode(bool enabled)
            {
                return false;
            }

            public bool RequestCursorUpdates(int cursorUpdateMode)
            {
                return false;
            }

            /// <summary>
            /// Handles key events from the IME. CtrlLeft and AltLeft only update the modifier
            /// flags, and events other than Down are consumed without effect. Alt sends ESC before
            /// any key but the arrows, though arrows still post AltUsed. Mapped keys become
            /// TerminalKeyType values, and anything else is sent as its Unicode character.
            /// </summary>
            public bool SendKeyEvent(KeyEvent keyEvent)
            {
                var action = keyEvent.Action;
                var keyCode = keyEvent.KeyCode;
                switch (keyCode)
                {
                    case Keycode.CtrlLeft:
                        parent.controlOn = (action != KeyEventActions.Up);
                        return true;
                    case Keycode.AltLeft:
                        parent.altOn = (action != KeyEventActions.Up);
                        return true;
                }
                if (action != KeyEventActions.Down)
                    return true;
                if (parent.altOn)
                {
                    switch(keyCode)
                    {
                        case Keycode.DpadUp:
                        case Keycode.DpadDown:
                        case Keycode.DpadLeft:
                        case Keycode.DpadRight:
                            break;
                        default:
                            lock (parent.mutex)
                            {
                                if (parent.terminalContext != IntPtr.Zero)
                                {
                                    var cnt = TerminalNativeAPI.Send(parent.terminalContext, IntPtr.Zero, 0, 0, 0, TerminalNativeAPI.TerminalKeyType.KeyESC);
                                }
                            }
                            break;
                    }
                    parent.Post(new Action(() => { parent.eventSink.AltUsed(); }));
                }
                // Ctrl is read once, so the key and the ControlUsed post agree even if the flag
                // changes meanwhile.
                var controlOn = (parent.controlOn ? (byte)1 : (byte)0);
                lock (parent.mutex)
                {
                    if (parent.terminalContext != IntPtr.Zero)
                    {
                        switch (keyCode)
                        {
                            case Keycode.Enter:
                                var cnte = TerminalNativeAPI.Send(parent.terminalContext, IntPtr.Zero, 0, 0, controlOn, TerminalNativeAPI.TerminalKeyType.KeyReturn);
                                break;
                            case Keycode.Del:
                                var cntb = TerminalNativeAPI.Send(parent.terminalContext, IntPtr.Zero, 0, 0, controlOn, TerminalNativeAPI.TerminalKeyType.KeyBackspace);
                                break;
                            case Keycode.Escape:
                                var cntes = TerminalNativeAPI.Send(parent.terminalContext, IntPtr.Zero, 0, 0, controlOn, TerminalNativeAPI.TerminalKeyType.KeyESC);
                                break;
                            case Keycode.Tab:
                                var cntt = TerminalNativeAPI.Send(parent.terminalContext, IntPtr.Zero, 0, 0, controlOn, TerminalNativeAPI.TerminalKeyType.KeyTab);
                                break;
                            case Keycode.DpadUp:
                                var cntu = TerminalNativeAPI.Send(parent.terminalContext, IntPtr.Zero, 0, 0, controlOn, TerminalNativeAPI.TerminalKeyType.KeyUp);
                                break;
                            case Keycode.DpadDown:
                                var cntd = TerminalNativeAPI.Send(parent.terminalContext, IntPtr.Zero, 0, 0, controlOn, TerminalNativeAPI.TerminalKeyType.KeyDown);
                                break;
                            case Keycode.DpadRight:
                                var cntr = TerminalNativeAPI.Send(parent.terminalContext, IntPtr.Zero, 0, 0, controlOn, TerminalNativeAPI.TerminalKeyType.KeyRight);
                                break;
                            case Keycode.DpadLeft:
                                var cntl = TerminalNativeAPI.Send(parent.terminalContext, IntPtr.Zero, 0, 0, controlOn, TerminalNativeAPI.TerminalKeyType.KeyLeft);
                                break;
                            case Keycode.MoveHome:
                                var cntmh = TerminalNativeAPI.Send(parent.terminalContext, IntPtr.Zero, 0, 0, controlOn, TerminalNativeAPI.TerminalKeyType.KeyGoHome);
                                break;
                            case Keycode.MoveEnd:
                                var cntme = TerminalNativeAPI.Send(parent.terminalContext, IntPtr.Zero, 0, 0, controlOn, TerminalNativeAPI.TerminalKeyType.KeyGoEnd);
                                break;

                            default:
                                var s = IxdaZoHelper.NativeUtf8FromString(new string((char)keyEvent.UnicodeChar, 1));
                                var cnt = TerminalNativeAPI.Send(parent.terminalContext, s, -1, 1, controlOn, 0);
                                IxdaZoHelper.FreeNativeUtf8(s);
                                break;
                        }
                    }
                }
                // ControlUsed is posted after any Down key while Ctrl is on, even when no session
                // exists.
                if (controlOn > 0)
                {
                    parent.Post(new Action(() => { parent.eventSink.ControlUsed(); }));
                }
                return true;
            }

            public bool SetComposingRegion(int start, int end)
            {
                return false;
            }

            public bool SetComposingText(Java.Lang.ICharSequence text, int newCursorPosition)
            {
                return false;
            }

            public bool SetSelection(int start, int end)
            {
                return false;
            }
        }

        /// <summary>
        /// Action Mode used when nothing is selected: removes the cut option and handles paste
        /// </summary>
        class InsertionCallback : Java.Lang.Object, ActionMode.ICallback
        {
            public InsertionCallback(VT100Terminal terminal)
            {
                parent = terminal;
            }
            /// <summary>
            /// Paste goes ahead only when State is Connected and a session exists. It sends the
            /// first clipboard item's text as UTF-8 and returns true. Other items, and pastes that
            /// can't go ahead, return false.
            /// </summary>
            public bool OnActionItemClicked(ActionMode mode, IMenuItem item)
            {
                if (item.ItemId == Android.Resource.Id.Paste)
                {
                    lock (parent.mutex)
                    {
                        if (parent.State != ConnectionState.Connected)
                            return false;
                        if (parent.terminalContext == System.IntPtr.Zero)
                            return false;
                        var clip = ((Android.Content.ClipboardManager)(parent.Context.GetSystemService(Context.ClipboardService))).PrimaryClip;
                        if (clip == null || clip.ItemCount == 0 || clip.GetItemAt(0).Text == null)
                            return false;
                        IntPtr str = IxdaZoHelper.NativeUtf8FromString(clip.GetItemAt(0).Text);
                        var cnt = TerminalNativeAPI.Send(parent.terminalContext, str, -1, 0, 0, 0);
                        IxdaZoHelper.FreeNativeUtf8(str);
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Removes Cut so terminal output can't be cut from the view, and sets actionOn so
            /// resizes pause while the menu is open.
            /// </summary>
            public bool OnCreateActionMode(ActionMode mode, IMenu menu)
            {
                menu.RemoveItem(Android.Resource.Id.Cut);
                parent.actionOn = true;
                return true;
            }

            /// <summary>
            /// Clears actionOn; the next size change resizes normally again.
            /// </summary>
            public void OnDestroyActionMode(ActionMode mode)
            {
                parent.actionOn = false;
            }

            /// <summary>
            /// Returns false, so the menu built in OnCreateActionMode is shown unchanged.
            /// </summary>
            public bool OnPrepareActionMode(ActionMode mode, IMenu menu)
            {
                return false;
            }
            VT100Terminal parent;
        }

        /// <summary>
        /// Action Mode used when text is selected: removes the cut option and handles paste
        /// </summary>
        class SelectionCallback : Java.Lang.Object, ActionMode.ICallback
        {
            public SelectionCallback(VT100Terminal terminal)
            {
                parent = terminal;
            }

            /// <summary>
            /// Same paste rule as InsertionCallback: only when Connected with a session, first
            /// clipboard item only, sent raw as UTF-8.
            /// </summary>
            public bool OnActionItemClicked(ActionMode mode, IMenuItem item)
            {
                if (item.ItemId == Android.Resource.Id.Paste)
                {
                    lock (parent.mutex)
                    {
                        if (parent.State != ConnectionState.Connected)
                            return false;
                        if (parent.terminalContext == System.IntPtr.Zero)
                        {
                            return false;
                        }
                        var clip = ((Android.Content.ClipboardManager)(parent.Context.GetSystemService(Context.ClipboardService))).PrimaryClip;
                        if (clip == null || clip.ItemCount == 0 || clip.GetItemAt(0).Text == null)
                            return false;
                        IntPtr str = IxdaZoHelper.NativeUtf8FromString(clip.GetItemAt(0).Text);
                        var cnt = TerminalNativeAPI.Send(parent.terminalContext, str, -1, 0, 0, 0);
                        IxdaZoHelper.FreeNativeUtf8(str);
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Drops Cut from the selection menu and sets actionOn, which pauses resizing until the
            /// mode ends.
            /// </summary>
            public bool OnCreateActionMode(ActionMode mode, IMenu menu)
            {
                menu.RemoveItem(Android.Resource.Id.Cut);
                parent.actionOn = true;
                return true;
            }

            /// <summary>
            /// Ends the pause on resizing set in OnCreateActionMode.
            /// </summary>
            public void OnDestroyActionMode(ActionMode mode)
            {
                parent.actionOn = false;
            }

            /// <summary>
            /// No changes to the menu between showings.
            /// </summary>
            public bool OnPrepareActionMode(ActionMode mode, IMenu menu)
            {
                return false;
            }
            VT100Terminal parent;
        }
    }
}
