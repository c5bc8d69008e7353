/*
 * Works out which private key a connection uses and prepares it for use. A non-empty
 * PrivateKeyConnectionID points to another connection whose key is used instead. ResolvePrivateKey
 * follows such links recursively until it reaches a connection without one, then asks
 * ConnectionTypeManager for that connection's key. ApplyPrivateKey copies the resolved key onto
 * the connection and clears the link. CreateTemporaryPrivateKeyFile writes key data, or a copy of
 * a key file, to a new .ppk file in the Android cache directory.
 */
using System;
using System.IO;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
	public static class PrivateKeyManager
	{
		public static void ApplyPrivateKey(Connection connection)
		{
			if (connection == null)
			{
				return;
			}

			if (string.IsNullOrEmpty(connection.PrivateKeyConnectionID))
			{
				return;
			}

			DataPrivateKey privateKey = PrivateKeyManager.ResolvePrivateKey(connection);

			ConnectionTypeManager.SetPrivateKey(connection, privateKey);
			
			// Clearing the ID makes later calls return early and makes ResolvePrivateKey read the
			// connection's own key.
			connection.PrivateKeyConnectionID = string.Empty;
		}

		public static string CreateTemporaryPrivateKeyFile(PrivateKeyType privateKeyType, string privateKeyData, string privateKeyFileName)
		{
			try
			{
				var tempFile = Path.Combine(global::Android.App.Application.Context.CacheDir.Path, Guid.NewGuid() + ".ppk");

				if (File.Exists(tempFile))
				{
					File.Delete(tempFile);
				}

				if (privateKeyType == PrivateKeyType.PrivateKeyData)
				{
					File.WriteAllText(tempFile, privateKeyData);
					return tempFile;
				}

				if (privateKeyType == PrivateKeyType.File)
				{
					if (!File.Exists(privateKeyFileName))
					{
						// A missing source file yields null rather than an empty temp file.
						return null;
					}

					string content = File.ReadAllText(privateKeyFileName);
					File.WriteAllText(tempFile, content);

					return tempFile;
				}
			}
			catch (Exception ex)
			{
				// Errors are logged silently and fall through to null, as do key types other than
				// the two handled.
				Kernel.LogService.LogSilentError(ex);
			}

			return null;
		}

		public static DataPrivateKey ResolvePrivateKey(Connection connection)
		{
			if (connection == null)
			{
				return null;
			}

			if (string.IsNullOrEmpty(connection.PrivateKeyConnectionID))
			{
				return ConnectionTypeManager.GetPrivateKey(connection, false);
			}

			// If FindConnection returns null, the null check above ends the chain with null.
			return PrivateKeyManager.ResolvePrivateKey(ConnectionManager.FindConnection(connection.PrivateKeyConnectionID));
		}

		public static bool SupportPrivateKey(Connection connection)
		{
			if (connection == null)
			{
				return false;
			}
			
			if (ConnectionTypeManager.GetConnectionTypeDescriptor(connection)?.SupportPrivateKey == true)
			{
				return true;
			}

			// Credential connections support a key only when their credentials use the PrivateKey
			// resolver type.
			if (connection.ConnectionType == ConnectionType.Credential)
			{
				return connection.Credentials.CredentialType == CredentialResolverConnectionType.PrivateKey;
			}

			return false;
		}
	}
}
