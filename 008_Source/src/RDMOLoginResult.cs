namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The answer of the online service to a sign-in.
    /// </summary>
    public enum RDMOLoginResult
    {
        Success,
        AuthenticationSuccessful = Success,
        GracePeriod,
        GracePeriodActive = GracePeriod,
        InvalidUserNameOrPassword,
        AccountExpired,
        Expired = AccountExpired,
        InviteeAccountExpiredWithoutOffset,
        SubscriptionExpired,
        SubscriptionExpiredOwnerOnly,
        SubscriptionInvalid,
        InvalidSubscription = SubscriptionInvalid,
        InvalidLicense = SubscriptionInvalid,
        UserLimitReach,
        TooManyUsers = UserLimitReach,
        LimitationReached = UserLimitReach,
        UserIsDisabled,
        UserDisabled = UserIsDisabled,
        DataSourceDisabled,
        UserIsLocked,
        UserLocked = UserIsLocked,
        UserLockedOut = UserIsLocked,
        UserNotFound,
        UserIsNotApproved,
        UserNotApproved = UserIsNotApproved,
        DataSourceDoesNotExist,
        DataSourceNotFound = DataSourceDoesNotExist,
        SessionNotFound
    }
}
