using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Commun
{
    /// <summary>
    /// The list of entry overrides as it is saved (XML).
    /// </summary>
    public class ConnectionOverrideSaver
    {
        public ConnectionOverrideSaver()
        {
        }

        public ConnectionOverrideSaver(List<BaseConnectionOverride> overrides)
        {
            Overrides = new List<BaseConnectionOverride>(overrides);
        }

        public List<BaseConnectionOverride> Overrides { get; set; } = new List<BaseConnectionOverride>();

        public void Fill(List<BaseConnectionOverride> overrides)
        {
            overrides.AddRange(Overrides);
        }
    }
}
