// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Java.Lang;

namespace Android.Text
{
    // Editable text with spans (colours, styles) over ranges of it; edits move or drop the spans they touch.
    public class SpannableStringBuilder : Java.Lang.Object, IEditable
    {
        readonly StringBuilder text = new StringBuilder();
        readonly List<Span> spans = new List<Span>();

        public SpannableStringBuilder()
        {
        }

        public SpannableStringBuilder(string text)
        {
            this.text.Append(text);
        }

        public char CharAt(int index)
        {
            lock (text)
            {
                return text[index];
            }
        }

        public int Length()
        {
            lock (text)
            {
                return text.Length;
            }
        }

        public override string ToString()
        {
            lock (text)
            {
                return text.ToString();
            }
        }

        public SpannableStringBuilder Append(string value)
        {
            lock (text)
            {
                text.Append(value);
            }

            return this;
        }

        public IEditable Append(ICharSequence value)
        {
            int length = Length();
            return Replace(length, length, value);
        }

        public IEditable Delete(int st, int en)
        {
            return Replace(st, en, null);
        }

        public IEditable Insert(int where, ICharSequence value)
        {
            return Replace(where, where, value);
        }

        public IEditable Replace(int st, int en, ICharSequence value)
        {
            var added = value as SpannableStringBuilder;
            string inserted = value?.ToString() ?? string.Empty;
            lock (text)
            {
                text.Remove(st, en - st).Insert(st, inserted);
                int delta = inserted.Length - (en - st);
                for (int i = spans.Count - 1; i >= 0; i--)
                {
                    Span s = spans[i];
                    if (s.Start >= st && s.End <= en && en > st)
                    {
                        spans.RemoveAt(i);
                        continue;
                    }

                    s.Start = s.Start >= en ? s.Start + delta : Math.Min(s.Start, st + inserted.Length);
                    s.End = s.End >= en ? s.End + delta : Math.Min(s.End, st + inserted.Length);
                }

                if (added != null && added != this)
                {
                    foreach (Span s in added.GetSpans())
                    {
                        spans.Add(new Span { What = s.What, Start = s.Start + st, End = s.End + st, Flags = s.Flags });
                    }
                }
            }

            return this;
        }

        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            lock (text)
            {
                spans.RemoveAll(s => s.What == what);
                spans.Add(new Span { What = what, Start = start, End = end, Flags = flags });
            }
        }

        public void RemoveSpan(Java.Lang.Object what)
        {
            lock (text)
            {
                spans.RemoveAll(s => s.What == what);
            }
        }

        /// <summary>The spans of the given type that cover any of [start, end).</summary>
        public T[] GetSpans<T>(int start, int end) where T : Java.Lang.Object
        {
            lock (text)
            {
                return spans.Where(s => s.What is T && s.Start < end && s.End > start).Select(s => (T)s.What).ToArray();
            }
        }

        Span[] GetSpans()
        {
            lock (text)
            {
                return spans.ToArray();
            }
        }

        class Span
        {
            public Java.Lang.Object What;
            public int Start, End;
            public SpanTypes Flags;
        }
    }
}
