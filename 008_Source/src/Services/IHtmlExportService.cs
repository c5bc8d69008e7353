using System;
using System.Collections.Generic;
using System.Text;
using Core.Graphics;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IHtmlExportService : IService
    {
        string Export(List<Business.Connection> connections, string title, Business.HtmlExportParameters parameters);

        string GetDefaultHtmlStyle(IImage largeImage, string htmlStyleName, HtmlExportMode mode);

        string GetDivLabelValueMemo(string className, string labelValue, string value);

        string GetImageStyleName(Business.Connection connection, string defaultStyleName);

        string GetLabelValueRow(string className, string labelValue, string value, bool htmlEncode = true);

        string GetProtectedBlock(string data, Business.HtmlExportParameters parameters);

        string GetValueColumn(string className, string value);

        string ToDateString(DateTime? dateTime);

        void WriteItemContent(StringBuilder section, string htmlStyleName, string imageStyleName, StringBuilder div);

        void WriteItemContentEnd(bool table, StringBuilder div);

        void WriteItemContentStart(string htmlStyleName, string imageStyleName, bool table, StringBuilder div);

        void WriteLabelRow(string className, string label, string value, StringBuilder body, bool htmlEncode = true);

        void WriteLabelRowWithReturns(string className, string labelValue, string value, StringBuilder div);
    }
}
