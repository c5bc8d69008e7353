using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The trial of the application: the days left, or that it is over.
    /// </summary>
    public class NotificationTrialDescriptor : NotificationInfoDescriptor
    {
        public override string ID => "Trial";

        public override bool CanIgnore => false;

        public override NotificationInfo[] Refresh()
        {
            if (RegistrationManager.IsTrialExpired)
            {
                return new[] { new NotificationInfo(ID, "The trial has expired.") };
            }

            if (RegistrationManager.IsTrial)
            {
                return new[] { new NotificationInfo(ID, string.Format("{0} days left in the trial.", RegistrationManager.TrialRemainingDays)) };
            }

            return new NotificationInfo[0];
        }
    }
}
