/*
 * Keeps a fixed registry of session tool connection type descriptors, built once in the static
 * constructor, and resolves a tool type plus subtype to one of them. Find compares the type
 * exactly and the subtype case-insensitively, with null treated as empty. The visibility,
 * quick-script, support and run helpers go through Find and return Invisible, false or null when
 * nothing matches. Prepare makes a variable-substituted copy of a session tool connection by
 * serializing it to XML, replacing variables in the text and deserializing it again. Run executes
 * a tool through the runner that its descriptor creates.
 */
using System; 
using System.Collections.Generic; 
using System.Linq; 
using Daldevel.RemoteDesktopManager.Business; 
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils; 

namespace Daldevel.RemoteDesktopManager.Managers 
{
	public static class SessionToolTypeManager
	{
		/// <summary>
		/// Order matters: Find returns the first match, so an earlier entry wins if two descriptors
		/// share a type and subtype.
		/// </summary>
		private static readonly List<SessionToolConnectionTypeDescriptor> _descriptors = new List<SessionToolConnectionTypeDescriptor>();

		static SessionToolTypeManager()
		{
			_descriptors.Add(new CommandLineSessionToolConnectionTypeDescriptor());
			_descriptors.Add(new TemplateSessionToolConnectionTypeDescriptor());
			_descriptors.Add(new PSExecSessionToolConnectionTypeDescriptor());
			_descriptors.Add(new PowerShellSessionToolConnectionTypeDescriptor());
			_descriptors.Add(new PowerShellLocalSessionToolConnectionTypeDescriptor());
			_descriptors.Add(new VBScriptSessionToolConnectionTypeDescriptor());
			_descriptors.Add(new MacroSessionToolConnectionTypeDescriptor());
			_descriptors.Add(new JitbitMarcoRecorderSessionToolConnectionTypeDescriptor());
			_descriptors.Add(new AutoITSessionToolConnectionTypeDescriptor());
			_descriptors.Add(new AutoHotKeySessionToolConnectionTypeDescriptor());
			_descriptors.Add(new WaspSessionToolConnectionTypeDescriptor());
            _descriptors.Add(new WMISessionToolConnectionTypeDescriptor());
            _descriptors.Add(new DatabaseQuerySessionToolConnectionTypeDescriptor());
        }

		public static SessionToolConnectionTypeDescriptor[] Descriptors
		{
			// Returns a new array on each call, so callers cannot add or remove registered
			// descriptors through it.
			get { return _descriptors.ToArray(); }
		}

		/// <summary>
		/// The subtype match is case-insensitive and treats null as empty: "abc" matches "ABC", and
		/// a null subtype matches a descriptor whose SubType is "". Returns null when no descriptor
		/// matches.
		/// </summary>
		public static SessionToolConnectionTypeDescriptor Find(SessionToolConnectionType sessionToolConnectionType, string connectionSubType)
		{
			foreach (SessionToolConnectionTypeDescriptor desc in _descriptors)
			{
				if (desc.ConnectionType == sessionToolConnectionType)
				{
					if (StringUtils.NullToEmpty(desc.SubType).ToUpper() == StringUtils.NullToEmpty(connectionSubType).ToUpper())
					{
						return desc;
					}
				}
			}

			return null;
		}

		public static MacroScriptToolVisibility GetDefaultVisibility(Connection sessionToolConnection)
		{
			if (sessionToolConnection == null)
			{
				return MacroScriptToolVisibility.Invisible;
			}

			SessionToolConnectionTypeDescriptor desc = Find(sessionToolConnection.Tools.ConnectionType, sessionToolConnection.Tools.ConnectionSubType);

			if (desc == null)
			{
				return MacroScriptToolVisibility.Invisible;
			}

			return desc.DefaultVisibility;
		}

		/// <summary>
		/// Concatenates with no separator: the prefix, then the enum's name, then the subtype, with
		/// a null subtype adding nothing.
		/// </summary>
		public static string GetNameID(SessionToolConnectionType connectionType, string connectionSubType)
		{
			return "SessionTool_NameID" + connectionType + connectionSubType;
		}

		public static string GetTypeID(Connection connection)
		{
			if (connection == null)
			{
				return null;
			}

			return GetTypeID(connection.Tools.ConnectionType, connection.Tools.ConnectionSubType);
		}

		/// <summary>
		/// With a null or empty subtype this gives only the enum's name. Otherwise the subtype
		/// follows the name directly, so the result matches GetNameID without its prefix.
		/// </summary>
		public static string GetTypeID(SessionToolConnectionType connectionType, string connectionSubType)
		{
			if (string.IsNullOrEmpty(connectionSubType))
			{
				return connectionType.ToString();
			}

			return connectionType + connectionSubType;
		}

		/// <summary>
		/// Returns false for a null connection, for a connection that is not a SessionTool, or for
		/// an unregistered tool type. Otherwise it returns the descriptor's own flag.
		/// </summary>
		public static bool IsQuickScriptSupported(Connection connection)
		{
			if (connection == null)
			{
				return false;
			}

			if (connection.ConnectionType != ConnectionType.SessionTool)
			{
				return false;
			}


			SessionToolConnectionTypeDescriptor desc = Find(connection.Tools.ConnectionType, connection.Tools.ConnectionSubType);
			if (desc == null)
			{
				return false;
			}

			return desc.IsQuickScriptSupported;
		}

		/// <summary>
		/// Unlike the overload below, a registered descriptor is also checked with SupportManager.
		/// The connection is dereferenced without a null check.
		/// </summary>
		public static bool IsSupported(ToolsConnection connection)
		{
			SessionToolConnectionTypeDescriptor desc = Find(connection.ConnectionType, connection.ConnectionSubType);
			if (desc != null)
			{
				return SupportManager.IsSupported(desc);
			}
			return false;
		}

		/// <summary>
		/// Checks only that the type and subtype are registered; SupportManager is not consulted.
		/// </summary>
		public static bool IsSupported(SessionToolConnectionType type, string subType)
		{
			return Find(type, subType) != null;
		}

		/// <summary>
		/// Returns null if sessionTool is null or if the substituted XML fails to deserialize. The
		/// original sessionTool is never modified; only the deserialized copy is changed and
		/// returned.
		/// </summary>
		public static Connection Prepare(Connection sessionTool, Connection connection)
		{
			if (sessionTool == null)
			{
				return null;
			}

			// Taken from the original before serialization and applied to the deserialized copy by
			// Restore below.
			ConnectionSubData data = new ConnectionSubData(sessionTool);
			string xml = SerializationManager.SaveObjectToString(sessionTool);

			//Replace variables
			xml = VariableManager.ReplaceVariables(xml, connection, 0, true);

		    if (sessionTool.Parent != null)
		    {
		        xml = VariableManager.ReplaceVariables(xml, sessionTool, 0, true);
		    }

            Connection replaced = SerializationManager.LoadObjectFromString<Connection>(xml, false);
			if (replaced == null)
			{
				return null;
			}

			data.Restore(replaced);
			// Credentials are copied from the target connection after Restore, so the copy carries
			// that connection's user name, domain and password over whatever came from the tool's
			// XML.
			replaced.Tools.UserName = connection.Tools.UserName;
			replaced.Tools.Domain = connection.Tools.Domain;
			replaced.Tools.Password = connection.Tools.Password;

		    if (sessionTool.Parent != null)
		    {
		        // When the tool has a parent, the copy keeps the tool's ID; otherwise it keeps
		        // whatever ID was deserialized.
		        replaced.ID = sessionTool.ID;
		    }

            return replaced;
		}

		/// <summary>
		/// sessionTool is dereferenced without a null check. Returns null when the type is
		/// unregistered or the descriptor creates no runner.
		/// </summary>
		public static global::RemoteDesktopManager.AddOn.ToolExecuteResult Run(Connection sessionTool, Connection currentConnection)
		{
            SessionToolConnectionTypeDescriptor desc = Find(sessionTool.Tools.ConnectionType, sessionTool.Tools.ConnectionSubType);
            if (desc == null)
            {
                return null;
            }

            BaseSessionToolRunner runner = desc.CreateRunner();
            if (runner == null)
            {
                return null;
            }
            
            return runner.Execute(sessionTool, currentConnection);
        }
	}
}
