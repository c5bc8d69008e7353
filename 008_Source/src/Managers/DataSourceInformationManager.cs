using System;
using System.Globalization;
using System.Net;
using System.Text;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Writes the HTML page that shows a data source's information: a header, then tables of rows.
    /// </summary>
    public static class DataSourceInformationManager
    {
        public static void AddHeader(StringBuilder sb, string title, string subtitle)
        {
            sb.Append("<h1>").Append(Encode(title)).Append("</h1>");
            if (!string.IsNullOrEmpty(subtitle))
            {
                sb.Append("<h2>").Append(Encode(subtitle)).Append("</h2>");
            }
        }

        public static void BeginTable(StringBuilder sb, string title, string name, string id, string cssClass)
        {
            if (!string.IsNullOrEmpty(title))
            {
                sb.Append("<h3>").Append(Encode(title)).Append("</h3>");
            }

            sb.Append("<table");
            AppendAttribute(sb, "name", name);
            AppendAttribute(sb, "id", id);
            AppendAttribute(sb, "class", cssClass);
            sb.Append(">");
        }

        public static void AddRow(StringBuilder sb, string label, object value)
        {
            sb.Append("<tr><td>").Append(Encode(label)).Append("</td><td>").Append(Encode(Convert.ToString(value, CultureInfo.CurrentCulture))).Append("</td></tr>");
        }

        public static void AddRow(StringBuilder sb, string label, string value, string detail, string path)
        {
            sb.Append("<tr><td>").Append(Encode(label)).Append("</td><td>").Append(Encode(value));
            if (!string.IsNullOrEmpty(detail))
            {
                sb.Append(" (").Append(Encode(detail)).Append(")");
            }

            if (!string.IsNullOrEmpty(path))
            {
                sb.Append("<br/>").Append(Encode(path));
            }

            sb.Append("</td></tr>");
        }

        public static void AddRow(StringBuilder sb, int columnCount)
        {
            sb.Append("<tr><td colspan=\"").Append(columnCount).Append("\">&nbsp;</td></tr>");
        }

        public static void AddRowBarChart(StringBuilder sb, string label, double percent, string display)
        {
            var width = double.IsNaN(percent) || double.IsInfinity(percent) ? 0 : Math.Max(0, Math.Min(100, percent));
            sb.Append("<tr><td>").Append(Encode(label)).Append("</td><td><div class=\"bar\" style=\"width:")
                .Append(width.ToString("0", CultureInfo.InvariantCulture)).Append("%\"></div>").Append(Encode(display)).Append("</td></tr>");
        }

        public static void EndTable(StringBuilder sb)
        {
            sb.Append("</table>");
        }

        private static void AppendAttribute(StringBuilder sb, string name, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                sb.Append(' ').Append(name).Append("=\"").Append(Encode(value)).Append('"');
            }
        }

        private static string Encode(string value)
        {
            return WebUtility.HtmlEncode(value ?? string.Empty);
        }

        public static string Export(Business.DataSources.BaseConnectionDataSource dataSource)
        {
            return dataSource == null ? null : SerializationManager.SaveObjectToString(dataSource);
        }

        public static void BeginTable(StringBuilder sb, string title, string width, string labelWidth)
        {
            if (!string.IsNullOrEmpty(title))
            {
                sb.Append("<h3>").Append(Encode(title)).Append("</h3>");
            }

            sb.Append("<table");
            AppendAttribute(sb, "width", width);
            sb.Append(">");
            if (!string.IsNullOrEmpty(labelWidth))
            {
                sb.Append("<col");
                AppendAttribute(sb, "width", labelWidth);
                sb.Append("/>");
            }
        }
    }
}
