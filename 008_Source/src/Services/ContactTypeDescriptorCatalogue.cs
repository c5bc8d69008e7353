/*
 * Holds a fixed, process-wide list of contact type descriptors, built once by the static
 * constructor, and looks them up by contact type plus subtype. Both lookups turn a null subtype
 * into an empty one and compare in upper case, so null, empty and differently cased subtypes can
 * match. The first match in registration order is returned. The connection-based lookup accepts
 * only contact connections and reads the type and subtype from their meta information.
 */
using System.Collections.Generic;
using System.Linq;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
    internal static class ContactTypeManager
    {
        static readonly List<ContactTypeDescriptor> _vault = new List<ContactTypeDescriptor>();

        /// <summary>
        /// Registration order decides which descriptor wins when two share a type and subtype.
        /// </summary>
        static ContactTypeManager()
        {
            _vault.Add(new ContactTypeDefaultDescriptor());
            _vault.Add(new ContactTypeEmployeeDescriptor());
            _vault.Add(new ContactTypeCompanyDescriptor());
            _vault.Add(new ContactTypeCustomerDescriptor());
            _vault.Add(new ContactTypeSupplierDescriptor());
            _vault.Add(new ContactTypeFamillyDescriptor());
            _vault.Add(new ContactTypeSupportDescriptor());
        }

        public static ContactTypeDescriptor[] Descriptors
        {
            // A new array is returned on each call, so callers cannot add to or remove from the
            // registered list through it.
            get { return _vault.ToArray(); }
        }

        public static ContactTypeDescriptor Find(ContactConnectionType connectionType, string subType)
        {
            return
                _vault.FirstOrDefault(
                    x => x.ConnectionType == connectionType && StringUtils.NullToEmpty(x.SubType).ToUpper() == StringUtils.NullToEmpty(subType).ToUpper());
        }

        public static bool IsContactConnectionSupported(Connection connection)
        {
            ContactTypeDescriptor descriptor = Find(connection);
            if (descriptor != null)
            {
                return SupportManager.IsSupported(descriptor);
            }

            return false;
        }

        public static ContactTypeDescriptor Find(Connection connection)
        {
            // A null or non-contact connection gives null, which IsContactConnectionSupported
            // turns into false.
            if (connection == null || connection.ConnectionType != ConnectionType.Contact)
            {
                return null;
            }

            return
                _vault.FirstOrDefault(
                    x =>
                    x.ConnectionType == connection.MetaInformation.ContactType &&
                    StringUtils.NullToEmpty(x.SubType).ToUpper() == StringUtils.NullToEmpty(connection.MetaInformation.ConnectionSubType).ToUpper());
        }

        public static string GetStringForContactImageSource(ContactConnectionType connectionType, string subType)
        {
            if (connectionType == ContactConnectionType.None)
            {
                // The subtype is ignored here, so the result is always "NONENone".
                return "NONE" + connectionType;
            }

            if (string.IsNullOrEmpty(subType))
            {
                return connectionType.ToString();
            }

            // The enum name and the subtype are joined with no separator; for example, type name
            // "A" with subtype "b" gives "Ab".
            return connectionType + subType;
        }
    }
}
