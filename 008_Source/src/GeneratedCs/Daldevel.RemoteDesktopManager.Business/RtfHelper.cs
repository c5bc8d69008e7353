/*
 * Converts RTF text to HTML or plain text. It parses the text into an element tree, then walks the
 * root group's direct children. Both public methods share ParseToRoot, which feeds the string
 * through an Itenso RtfParser with a structure-building listener and returns the tree's root, or
 * null after logging any exception. The walkers map a fixed set of control words to markup or line
 * breaks and copy text runs, and they also return null if walking throws. Empty input returns an
 * empty string without parsing.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    using System;
    using System.Linq;
    using System.Net;
    using System.Text;
    using static Daldevel.RemoteDesktopManager.Kernel;
    using Daldevel.RemoteDesktopManager.Managers;
    using Itenso.Rtf;
    using Itenso.Rtf.Parser;
    using Itenso.Rtf.Support;

    public static class RtfHelper
    {
        
        /// <summary>
        /// Converts an RTF string into formatted HTML.
        /// </summary>
        /// <param name="rtf">The RTF string to convert.</param>
        /// <returns>The formatted HTML string.</returns>
        public static string ToHtml(string rtf)
        {
            if (string.IsNullOrEmpty(rtf))
            {
                return string.Empty;
            }

            var rtfRoot = ParseToRoot(rtf);

            // A null root means ParseToRoot caught an exception. The HTML path logs the raw input
            // silently and yields an empty string, whereas ToText falls back to the input itself.
            if (rtfRoot == null)
            {
                LogService.LogSilentError("Rtf content can't be parse:" + rtf + ":ignore error, could be empty.");
                return string.Empty;
            }

            // The private overload returns null if walking the tree throws, so this method can
            // return null for non-empty input.
            return ToHtml(rtfRoot);
        }

        /// <summary>
        /// Returns the text of an RTF string with paragraph marks turned into CRLF. If parsing
        /// fails, the original string comes back unchanged.
        /// </summary>
        public static string ToText(string rtf)
        {
            if (string.IsNullOrEmpty(rtf))
            {
                return string.Empty;
            }

            var rtfRoot = ParseToRoot(rtf);

            if (rtfRoot == null)
            {
                return rtf;
            }

            return ToText(rtfRoot);
        }

        /// <summary>
        /// Only the direct contents of the root group are visited: the switch has no case for
        /// nested groups, so nothing inside them is emitted. Control words not listed below produce
        /// no output.
        /// </summary>
        private static string ToHtml(IRtfGroup rtfRoot)
        {
            try
            {
                var result = new StringBuilder();
                foreach (var content in rtfRoot.Contents)
                {
                    switch (content.Kind)
                    {
                        case RtfElementKind.Tag:
                        {
                            var tag = (IRtfTag) content;
                            // Matching is on the tag's string form, so on and off forms such as
                            // "b" and "b0" are separate cases. Each opening or closing element is
                            // emitted where its control word appears, with no check that the tags
                            // balance.
                            if (tag.ToString() == "par")
                            {
                                result.Append("<br/>");
                            }
                            else if (tag.ToString() == "super")
                            {
                                result.Append("<sup>");
                            }
                            else if (tag.ToString() == "nosupersub")
                            {
                                result.Append("</sup></sub>");
                            }
                            else if (tag.ToString() == "b")
                            {
                                result.Append("<strong>");
                            }
                            else if (tag.ToString() == "b0")
                            {
                                result.Append("</strong>");
                            }
                            else if (tag.ToString() == "i")
                            {
                                result.Append("<em>");
                            }
                            else if (tag.ToString() == "i0")
                            {
                                result.Append("</em>");
                            }
                            else if (tag.ValueAsText == "u")
                            {
                                result.Append("<u>");
                            }
                            else if (tag.ValueAsText == "u0")
                            {
                                result.Append("</u>");
                            }
                            break;
                        }
                        case RtfElementKind.Text:
                        {
                            var text = (IRtfText)content;
                            // Text runs are HTML-encoded so document characters cannot form
                            // markup; for example "a<b & c" becomes "a&lt;b &amp; c".
                            result.Append(WebUtility.HtmlEncode(text.Text));
                            break;
                        }
                    }
                }
                return result.ToString();
            }
            catch (Exception e)
            {
                // Any failure during the walk is logged at debug level and reported as null rather
                // than as partial HTML.
                LogManager.LogDebug(e);
                return null;
            }
            

        }

        private static string ToText(IRtfGroup rtfRoot)
        {
            try
            {
                var result = new StringBuilder();
                foreach (var content in rtfRoot.Contents)
                {
                    switch (content.Kind)
                    {
                        case RtfElementKind.Tag:
                            {
                                var tag = (IRtfTag)content;
                                if (tag.ToString() == "par")
                                {
                                    result.Append("\r\n");
                                }
                                else if (tag.ValueAsText == "u")
                                {
                                    result.Append("\r\n");
                                }
                                else if (tag.ValueAsText == "u0")
                                {
                                    result.Append("</u>");
                                }
                                break;
                            }

                        case RtfElementKind.Text:
                            {
                                var text = (IRtfText)content;
                                // Unlike the HTML walker, text is appended without encoding.
                                result.Append(text.Text);
                                break;
                            }
                    }
                }
                return result.ToString();
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e);
                return null;
            }


        }

        private static IRtfGroup ParseToRoot(string rtf)
        {
            try
            {
                // The parser reports events to this listener, which assembles the group tree;
                // StructureRoot is read only after Parse has finished.
                var structureBuilder = new RtfParserListenerStructureBuilder();
                var rtfParser = new RtfParser(new IRtfParserListener[] { structureBuilder });
                // Set before Parse so that anything following the closing root group is ignored
                // rather than parsed.
                rtfParser.IgnoreContentAfterRootGroup = true;
                var rtfSource = new RtfSource(rtf);
                rtfParser.Parse(rtfSource);
                return structureBuilder.StructureRoot;
            }
            catch (Exception e)
            {
                // Parse errors are logged at debug level and turned into null, which both public
                // methods treat as unparseable input.
                LogManager.LogDebug(e);
                return null;
            }
        }
    }
}
