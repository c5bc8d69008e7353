// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
using System;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    // A text view: its editable text with spans, colours, text size and the font metrics derived from it.
    public class TextView : View
    {
        readonly SpannableStringBuilder text = new SpannableStringBuilder();
        float textSize = 14;

        public TextView(Context context)
            : base(context)
        {
        }

        public TextView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public ActionMode.ICallback CustomInsertionActionModeCallback { get; set; }

        public ActionMode.ICallback CustomSelectionActionModeCallback { get; set; }

        public IEditable EditableText => text;

        public GravityFlags Gravity { get; set; }

        public InputTypes InputType { get; set; }

        public bool IsCursorVisible { get; private set; } = true;

        public int LineHeight => (int)Math.Round(textSize * LineSpacingMultiplier + LineSpacingExtra);

        public float LineSpacingExtra { get; private set; }

        public float LineSpacingMultiplier { get; private set; } = 1;

        public Paint Paint { get; } = new Paint { TextSize = 14 };

        public Color CurrentTextColor { get; private set; }

        public float TextSize
        {
            get => textSize;
            set
            {
                textSize = value;
                Paint.TextSize = value;
            }
        }

        public int TotalPaddingLeft => PaddingLeft;

        public int TotalPaddingRight => PaddingRight;

        public Typeface Typeface
        {
            get => Paint.Typeface;
            set => Paint.Typeface = value;
        }

        public bool BeginBatchEdit()
        {
            return true;
        }

        public bool EndBatchEdit()
        {
            return true;
        }

        public int Length()
        {
            return text.Length();
        }

        public virtual IInputConnection OnCreateInputConnection(EditorInfo outAttrs)
        {
            return null;
        }

        public void SetCursorVisible(bool visible)
        {
            IsCursorVisible = visible;
        }

        public void SetLineSpacing(float add, float mult)
        {
            LineSpacingExtra = add;
            LineSpacingMultiplier = mult;
        }

        public void SetTextColor(Color color)
        {
            CurrentTextColor = color;
        }
    }
}
