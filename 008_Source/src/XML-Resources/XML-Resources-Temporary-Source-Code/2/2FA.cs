/*
 * Holds a fixed list of two-factor descriptors built by the static constructor and answers lookups
 * and compatibility checks against it. Four descriptors are also exposed as typed properties that
 * point to the same instances as in the list. The check methods take a TwoFactorInfo and resolve
 * its descriptor by authentication type. They return a yes/no answer without throwing on null or
 * unknown input.
 */
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static partial class TwoFactorManager
    {
        #region static Properties

        static readonly List<BaseTwoFactorDescriptor> _descriptors = new List<BaseTwoFactorDescriptor>();

        static TwoFactorManager()
        {
            // Each typed property is assigned inside the Add call, so the property and the list
            // entry are one object.
            _descriptors.Add(new NoTwoFactorDescriptor());
            _descriptors.Add(GoogleAuthenticatorDescriptor = new GoogleAuthenticatorTwoFactorDescriptor());
            _descriptors.Add(YubikeyDescriptor = new YubikeyTwoFactorDescriptor());
            _descriptors.Add(EmailTwoFactorDescriptor = new EmailTwoFactorDescriptor());
            _descriptors.Add(DuoDescriptor = new DuoTwoFactorDescriptor());
        }

        public static GoogleAuthenticatorTwoFactorDescriptor GoogleAuthenticatorDescriptor { get; private set; }
        public static YubikeyTwoFactorDescriptor YubikeyDescriptor { get; private set; }
        public static EmailTwoFactorDescriptor EmailTwoFactorDescriptor { get; private set; }
        public static DuoTwoFactorDescriptor DuoDescriptor { get; private set; }

        /// <summary>
        /// Returns a copy of the list, so callers cannot add or remove registry entries through it.
        /// </summary>
        public static BaseTwoFactorDescriptor[] TwoFactorDescriptors
        {
            get { return _descriptors.ToArray(); }
        }

        #endregion

        #region static Methods

        /// <summary>
        /// Returns the first descriptor whose type matches, or null when none does; the check
        /// methods below treat null as unsupported.
        /// </summary>
        public static BaseTwoFactorDescriptor FindDescriptor(TwoFactorAuthenticationType twoFactorAuthenticationType)
        {
            return _descriptors.FirstOrDefault(i => i.AuthenticationType == twoFactorAuthenticationType);
        }

        /// <summary>
        /// Exact, case-sensitive match on Name; returns null when no descriptor matches.
        /// </summary>
        public static BaseTwoFactorDescriptor FindDescriptor(string name)
        {
            return _descriptors.FirstOrDefault(i => i.Name == name);
        }

        /// <summary>
        /// Order of checks: null info gives false, type None gives true, an unregistered type gives
        /// false, and an unconfigured setup gives true. Only a configured setup is passed to the
        /// descriptor's ValidateDataSourceMode for the final answer.
        /// </summary>
        public static bool IsCompatibleWithDataSource(TwoFactorInfo twoFactorInfo, BaseConnectionDataSource connectionDataSource)
        {
            if (twoFactorInfo == null)
            {
                return false;
            }

            if (twoFactorInfo.AuthenticationType == TwoFactorAuthenticationType.None)
                return true;

            var descriptor = FindDescriptor(twoFactorInfo.AuthenticationType);
            if (descriptor == null)
            {
                return false;
            }
            
            if (!twoFactorInfo.IsConfigured)
                return true;

            return descriptor.ValidateDataSourceMode(twoFactorInfo, connectionDataSource);
        }
        
        /// <summary>
        /// True for None or for a registered type that is configured; null info, an unknown type or
        /// an unconfigured setup give false. Unlike IsCompatibleWithDataSource, it never asks the
        /// descriptor itself.
        /// </summary>
        public static bool SupportVerifyDataSource(TwoFactorInfo twoFactorInfo)
        {
            if (twoFactorInfo == null)
            {
                return false;
            }

            if (twoFactorInfo.AuthenticationType == TwoFactorAuthenticationType.None)
                return true;

            if (FindDescriptor(twoFactorInfo.AuthenticationType) == null)
            {
                return false;
            }

            if (twoFactorInfo.IsConfigured)
                return true;

            return false;
        }

        #endregion
    }
}
