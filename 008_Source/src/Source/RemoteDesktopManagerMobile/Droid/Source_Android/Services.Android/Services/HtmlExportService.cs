/*
 * Builds HTML export output for connections through IHtmlExportService, with each member calling
 * the static HtmlExportManager through the alias declared below. The string-returning helpers hand
 * back the manager's markup. The Write members take StringBuilder instances from the caller and
 * return nothing, so their output reaches the caller only through those builders. The class keeps
 * no state between calls.
 */
using Business = Daldevel.RemoteDesktopManager.Business;
using HtmlExportManager = Daldevel.RemoteDesktopManager.Managers.HtmlExportManager;
using System.Collections.Generic;
using Utils = Daldevel.Utils;

using System;
using System.Text;
using Core.Graphics;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class HtmlExportService : IHtmlExportService
    {
        public HtmlExportService()
        {
        }

        public string ServiceName { get { return "HtmlExportService"; } }

        /// <summary>
        /// The connection list, title and parameters go to the manager untouched, and the string it
        /// produces is returned as the export.
        /// </summary>
        public string Export(List<Business.Connection> connections, string title, Business.HtmlExportParameters parameters)
        {
            return HtmlExportManager.Export(connections, title, parameters);
        }

        public string GetDefaultHtmlStyle(IImage largeImage, string htmlStyleName, HtmlExportMode mode)
        {
            return HtmlExportManager.GetDefaultHtmlStyle(largeImage, htmlStyleName, mode);
        }

        public string GetDivLabelValueMemo(string className, string labelValue, string value)
        {
            return HtmlExportManager.GetDivLabelValueMemo(className, labelValue, value);
        }

        public string GetImageStyleName(Business.Connection connection, string defaultStyleName)
        {
            return HtmlExportManager.GetImageStyleName(connection, defaultStyleName);
        }

        /// <summary>
        /// htmlEncode defaults to true and is forwarded, so callers must pass false explicitly to
        /// turn that option off. WriteLabelRow below follows the same rule.
        /// </summary>
        public string GetLabelValueRow(string className, string labelValue, string value, bool htmlEncode = true)
        {
            return HtmlExportManager.GetLabelValueRow(className, labelValue, value, htmlEncode);
        }

        /// <summary>
        /// The parameters object goes to the manager together with the data, and this wrapper does
        /// not inspect it.
        /// </summary>
        public string GetProtectedBlock(string data, Business.HtmlExportParameters parameters)
        {
            return HtmlExportManager.GetProtectedBlock(data, parameters);
        }

        public string GetValueColumn(string className, string value)
        {
            return HtmlExportManager.GetValueColumn(className, value);
        }

        public string ToDateString(DateTime? dateTime)
        {
            return HtmlExportManager.ToDateString(dateTime);
        }

        public void WriteItemContent(StringBuilder section, string htmlStyleName, string imageStyleName, StringBuilder div)
        {
            HtmlExportManager.WriteItemContent(section, htmlStyleName, imageStyleName, div);
        }

        /// <summary>
        /// The end writer takes only a table flag and the builder, while the start writer below
        /// takes the same flag plus the two style names.
        /// </summary>
        public void WriteItemContentEnd(bool table, StringBuilder div)
        {
            HtmlExportManager.WriteItemContentEnd(table, div);
        }

        public void WriteItemContentStart(string htmlStyleName, string imageStyleName, bool table, StringBuilder div)
        {
            HtmlExportManager.WriteItemContentStart(htmlStyleName, imageStyleName, table, div);
        }

        public void WriteLabelRow(string className, string label, string value, StringBuilder body, bool htmlEncode = true)
        {
            HtmlExportManager.WriteLabelRow(className, label, value, body, htmlEncode);
        }

        public void WriteLabelRowWithReturns(string className, string labelValue, string value, StringBuilder div)
        {
            HtmlExportManager.WriteLabelRowWithReturns(className, labelValue, value, div);
        }
    }
}
