using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Gives a merged shared template the security of the templates merged into it.
    /// </summary>
    public static class RightsManager
    {
        public static void UpdateRights(Connection template, List<Connection> connections)
        {
            var merged = connections.Where(c => c != template && c.SharedTemplate && c.SharedTemplateId == template.SharedTemplateId).ToList();
            if (string.IsNullOrEmpty(template.SecurityGroup))
            {
                template.SecurityGroup = merged.Select(c => c.SecurityGroup).FirstOrDefault(g => !string.IsNullOrEmpty(g));
            }
        }
    }
}
