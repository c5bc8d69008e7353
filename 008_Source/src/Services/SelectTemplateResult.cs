using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The template the user chose.
    /// </summary>
    public class SelectTemplateResult
    {
        public DialogResult Result { get; set; }

        public string TemplateId { get; set; }

        public System.Guid[] TemplateIds { get; set; }
    }
}
