// Stands in for Itenso.Rtf.Parser's RtfParser: reads RTF into groups, control words and text for its listeners.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Itenso.Rtf.Model;

namespace Itenso.Rtf.Parser
{
    public class RtfParser
    {
        private readonly IRtfParserListener[] listeners;

        public RtfParser(IRtfParserListener[] listeners)
        {
            this.listeners = listeners ?? new IRtfParserListener[0];
        }

        public bool IgnoreContentAfterRootGroup { get; set; }

        public void Parse(IRtfSource rtfSource)
        {
            string rtf = rtfSource.Content;
            var text = new StringBuilder();
            var bytes = new List<byte>();
            var unicodeSkips = new Stack<int>();
            int unicodeSkip = 1;
            int depth = 0;
            int i = 0;

            if (rtf.TrimStart().Length == 0 || rtf.TrimStart()[0] != '{')
            {
                throw new RtfException("RTF does not start with a group");
            }

            while (i < rtf.Length)
            {
                char c = rtf[i];

                if (c == '\\' && i + 3 < rtf.Length && rtf[i + 1] == '\'')
                {
                    int value;
                    if (int.TryParse(rtf.Substring(i + 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
                    {
                        bytes.Add((byte)value);
                        i += 4;
                        continue;
                    }
                }

                FlushBytes(bytes, text);

                if (c == '{')
                {
                    FlushText(text);
                    depth++;
                    unicodeSkips.Push(unicodeSkip);
                    foreach (var listener in listeners)
                    {
                        listener.GroupBegin();
                    }
                    i++;
                }
                else if (c == '}')
                {
                    FlushText(text);
                    depth--;
                    if (depth < 0)
                    {
                        throw new RtfException("Unbalanced '}' in RTF");
                    }
                    unicodeSkip = unicodeSkips.Pop();
                    foreach (var listener in listeners)
                    {
                        listener.GroupEnd();
                    }
                    i++;
                    if (depth == 0 && IgnoreContentAfterRootGroup)
                    {
                        return;
                    }
                }
                else if (c == '\\')
                {
                    i = ReadControl(rtf, i + 1, text, ref unicodeSkip);
                }
                else
                {
                    if (c != '\r' && c != '\n')
                    {
                        text.Append(c);
                    }
                    i++;
                }
            }

            FlushBytes(bytes, text);
            FlushText(text);

            if (depth != 0)
            {
                throw new RtfException("Unclosed group in RTF");
            }
        }

        private int ReadControl(string rtf, int i, StringBuilder text, ref int unicodeSkip)
        {
            if (i >= rtf.Length)
            {
                return i;
            }

            char c = rtf[i];

            if (!char.IsLetter(c))
            {
                switch (c)
                {
                    case '\\':
                    case '{':
                    case '}':
                        text.Append(c);
                        break;
                    case '~':
                        text.Append('\u00A0');
                        break;
                    case '_':
                        text.Append('-');
                        break;
                    case '-':
                        break;
                    case '\r':
                    case '\n':
                        AddTag(text, "par", string.Empty);
                        break;
                    default:
                        AddTag(text, c.ToString(), string.Empty);
                        break;
                }
                return i + 1;
            }

            int start = i;
            while (i < rtf.Length && char.IsLetter(rtf[i]) && rtf[i] < 128)
            {
                i++;
            }
            string name = rtf.Substring(start, i - start);

            start = i;
            if (i < rtf.Length && rtf[i] == '-')
            {
                i++;
            }
            while (i < rtf.Length && char.IsDigit(rtf[i]))
            {
                i++;
            }
            string parameter = rtf.Substring(start, i - start);
            if (parameter == "-")
            {
                parameter = string.Empty;
                i--;
            }

            if (i < rtf.Length && rtf[i] == ' ')
            {
                i++;
            }

            if (name == "u" && parameter.Length > 0)
            {
                int code = int.Parse(parameter, CultureInfo.InvariantCulture);
                text.Append((char)(code < 0 ? code + 65536 : code));
                return SkipFallback(rtf, i, unicodeSkip);
            }

            if (name == "uc" && parameter.Length > 0)
            {
                unicodeSkip = int.Parse(parameter, CultureInfo.InvariantCulture);
            }

            AddTag(text, name, parameter);
            return i;
        }

        private static int SkipFallback(string rtf, int i, int count)
        {
            for (int n = 0; n < count && i < rtf.Length; n++)
            {
                if (rtf[i] == '{' || rtf[i] == '}')
                {
                    break;
                }

                if (rtf[i] == '\\' && i + 1 < rtf.Length && rtf[i + 1] == '\'')
                {
                    i += 4;
                }
                else
                {
                    i++;
                }
            }

            return i;
        }

        private void AddTag(StringBuilder text, string name, string parameter)
        {
            FlushText(text);
            var tag = new RtfTag(name, parameter);
            foreach (var listener in listeners)
            {
                listener.TagFound(tag);
            }
        }

        private static void FlushBytes(List<byte> bytes, StringBuilder text)
        {
            if (bytes.Count > 0)
            {
                text.Append(Encoding.GetEncoding(1252).GetString(bytes.ToArray()));
                bytes.Clear();
            }
        }

        private void FlushText(StringBuilder text)
        {
            if (text.Length == 0)
            {
                return;
            }

            var element = new RtfText(text.ToString());
            text.Clear();
            foreach (var listener in listeners)
            {
                listener.TextFound(element);
            }
        }
    }
}
