using System;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The e-mail notification subscriptions of the users, kept by the data source.
    /// </summary>
    public interface IEmailNotificationService : IService
    {
        SubscriptionEntity[] GetSubscriptions(Guid userId);

        SaveInfoItem[] SaveSubscriptions(SubscriptionEntity[] subscriptions);
    }
}
