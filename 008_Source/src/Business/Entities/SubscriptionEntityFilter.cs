using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// What a subscription is limited to (the entry groups), kept with the subscription as XML.
    /// </summary>
    public class SubscriptionEntityFilter
    {
        public string[] GroupNames { get; set; }

        public string ToXml()
        {
            return SerializationManager.SaveObjectToString(this);
        }

        public static SubscriptionEntityFilter FromXml(string xml)
        {
            return SerializationManager.LoadObjectFromString<SubscriptionEntityFilter>(xml, true);
        }
    }
}
