namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>How a Duo second factor is answered.</summary>
    public enum DuoCapability
    {
        Push,
        Phone,
        Sms,
        Passcode
    }
}
