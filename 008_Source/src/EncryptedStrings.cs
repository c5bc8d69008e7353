using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The fixed strings the credential resolution compares with: the special credential IDs, the columns of
    /// the credential list and its prefixes.
    /// </summary>
    internal static class EncryptedStrings
    {
        private static readonly Dictionary<int, string> strings = new Dictionary<int, string>
        {
            { 14454, Connection.CREDENTIAL_ID_ATTACHED },
            { 15410, Connection.CREDENTIAL_ID_MY_PERSONAL_CREDENTIAL },
            { 15483, Connection.CREDENTIAL_ID_PERSONAL_CREDENTIAL },
            { 15556, Connection.CREDENTIAL_ID_NONE },
            { 15629, Connection.CREDENTIAL_ID_INHERITED },
            { 15702, Connection.CREDENTIAL_ID_PARENT },
            { 15775, Connection.CREDENTIAL_ID_PRIVATE_VAULT },
            { 17120, "Group" },
            { 9339, "ID" },
            { 1519, "Name" },
            { 17131, "UserName" },
            { 17148, "Domain" },
            { 17161, "\\" },
            { 17166, "CR" },
            { 17107, "<Custom>" },
        };

        public static string Get(int id)
        {
            string value;
            if (!strings.TryGetValue(id, out value))
            {
                throw new ArgumentOutOfRangeException("id", id, null);
            }

            return value;
        }
    }
}
