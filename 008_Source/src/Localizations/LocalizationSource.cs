using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using System.Threading;

namespace Daldevel.RemoteDesktopManager.Localizations
{
    /// <summary>
    /// Translates codes to texts of the current language from the registered resource managers.
    /// </summary>
    public class LocalizationSource
    {
        private readonly List<ResourceManager> resourceManagers = new List<ResourceManager>();

        public static LocalizationSource Default { get; set; }

        public static bool IsDevelopmentComputer { get; set; }

        public ResourceManager ForceOverride { get; set; }

        /// <summary>
        /// The code of a control's own name without the form it stands on ("FrmX.lblY" gives "lblY"), or null.
        /// </summary>
        public static string GetFallbackCode(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return null;
            }

            int index = code.LastIndexOf('.');

            if (index < 0 || index == code.Length - 1)
            {
                return null;
            }

            return code.Substring(index + 1);
        }

        public void RegisterResourceManager(ResourceManager resourceManager)
        {
            if (resourceManager != null && !resourceManagers.Contains(resourceManager))
            {
                resourceManagers.Add(resourceManager);
            }
        }

        public string GetTranslation(string code)
        {
            return GetTranslationWithNull(code) ?? code;
        }

        public string GetTranslationWithNull(string code)
        {
            return GetTranslationWithNull(code, Thread.CurrentThread.CurrentUICulture);
        }

        public virtual string GetTranslationWithNull(string code, CultureInfo cultureInfo)
        {
            if (string.IsNullOrEmpty(code))
            {
                return null;
            }

            string text = FindText(code, cultureInfo);

            if (text == null)
            {
                string fallbackCode = GetFallbackCode(code);

                if (fallbackCode != null)
                {
                    text = FindText(fallbackCode, cultureInfo);
                }
            }

            return text;
        }

        protected bool CanTranslateControl(IControlWrapper control)
        {
            return control != null && control.Control != null;
        }

        /// <summary>
        /// The text of a code that a class uses for itself ("Type.code", else the code), or the code.
        /// </summary>
        public string TranslateStatic(string code, object owner)
        {
            return (owner == null ? null : GetTranslationWithNull(owner.GetType().Name + "." + code)) ?? GetTranslation(code);
        }

        private string FindText(string code, CultureInfo cultureInfo)
        {
            foreach (ResourceManager resourceManager in resourceManagers)
            {
                string text = resourceManager.GetString(code, cultureInfo);

                if (text != null)
                {
                    return text;
                }
            }

            return null;
        }
    }
}
