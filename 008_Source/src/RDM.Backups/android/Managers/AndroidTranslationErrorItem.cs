/*
 * Extends the base translation error item with a control type and a parent, both kept as settable
 * strings.
 */
using Daldevel.RemoteDesktopManager.Localizations;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class AndroidTranslationErrorItem : TranslationErrorItem
    {
        #region Constructors
        /// <summary>
        /// Passes controlName as both base constructor arguments, then stores controlType and
        /// parent as given, null included.
        /// </summary>
        public AndroidTranslationErrorItem(string controlName, string controlType, string parent)
            : base(controlName, controlName)
        {
            this.ControlType = controlType;
            this.Parent = parent;
        }

        #endregion

        #region Properties

        public string ControlType { get; set; }

        public string Parent { get; set; }

        #endregion
    }
}
