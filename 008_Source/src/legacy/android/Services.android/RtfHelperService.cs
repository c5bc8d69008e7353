/*
 * Exposes RTF conversion as a registered service by forwarding each call unchanged to
 * Business.RtfHelper, turning RTF into plain text or HTML; it holds no state.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public class RtfHelperService : IRtfHelperService
    {
        public string ServiceName
        {
            get { return "ITextDocumentService"; }
        }

        public RtfHelperService()
        {

        }
        
        public string ToText(string rtf)
        {
            return Business.RtfHelper.ToText(rtf);
        }

        public string ToHtml(string rtf)
        {
            return Business.RtfHelper.ToHtml(rtf);
        }

    }
}
