namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>The outcome of a log-in to the team server, as the data source reads it.</summary>
    public enum ServerLoginResult
    {
        Undetermined,
        Successful,
        InvalidCredentials,
        Forbidden,
        TryGoOffline,
        OutOfOfflineTimeFrame,
        UserDisabled,
        UserLocked,
        UserNotApproved,
        InvalidSubscription,
        ServerSubscriptionExpired,
        ServerSubscriptionGracePeriod,
        TwoFactorRequired,
        TwoFactorOptional,
        TwoFactorNotConfigured,
        TwoFactorMustConfigure,
        TwoFactorMustConfigureEmail,
        TwoFactorMustConfigureSms,
        TwoFactorActivatedNotAllowedClientSide
    }
}
