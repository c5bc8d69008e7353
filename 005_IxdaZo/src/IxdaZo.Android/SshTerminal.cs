/*
 * SshTerminal is a VT100 terminal view that runs an SSH session through a native library. Connect
 * creates a native context and registers it with a background Android service. It then puts the
 * terminal into a static table whose index is the handle given to native code. Native code calls
 * back through one static callback, which finds the terminal by that handle and either answers
 * requests for strings, numbers and host-key decisions or reports new data, connection,
 * disconnection and log lines. Saving state records the connection settings and the table index,
 * so a recreated view can take over the running session's slot. The service keeps the native
 * contexts, and when it is destroyed it disconnects and releases any that remain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using System.Xml.Serialization;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

using Java.Interop;

namespace IxdaZo
{
	/// <summary>
	/// Public settings are not pushed to native code at connect time. Native code pulls them
	/// through OnNeedString and OnNeedValue when it asks, so a value is read at the moment of that
	/// request.
	/// </summary>
	public class SshTerminal : VT100Terminal
	{
		// MARK: - Public Types

		public class TunnelProperties
		{
			/// <summary>
			/// MakeTunnelString writes an empty or null Host or RemoteHost as "*".
			/// </summary>
			public string Host { get; set; }
			public int Port { get; set; }
			public string RemoteHost { get; set; }
			public int RemotePort { get; set; }
		}

		// MARK: - Private Types

		class SavedState : Android.Views.View.BaseSavedState
		{
			public SavedState(Android.OS.IParcelable superState) : base(superState)
			{
			}

			/// <summary>
			/// Reads fields in exactly the order WriteToParcel writes them; any change to one side
			/// must be mirrored in the other. InstanceHandle and Context are not in the parcel. A
			/// state rebuilt here therefore has handle -1 and a zero Context, and restoring it
			/// yields a disconnected terminal.
			/// </summary>
			private SavedState(Android.OS.Parcel parcel) : base(parcel)
			{
				InstanceHandle = -1;
				Host = parcel.ReadString();

				InternetProtocol = (NetworkFamilyHint)parcel.ReadInt();

				// Secret fields go through the ReadIntoSecureString/WriteFromSecureString pair
				// instead of plain strings.
				KeyFilePassword = ReadIntoSecureString(parcel);
				KeyFilePath = parcel.ReadString();
				Password = ReadIntoSecureString(parcel);
				Port = parcel.ReadInt();
				User = parcel.ReadString();
				X11Authentication = parcel.ReadString();
				X11AuthorityFile = parcel.ReadString();
				X11Display = parcel.ReadString();
				X11Forwarding = parcel.ReadInt() != 0;
			}

			// MARK: - Android.Views.AbsSavedState Overrides

			[ExportField("CREATOR")]
			public static SavedStateCreator InitializeCreator()
			{
				// Exported as the Java CREATOR field so the Android framework can rebuild
				// SavedState objects from a parcel.
				return new SavedStateCreator();
			}

			public override void WriteToParcel(Parcel dest, ParcelableWriteFlags flags)
			{
				// The base state is written first because the parcel constructor's base(parcel)
				// consumes it before the fields are read.
				base.WriteToParcel(dest, flags);

				dest.WriteString(Host);

				// The enum is stored as its int value and cast back on read.
				dest.WriteInt((int)InternetProtocol);

				WriteFromSecureString(dest, KeyFilePassword);
				dest.WriteString(KeyFilePath);
				WriteFromSecureString(dest, Password);
				dest.WriteInt(Port);
				dest.WriteString(User);
				dest.WriteString(X11Authentication);
				dest.WriteString(X11AuthorityFile);
				dest.WriteString(X11Display);
				// Stored as 1 or 0; the reader treats any nonzero int as true.
				dest.WriteInt(X11Forwarding ? 1 : 0);
			}

			// MARK: - Public Properties

			public IntPtr Context { get; set; }
			public string Host { get; set; }
			/// <summary>
			/// Index of the owning terminal in the static table, or -1 when the terminal was not in
			/// it or the state came through a parcel.
			/// </summary>
			public int InstanceHandle { get; set; }
			public NetworkFamilyHint InternetProtocol { get; set; }
			public SecretString KeyFilePassword { get; set; }
			public string KeyFilePath { get; set; }
			public SecretString Password { get; set; }
			public int Port { get; set; }
			public string User { get; set; }
			public string X11Authentication { get; set; }
			public string X11AuthorityFile { get; set; }
			public string X11Display { get; set; }
			public bool X11Forwarding { get; set; }

			// MARK: - Private Types

			public class SavedStateCreator : Java.Lang.Object,
			                                 IParcelableCreator
			{
				public Java.Lang.Object CreateFromParcel(Parcel source)
				{
					// Called by the framework when unparceling; it goes through the private parcel
					// constructor.
					return new SavedState(source);
				}
	
				public Java.Lang.Object[] NewArray(int size)
				{
					return new SavedState[size];
				}
			}
		}

		/// <summary>
		/// Selection action mode for the terminal view. It sets the parent's actionOn flag while
		/// the mode is open and clears it on close, and it handles Paste itself.
		/// </summary>
		class SelectionCallback : Java.Lang.Object,
		                          ActionMode.ICallback
		{
			public SelectionCallback(SshTerminal terminal)
			{
				parent = terminal;
			}

			// MARK: - Android.Views.ActionMode.ICallback Overrides

			public bool OnCreateActionMode(ActionMode mode, IMenu menu)
			{
				// Removes Cut from the selection menu; the remaining items stay.
				menu.RemoveItem(global::Android.Resource.Id.Cut);
				parent.actionOn = true;

				return true;
			}

			public void OnDestroyActionMode(ActionMode mode)
			{
				parent.actionOn = false;
			}

			public bool OnPrepareActionMode(ActionMode mode, IMenu menu)
			{
				// Returning false reports that the menu was not changed during prepare.
				return false;
			}

			public bool OnActionItemClicked(ActionMode mode, IMenuItem item)
			{
				// Only Paste is handled here. Every other item returns false, so it is not
				// consumed by this callback.
				if (item.ItemId == global::Android.Resource.Id.Paste)
				{
					// Paste is dropped unless the session is Connected, because the text goes
					// straight to the native terminal context.
					if (parent.State != ConnectionState.Connected)
					{
						return false;
					}

					var clipboardManager =
						(ClipboardManager)parent.Context.GetSystemService(Context.ClipboardService);
					var clip = clipboardManager.PrimaryClip;
					// An empty clipboard, or a first item with no text, is not pasted.
					if (clip == null || clip.ItemCount == 0 || clip.GetItemAt(0).Text == null)
					{
						return false;
					}

					var text = clip.GetItemAt(0);
					// The text is converted to a native UTF-8 buffer, which is freed right after
					// Send returns.
					var textUtf8 = IxdaZoHelper.NativeUtf8FromString(text.Text);

					byte r = TerminalNativeAPI.Send(parent.terminalContext, textUtf8, -1, 0, 0, 0);

					IxdaZoHelper.FreeNativeUtf8(textUtf8);

					return true;
				}

				return false;
			}

			// MARK: - Private Properties

			private SshTerminal parent;
		}

		/// <summary>
		/// Started (not bound) service that holds native SSH context pointers independently of any
		/// activity. It can also put itself in the foreground with a notification passed by the
		/// caller.
		/// </summary>
		[global::Android.App.
			ServiceAttribute]
		class Service : global::Android.App.Service
		{
			public const string ACTION_RUN_FOREGROUND =
				"com.daldevel.SshTerminal.RUN_FOREGROUND";

			public const string ACTION_STOP_FOREGROUND =
				"com.daldevel.SshTerminal.STOP_FOREGROUND";

			public const string ACTION_RUN =
				"com.daldevel.SshTerminal.RUN";

			public const string ACTION_STOP =
				"com.daldevel.SshTerminal.STOP";

			public const string SSH_CONTEXT =
				"com.daldevel.SshTerminal.SSH_CONTEXT";

			public const string NOTIFICATION =
				"com.daldevel.SshTerminal.NOTIFICATION";

			/// <summary>
			/// Static and shared by all terminals. Add does not check for duplicates, and Remove
			/// takes out one occurrence.
			/// </summary>
			private static List<IntPtr> sshContexts = new List<IntPtr>();

			public override IBinder OnBind (Intent intent)
			{
				return null;
			}

			/// <summary>
			/// First every context is disconnected, then each one is released in a second pass, and
			/// then the list is emptied.
			/// </summary>
			public override void OnDestroy()
			{
				foreach (var sshContext in sshContexts)
				{
					var r = SshNativeAPI.Disconnect(sshContext);
				}

				foreach (var sshContext in sshContexts)
				{
					SshNativeAPI.Release(sshContext);
				}

				sshContexts.Clear();

				base.OnDestroy();
			}

			public override StartCommandResult OnStartCommand(
				Intent intent, StartCommandFlags flags, int startId)
			{
				// A sticky service restarted by the system gets a null intent; there is nothing to
				// do, so it stays sticky.
				if (intent == null)
				{
					return StartCommandResult.Sticky;
				}

				switch (intent.Action)
				{
					case ACTION_RUN:
					{
						// The native pointer travels as a long extra and defaults to 0 if the
						// extra is missing.
						var sshContext = (IntPtr)intent.GetLongExtra(SSH_CONTEXT, 0);

						RegisterContext(sshContext);

						break;
					}
					case ACTION_STOP:
					{
						var sshContext = (IntPtr)intent.GetLongExtra(SSH_CONTEXT, 0);

						UnregisterContext(sshContext);

						break;
					}
					case ACTION_RUN_FOREGROUND:
					{
						// Foreground is entered only when a notification was supplied, using
						// notification id 1.
						var notification = (Notification)intent.GetParcelableExtra(NOTIFICATION);

						if (notification != null)
						{
							StartForeground(1, notification);
						}

						break;
					}
					case ACTION_STOP_FOREGROUND:
					{
						// Leaves the foreground and removes its notification.
						StopForeground(true);

						break;
					}
				}

				// Unknown actions are ignored.
				return StartCommandResult.Sticky;
			}

			private void RegisterContext(IntPtr sshContext)
			{
				sshContexts.Add(sshContext);
			}

			private void UnregisterContext(IntPtr sshContext)
			{
				// The service stops itself whenever the list is empty after removal, even if the
				// context was not in the list.
				bool found = sshContexts.Remove(sshContext);

				if (sshContexts.Count == 0)
				{
					StopSelf();
				}
			}
		}

		// MARK: - External Events

		public event EventHandler Connected
		{
			// Lock-free add: it combines with a snapshot and retries the compare-exchange until no
			// other thread has replaced the field in between. All event accessors below follow the
			// same pattern.
			add
			{
				EventHandler handler;
				EventHandler newHandler;

				do
				{
					handler = connectedHandler;
					newHandler = (EventHandler)Delegate.Combine(handler, value);
				} while (Interlocked.CompareExchange(ref connectedHandler, newHandler, handler) != handler);
			}
			remove
			{
				EventHandler handler;
				EventHandler newHandler;

				do
				{
					handler = connectedHandler;
					newHandler = (EventHandler)Delegate.Remove(handler, value);
				} while (Interlocked.CompareExchange(ref connectedHandler, newHandler, handler) != handler);
			}
		}
		public event EventHandler Disconnected
		{
			add
			{
				EventHandler handler;
				EventHandler newHandler;

				do
				{
					handler = disconnectedHandler;
					newHandler = (EventHandler)Delegate.Combine(handler, value);
				} while (Interlocked.CompareExchange(ref disconnectedHandler, newHandler, handler) != handler);
			}
			remove
			{
				EventHandler handler;
				EventHandler newHandler;

				do
				{
					handler = disconnectedHandler;
					newHandler = (EventHandler)Delegate.Remove(handler, value);
				} while (Interlocked.CompareExchange(ref disconnectedHandler, newHandler, handler) != handler);
			}
		}
		public event LogEventHandler Log
		{
			add
			{
				LogEventHandler handler;
				LogEventHandler newHandler;

				do
				{
					handler = logHandler;
					newHandler = (LogEventHandler)Delegate.Combine(handler, value);
				} while (Interlocked.CompareExchange(ref logHandler, newHandler, handler) != handler);
			}
			remove
			{
				LogEventHandler handler;
				LogEventHandler newHandler;

				do
				{
					handler = logHandler;
					newHandler = (LogEventHandler)Delegate.Remove(handler, value);
				} while (Interlocked.CompareExchange(ref logHandler, newHandler, handler) != handler);
			}
		}
		/// <summary>
		/// Raised synchronously on the native callback thread when the jump host key password
		/// property is null and nothing is cached. The returned value is cached until disconnect.
		/// </summary>
		public event NeedSecretStringHandler NeedJumpKeyPassword
		{
			add
			{
				NeedSecretStringHandler handler;
				NeedSecretStringHandler newHandler;

				do
				{
					handler = needJumpKeyPasswordHandler;
					newHandler = (NeedSecretStringHandler)Delegate.Combine(handler, value);
				} while (Interlocked.CompareExchange(ref needJumpKeyPasswordHandler, newHandler, handler) != handler);
			}
			remove
			{
				NeedSecretStringHandler handler;
				NeedSecretStringHandler newHandler;

				do
				{
					handler = needJumpKeyPasswordHandler;
					newHandler = (NeedSecretStringHandler)Delegate.Remove(handler, value);
				} while (Interlocked.CompareExchange(ref needJumpKeyPasswordHandler, newHandler, handler) != handler);
			}
		}
		public event NeedSecretStringHandler NeedJumpPassword
		{
			add
			{
				NeedSecretStringHandler handler;
				NeedSecretStringHandler newHandler;

				do
				{
					handler = needJumpPasswordHandler;
					newHandler = (NeedSecretStringHandler)Delegate.Combine(handler, value);
				} while (Interlocked.CompareExchange(ref needJumpPasswordHandler, newHandler, handler) != handler);
			}
			remove
			{
				NeedSecretStringHandler handler;
				NeedSecretStringHandler newHandler;

				do
				{
					handler = needJumpPasswordHandler;
					newHandler = (NeedSecretStringHandler)Delegate.Remove(handler, value);
				} while (Interlocked.CompareExchange(ref needJumpPasswordHandler, newHandler, handler) != handler);
			}
		}
		public event NeedSecretStringHandler NeedKeyPassword
		{
			add
			{
				NeedSecretStringHandler handler;
				NeedSecretStringHandler newHandler;

				do
				{
					handler = needKeyPasswordHandler;
					newHandler = (NeedSecretStringHandler)Delegate.Combine(handler, value);
				} while (Interlocked.CompareExchange(ref needKeyPasswordHandler, newHandler, handler) != handler);
			}
			remove
			{
				NeedSecretStringHandler handler;
				NeedSecretStringHandler newHandler;

				do
				{
					handler = needKeyPasswordHandler;
					newHandler = (NeedSecretStringHandler)Delegate.Remove(handler, value);
				} while (Interlocked.CompareExchange(ref needKeyPasswordHandler, newHandler, handler) != handler);
			}
		}
		/// <summary>
		/// Raised on the native callback thread only if Password is null and no cached password
		/// exists. The answer is cached until OnDisconnected clears it.
		/// </summary>
		public event NeedSecretStringHandler NeedPassword
		{
			add
			{
				NeedSecretStringHandler handler;
				NeedSecretStringHandler newHandler;

				do
				{
					handler = needPasswordHandler;
					newHandler = (NeedSecretStringHandler)Delegate.Combine(handler, value);
				} while (Interlocked.CompareExchange(ref needPasswordHandler, newHandler, handler) != handler);
			}
			remove
			{
				NeedSecretStringHandler handler;
				NeedSecretStringHandler newHandler;

				do
				{
					handler = needPasswordHandler;
					newHandler = (NeedSecretStringHandler)Delegate.Remove(handler, value);
				} while (Interlocked.CompareExchange(ref needPasswordHandler, newHandler, handler) != handler);
			}
		}
		/// <summary>
		/// Consulted only while no fingerprint has been accepted for this terminal. Once a handler
		/// accepts one, later checks compare against it and do not raise the event.
		/// </summary>
		public event SshServerAuthenticationHandler SshServerAuthentication
		{
			add
			{
				SshServerAuthenticationHandler handler;
				SshServerAuthenticationHandler newHandler;

				do
				{
					handler = serverAuthenticationHandler;
					newHandler = (SshServerAuthenticationHandler)Delegate.Combine(handler, value);
				} while (Interlocked.CompareExchange(ref serverAuthenticationHandler, newHandler, handler) != handler);
			}
			remove
			{
				SshServerAuthenticationHandler handler;
				SshServerAuthenticationHandler newHandler;

				do
				{
					handler = serverAuthenticationHandler;
					newHandler = (SshServerAuthenticationHandler)Delegate.Remove(handler, value);
				} while (Interlocked.CompareExchange(ref serverAuthenticationHandler, newHandler, handler) != handler);
			}
		}

		// MARK: - Properties

		public bool AgentForwarding { get; set; }

		public string Host { get; set; }
		public NetworkFamilyHint InternetProtocol { get; set; }
		public string JumpHost { get; set; }
		public string JumpKeyData { get; set; }
		/// <summary>
		/// When a secret property like this is null, OnNeedString falls back first to the cached
		/// value and then to the matching Need event.
		/// </summary>
		public SecretString JumpKeyFilePassword { get; set; }
		public string JumpKeyFilePath { get; set; }
		public SecretString JumpPassword { get; set; }
		public int JumpPort { get; set; }
		public string JumpUser { get; set; }

		public string KeyData { get; set; }
		public SecretString KeyFilePassword { get; set; }
		public string KeyFilePath { get; set; }

		public SecretString Password { get; set; }
		public int PingInterval { get; set; }
		public int Port { get; set; }
		
		public bool TcpKeepAlive { get; set; }		

		public string User { get; set; }

		public string X11Authentication { get; set; }
		public string X11AuthorityFile { get; set; }
		public string X11Display { get; set; }
		public bool X11Forwarding { get; set; }

		// MARK: - Static Initializers

		static SshTerminal()
		{
			// Slot 0 starts empty, so the first Connect uses handle 0.
			activeTerminals = new List<SshTerminal>();
			freeHandle = 0;
			activeTerminals.Add (null);

			// Kept in a static field so the delegate passed to native code stays referenced and is
			// not collected while native code can call it.
			callback = new CallbackFromNative(OnCallbackFromNative);
		}

		// MARK: - Public Methods

		public SshTerminal (Context androidContext) : base (androidContext)
		{
			// Both constructors share Initialize so the tunnel lists are never null.
			Initialize();
		}
		
		public SshTerminal (Context androidContext, Android.Util.IAttributeSet attributeSet)
			: base (androidContext, attributeSet)
		{
			Initialize();
		}
		
		/// <summary>
		/// Works without a view instance. It reads the native context from the saved state in the
		/// bundle, scans the table for a live terminal holding that same context, and disconnects
		/// the first match.
		/// </summary>
		public static void DisconnectFromBundle (Android.OS.Bundle bundle)
		{
			var sshContext = ((SshTerminal.SavedState)
			                  bundle.GetParcelable("Daldevel.SshTerminal.Instance")).Context;

			lock (activeTerminals)
			{
				for (int i = 0; i < activeTerminals.Count; ++i)
				{
					var terminal = activeTerminals[i];

					if (terminal != null && terminal.sshContext == sshContext)
					{
						terminal.Disconnect();
						break;
					}
				}
			}
		}

		/// <summary>
		/// Only records the tunnel. It reaches native code when native code asks for
		/// ID_STRING_SSH_TUNNELS.
		/// </summary>
		public void AddForwardTunnel (int port, string host, int remotePort, string remoteHost)
		{
			var tunnel = new TunnelProperties();

			tunnel.Port = port;
			tunnel.Host = host;
			tunnel.RemotePort = remotePort;
			tunnel.RemoteHost = remoteHost;

			int r = forwardTunnels.Add(tunnel);
		}

		public void AddReverseTunnel (int port, string host, int remotePort, string remoteHost)
		{
			var tunnel = new TunnelProperties();

			tunnel.Port = port;
			tunnel.Host = host;
			tunnel.RemotePort = remotePort;
			tunnel.RemoteHost = remoteHost;

			reverseTunnels.Add(tunnel);
		}

		public void ClearAllTunnels ()
		{
			forwardTunnels.Clear();
			reverseTunnels.Clear();
		}

		/// <summary>
		/// Returns false if a context already exists or any native step fails. On success the state
		/// is Connecting, and Connected arrives later through the native callback.
		/// </summary>
		public bool Connect ()
		{
			lock (mutex)
			{
				if (sshContext != IntPtr.Zero)
				{
					return false;
				}

				lock (activeTerminals)
				{
					// The 16-bit handle is the current freeHandle, the slot this terminal will
					// occupy. It is read and later advanced under the table lock so two terminals
					// cannot take the same slot.
					sshContext =
						SshNativeAPI.CreateContext(
							(ushort)freeHandle, callback, (byte)(LogToTerminal ? 1 : 0));

					if (sshContext == IntPtr.Zero)
					{
						return false;
					}

					// The service is told about the context before the following checks, so each
					// failure path below has to send a matching stop request.
					var runSshService = new Intent(Context, typeof(Service));

					runSshService.SetAction(Service.ACTION_RUN);
					runSshService.PutExtra(Service.SSH_CONTEXT, (long)sshContext);

					var result = Context.StartService(runSshService);

					terminalContext = SshNativeAPI.Terminal(sshContext);

					// A missing terminal context is reported as out of memory. The native context
					// is disconnected and released, and this terminal is left with a zero context.
					if (terminalContext == IntPtr.Zero)
					{
						DisconnectionReason = CompletionCode.FAIL_OUT_OF_MEMORY;

						SshNativeAPI.Disconnect(sshContext);
						SshNativeAPI.Release(sshContext);

						UnregisterFromService(sshContext);

						sshContext = IntPtr.Zero;

						return false;
					}

					this.SyntaxColoring.Context = TerminalNativeAPI.GetSyntaxColoringContext(terminalContext);
					this.SyntaxColoring.ApplyChanges();

					// A negative result is a completion code and becomes DisconnectionReason. On
					// this path the context is released without calling Disconnect.
					short connectResult = SshNativeAPI.Connect(sshContext);

					if (connectResult < 0)
					{
						DisconnectionReason = (CompletionCode)connectResult;

						SshNativeAPI.Release(sshContext);

						UnregisterFromService(sshContext);

						sshContext = IntPtr.Zero;

						return false;
					}

					// Claims the slot, then picks the lowest empty slot as the next handle. For
					// example, with table [null], freeHandle 0 is filled, IndexOf(null) is -1, so
					// a null is appended and freeHandle becomes 1.
					activeTerminals[freeHandle] = this;
					freeHandle = activeTerminals.IndexOf(null);

					if (freeHandle < 0)
					{
						freeHandle = activeTerminals.Count;
						activeTerminals.Add(null);
					}
				}

				State = ConnectionState.Connecting;

				// The native terminal gets the view's current column and row counts right after
				// the connect starts.
				var setSize = TerminalNativeAPI.SetSize(
					terminalContext, columnCount, rowCount);

				return true;
			}
		}

		/// <summary>
		/// Only asks native code to disconnect. Clearing the context, stopping the service entry
		/// and freeing the slot happen later in OnDisconnected.
		/// </summary>
		public void Disconnect ()
		{
			lock (mutex)
			{
				if (sshContext != IntPtr.Zero)
				{
					var r = SshNativeAPI.Disconnect(sshContext);
				}
			}
		}

		/// <summary>
		/// If the bundle entry is not a SshTerminal.SavedState, RestoreInstanceState logs it and
		/// ignores it.
		/// </summary>
		public void RestoreState (Android.OS.Bundle bundle)
		{
			var savedState = (SshTerminal.SavedState)
			                  bundle.GetParcelable("Daldevel.SshTerminal.Instance");

			RestoreInstanceState(savedState);
		}

		public void SaveState (Android.OS.Bundle bundle)
		{
			var state = SaveInstanceState();
			bundle.PutParcelable("Daldevel.SshTerminal.Instance", state);
		}

		// MARK: - Android.Widget.TextView Overrides

		public override void OnRestoreInstanceState(global::Android.OS.IParcelable state)
		{
			// The cast to BaseSavedState assumes any incoming state wraps a super state.
			base.OnRestoreInstanceState(((BaseSavedState)state).SuperState);

			if (state is SshTerminal.SavedState)
			{
				SshTerminal.SavedState savedState = (SshTerminal.SavedState)state;

				// Adopts the saved native context, which is zero when the state came through a
				// parcel.
				sshContext = savedState.Context;

				if (savedState.Context != IntPtr.Zero)
				{
					terminalContext = SshNativeAPI.Terminal(savedState.Context);
				}

				Host = savedState.Host;
				InternetProtocol = savedState.InternetProtocol;
				KeyFilePassword = (SecretString)savedState.KeyFilePassword;
				KeyFilePath = savedState.KeyFilePath;
				Password = (SecretString)savedState.Password;
				Port = savedState.Port;
				User = savedState.User;
				X11Authentication = savedState.X11Authentication;
				X11AuthorityFile = savedState.X11AuthorityFile;
				X11Display = savedState.X11Display;
				X11Forwarding = savedState.X11Forwarding;

				// A negative handle means there is no live slot to take over.
				if (savedState.InstanceHandle < 0)
				{
					State = ConnectionState.Disconnected;
				}
				else
				{
					needAllData = true;

					lock (activeTerminals)
					{
						// If the slot still holds a terminal, this view copies its State and
						// resumed event and takes the slot. Later callbacks for that handle then
						// reach the new view.
						if ((savedState.InstanceHandle < activeTerminals.Count) &&
						    (activeTerminals[savedState.InstanceHandle] != null))
						{
							var terminal = activeTerminals[savedState.InstanceHandle];
							State = terminal.State;
							resumed = terminal.resumed;

							activeTerminals[savedState.InstanceHandle] = this;
						}
						else
						{
							State = ConnectionState.Disconnected;
						}
					}
				}
			}
		}
		/// <summary>
		/// InstanceHandle is -1 if this terminal has no slot in the table.
		/// </summary>
		public override IParcelable OnSaveInstanceState()
		{
			SshTerminal.SavedState savedState = new SshTerminal.SavedState(base.OnSaveInstanceState());

			savedState.Context = sshContext;
			savedState.Host = Host;
			lock (activeTerminals)
			{
				savedState.InstanceHandle = activeTerminals.IndexOf(this);
			}
			savedState.InternetProtocol = InternetProtocol;
			savedState.KeyFilePassword = KeyFilePassword;
			savedState.KeyFilePath = KeyFilePath;
			savedState.Password = Password;
			savedState.Port = Port;
			savedState.User = User;
			savedState.X11Authentication = X11Authentication;
			savedState.X11AuthorityFile = X11AuthorityFile;
			savedState.X11Display = X11Display;
			savedState.X11Forwarding = X11Forwarding;

			return savedState;
		}

		// MARK: - Private Methods

		static long OnCallbackFromNative (
			UInt16 handle, UInt16 method, Int64 param)
		{
			// Single entry point for every native callback. The handle indexes the table. The
			// return value is a string pointer, a number or an authentication response, depending
			// on the method, and 0 otherwise.
			SshTerminal savedTerminal;
			lock (activeTerminals)
			{
				savedTerminal = activeTerminals[handle];
			}

			// Callbacks for an empty slot are answered with 0.
			if (savedTerminal == null)
			{
				return 0;
			}

			var methodId = (MethodId)method;

			// Every callback except logging blocks the native thread until the terminal's resumed
			// event is set. After waiting, the slot is read again because a restored view may have
			// taken it in the meantime.
			if (methodId != MethodId.CALLBACK_LOG)
			{
				if (!savedTerminal.resumed.WaitOne(0))
				{
					savedTerminal.resumed.WaitOne();

					lock (activeTerminals)
					{
						savedTerminal = activeTerminals[handle];
					}
				}
			}

			try
			{
				switch (methodId)
				{
					case MethodId.CALLBACK_NEED_STRING:
					{
						// Returns a native UTF-8 pointer; native code hands it back later through
						// CALLBACK_RELEASE_STRING.
						var result = savedTerminal.OnNeedString((UInt16)param);

						return (long)result;
					}
					case MethodId.CALLBACK_RELEASE_STRING:
					{
						savedTerminal.OnReleaseString((IntPtr)param);

						break;
					}
					case MethodId.CALLBACK_NEED_VALUE:
					{
						var result = savedTerminal.OnNeedValue((UInt16)param);

						return result;
					}
					case MethodId.CALLBACK_RESULT:
					{
						savedTerminal.DisconnectionReason = (CompletionCode)(int)param;

						break;
					}
					case MethodId.CALLBACK_NEW_DATA:
					{
						// New output is handled on the view's thread via Post instead of on the
						// native thread.
						savedTerminal.Post(() =>
						{
							savedTerminal.OnNewData();
						});

						break;
					}
					case MethodId.CALLBACK_DISCONNECTED:
					{
						// Runs on the native callback thread, not the UI thread.
						savedTerminal.OnDisconnected();

						break;
					}
					case MethodId.CALLBACK_LOG:
					{
						// For log callbacks, param is a pointer to a native struct that is
						// marshalled into CallbackArgsLog.
						var args = (CallbackArgsLog)
							Marshal.PtrToStructure((IntPtr)param, typeof(CallbackArgsLog));

						savedTerminal.OnLog(args.Type, args.Text);

						break;
					}
					case MethodId.CALLBACK_SSH_SERVER_AUTHENTICATION:
					{
						var args = (CallbackArgsSshServerAuthentication)
							Marshal.PtrToStructure(
								(IntPtr)param, typeof(CallbackArgsSshServerAuthentication));

						var result = savedTerminal.OnSshServerAuthentication(
							args.Code, args.FingerPrint);

						return result;
					}
					case MethodId.CALLBACK_CONNECTED:
					{
						savedTerminal.OnConnected();

						break;
					}
				}
			}
			catch (Exception e)
			{
				// Exceptions are recorded and do not propagate back into native code; the callback
				// then returns 0.
				savedTerminal.RecordCallbackException(e);
			}

			return 0;
		}

		/// <summary>
		/// Runs on a thread pool thread with the pointer value captured when it was queued.
		/// </summary>
		private static void ReleaseContext (object info)
		{
			SshNativeAPI.Release((IntPtr)info);
		}
		private void UnregisterFromService (IntPtr context)
		{
			var stopSshService = new Intent(Context, typeof(Service));
			stopSshService.SetAction(Service.ACTION_STOP);
			stopSshService.PutExtra(Service.SSH_CONTEXT, (long)context);
			Context.StartService(stopSshService);
		}

		/// <summary>
		/// Builds one line per tunnel, all forward ("L") tunnels first, then reverse ("R"). For
		/// example, a forward tunnel with port 8080, empty host, remote host db and remote port
		/// 5432 gives "L*:8080:db:5432\n".
		/// </summary>
		private string MakeTunnelString ()
		{
			var result = String.Empty;

			foreach (TunnelProperties tunnel in forwardTunnels)
			{
				result += "L";
				result += String.IsNullOrEmpty(tunnel.Host) ? "*" : tunnel.Host;
				result += ":";
				result += tunnel.Port.ToString();
				result += ":";
				result += String.IsNullOrEmpty(tunnel.RemoteHost) ?
					"*" : tunnel.RemoteHost;
				result += ":";
				result += tunnel.RemotePort.ToString();
				result += "\n";
			}

			foreach (TunnelProperties tunnel in reverseTunnels)
			{
				result += "R";
				result += String.IsNullOrEmpty(tunnel.Host) ? "*" : tunnel.Host;
				result += ":";
				result += tunnel.Port.ToString();
				result += ":";
				result += String.IsNullOrEmpty(tunnel.RemoteHost) ?
					"*" : tunnel.RemoteHost;
				result += ":";
				result += tunnel.RemotePort.ToString();
				result += "\n";
			}

			return result;
		}

		/// <summary>
		/// The cursor is shown only for a session without tunnels. The Connected event is raised on
		/// the callback thread.
		/// </summary>
		private void OnConnected ()
		{
			if (forwardTunnels.Count == 0)
			{
				if (reverseTunnels.Count == 0)
				{
					cursorVisible = true;
				}
			}

			State = ConnectionState.Connected;

			connectedHandler?.Invoke(this, null);
		}

		/// <summary>
		/// The release is queued to the thread pool with the current pointer before the field is
		/// cleared. A stop request is sent to the service, and the cached secrets are dropped so
		/// the next connect asks again.
		/// </summary>
		private void OnDisconnected ()
		{
			lock (mutex)
			{
				ThreadPool.QueueUserWorkItem(
					new WaitCallback(ReleaseContext), sshContext);

				var stopSshService = new Intent(Context, typeof(Service));

				stopSshService.SetAction(Service.ACTION_STOP);
				stopSshService.PutExtra(Service.SSH_CONTEXT, (long)sshContext);

				var result = Context.StartService(stopSshService);

				sshContext = IntPtr.Zero;
				terminalContext = IntPtr.Zero;
				this.SyntaxColoring.Context = IntPtr.Zero;

				State = ConnectionState.Disconnected;

				cachedPassword = null;
				cachedSshKeyPassword = null;
				cachedJumpPassword = null;
				cachedJumpKeyFilePassword = null;
			}

			State = ConnectionState.Disconnected;

			// Raised outside the mutex, after all fields are reset.
			disconnectedHandler?.Invoke(this, null);

			lock (activeTerminals)
			{
				// Empties this terminal's slot and sets the next handle to the lowest empty slot.
				// For example, table [A, B] with B disconnecting gives [A, null] and freeHandle 1.
				var terminalHandle = activeTerminals.IndexOf(this);

				activeTerminals[terminalHandle] = null;
				freeHandle = activeTerminals.IndexOf(null);
			}
		}

		/// <summary>
		/// The native text is converted only when a log handler is attached.
		/// </summary>
		private void OnLog (UInt16 logType, IntPtr utf8Text)
		{
			if (logHandler != null)
			{
				var text = IxdaZoHelper.StringFromNativeUtf8(utf8Text);
				logHandler(this, (LogType)logType, text);
			}
		}

		/// <summary>
		/// Answers native string requests with freshly allocated UTF-8 buffers. Unknown ids return
		/// a zero pointer. Secrets are resolved in this order: property, then cache, then event
		/// handler, and the handler's answer is cached.
		/// </summary>
		private IntPtr OnNeedString (UInt16 stringId)
		{
			switch ((StringId)stringId)
			{
				case StringId.ID_STRING_USER:
				{
					return IxdaZoHelper.NativeUtf8FromString(User);
				}
				case StringId.ID_STRING_HOST:
				{
					return IxdaZoHelper.NativeUtf8FromString(Host);
				}
				case StringId.ID_STRING_PASSWORD:
				{
					var password = Password;

					if (password == null)
					{
						password = cachedPassword;
					}

					if (password == null && needPasswordHandler != null)
					{
						password = needPasswordHandler(this);

						cachedPassword = password;
					}

					return password.Get();
				}
				case StringId.ID_STRING_JUMP_HOST:
				{
					return IxdaZoHelper.NativeUtf8FromString(JumpHost);
				}
				case StringId.ID_STRING_JUMP_PASSWORD:
				{
					var jumpPassword = JumpPassword;

					if (jumpPassword == null)
					{
						jumpPassword = cachedJumpPassword;
					}

					if (jumpPassword == null && needJumpPasswordHandler != null)
					{
						jumpPassword = needJumpPasswordHandler(this);

						cachedJumpPassword = jumpPassword;
					}

					return jumpPassword.Get();
				}
				case StringId.ID_STRING_JUMP_SSH_KEY_TEXT:
				{
					return IxdaZoHelper.NativeUtf8FromString(JumpKeyData);
				}
				case StringId.ID_STRING_JUMP_SSH_KEY_PATH:
				{
					return IxdaZoHelper.NativeUtf8FromString(JumpKeyFilePath);
				}
				case StringId.ID_STRING_JUMP_SSH_KEY_PASSWORD:
				{
					var jumpKeyFilePassword = JumpKeyFilePassword;

					if (jumpKeyFilePassword == null)
					{
						jumpKeyFilePassword = cachedJumpKeyFilePassword;
					}

					if (jumpKeyFilePassword == null && needJumpKeyPasswordHandler != null)
					{
						jumpKeyFilePassword = needJumpKeyPasswordHandler(this);

						cachedJumpKeyFilePassword = jumpKeyFilePassword;
					}

					return jumpKeyFilePassword.Get();
				}
				case StringId.ID_STRING_JUMP_USER:
				{
					return IxdaZoHelper.NativeUtf8FromString(JumpUser);
				}
				case StringId.ID_STRING_SSH_KEY_TEXT:
				{
					return IxdaZoHelper.NativeUtf8FromString(KeyData);
				}
				case StringId.ID_STRING_SSH_KEY_PATH:
				{
					return IxdaZoHelper.NativeUtf8FromString(KeyFilePath);
				}
				case StringId.ID_STRING_SSH_KEY_PASSWORD:
				{
					var keyFilePassword = KeyFilePassword;

					if (keyFilePassword == null)
					{
						keyFilePassword = cachedSshKeyPassword;
					}

					if (keyFilePassword == null && needKeyPasswordHandler != null)
					{
						keyFilePassword = needKeyPasswordHandler(this);

						cachedSshKeyPassword = keyFilePassword;
					}

					return keyFilePassword.Get();
				}
				case StringId.ID_STRING_SSH_KNOWNHOSTS_PATH:
				{
					return IxdaZoHelper.NativeUtf8FromString(
						IxdaZo.SshKnownHostsPath);
				}
				case StringId.ID_STRING_SSH_TUNNELS:
				{
					return IxdaZoHelper.NativeUtf8FromString(MakeTunnelString());
				}
			}

			return IntPtr.Zero;
		}

		/// <summary>
		/// Booleans are returned as 1 or 0. Some ids always return 1, and unknown ids return 0.
		/// </summary>
		private long OnNeedValue (UInt16 valueId)
		{
			switch ((ValueId)valueId)
			{
				case ValueId.ID_VALUE_PORT:
				{
					return Port;
				}
				case ValueId.ID_VALUE_JUMP_PORT:
				{
					return JumpPort;
				}
				case ValueId.ID_VALUE_VERBOSE_LEVEL:
				{
					return Verbose ? 1 : 0;
				}
				case ValueId.ID_VALUE_TERMINAL_VIRTUAL_LINE_END:
				{
					return 1;
				}
				case ValueId.ID_VALUE_TERMINAL_VIRTUAL_LINE_WRAP:
				{
					return 1;
				}
				case ValueId.ID_VALUE_TERMINAL_LINE_COUNT_MAX:
				{
					return BackscrollMax;
				}
				case ValueId.ID_VALUE_IS_POORMAN_GRAPHIC:
				{
					return 1;
				}
				case ValueId.ID_VALUE_SSH_TUNNELS_ONLY:
				{
					// Any configured tunnel marks the session as tunnels-only.
					return (forwardTunnels.Count > 0 || reverseTunnels.Count > 0) ? 1 : 0;
				}
				case ValueId.ID_VALUE_SSH_AGENT_FORWARDING:
				{
					return AgentForwarding ? 1 : 0;
				}
				case ValueId.ID_VALUE_TCP_KEEP_ALIVE:
				{
					return TcpKeepAlive ? 1 : 0;
				}
				case ValueId.ID_VALUE_INTERNET_PROTOCOL:
				{
					return (int)InternetProtocol;
				}
				case ValueId.ID_VALUE_PING_INTERVAL:
				{
					return PingInterval;
				}
			}

			return 0;
		}

		/// <summary>
		/// Pins the host fingerprint per terminal. The field is not cleared on disconnect, so after
		/// a first acceptance a different fingerprint is denied without raising the event. With no
		/// handler and no pinned value, the server is denied.
		/// </summary>
		private short OnSshServerAuthentication (UInt16 code, IntPtr utf8FingerPrint)
		{
			var fingerPrint = IxdaZoHelper.StringFromNativeUtf8(utf8FingerPrint);

			if (sshFingerPrint != null)
			{
				if (string.Compare(fingerPrint, sshFingerPrint) != 0)
				{
					return (short)SshServerAuthenticationResponse.DENIED;
				}
				else
				{
					return (short)SshServerAuthenticationResponse.ACCEPTED;
				}
			}
			else if (serverAuthenticationHandler != null)
			{
				var result = serverAuthenticationHandler(
					this, (SshServerAuthenticationCode)code, fingerPrint);

				if ((short)result == (short)SshServerAuthenticationResponse.ACCEPTED)
				{
					sshFingerPrint = fingerPrint;
				}

				return (short)result;
			}

			return (short)SshServerAuthenticationResponse.DENIED;
		}

		// MARK: - Android.Widget.TextView Private Methods

		private void RestoreInstanceState(global::Android.OS.IParcelable parcelable)
		{
			// Any other state type is logged and ignored.
			if ((parcelable as SshTerminal.SavedState) == null)
			{
				int r = Android.Util.Log.Debug("TextView", "onRestoreInstanceState - no Daldevel.VT100Terminal.SavedState");

				return;
			}

			OnRestoreInstanceState(parcelable);
		}

		private IParcelable SaveInstanceState()
		{
			return OnSaveInstanceState();
		}

		// MARK: - Private Members

		private static CallbackFromNative callback;
		/// <summary>
		/// The cached secrets hold event answers for the current session and are cleared in
		/// OnDisconnected.
		/// </summary>
		private SecretString cachedJumpKeyFilePassword;
		private SecretString cachedPassword;
		private SecretString cachedJumpPassword;
		private SecretString cachedSshKeyPassword;
		/// <summary>
		/// Next slot index a Connect will use. It is shared by all terminals and changed under the
		/// activeTerminals lock.
		/// </summary>
		private static int freeHandle;
		/// <summary>
		/// The slot index is the handle native code passes back; empty slots are null and get
		/// reused.
		/// </summary>
		private static List<SshTerminal> activeTerminals;
		/// <summary>
		/// Nonzero while a native session exists. Connect, Disconnect and OnDisconnected change it
		/// under mutex.
		/// </summary>
		protected IntPtr sshContext;

		/// <summary>
		/// Both lists hold TunnelProperties and are read when native code requests the tunnel
		/// string or the tunnels-only flag.
		/// </summary>
		private System.Collections.ArrayList forwardTunnels;
		private System.Collections.ArrayList reverseTunnels;

		/// <summary>
		/// The fingerprint accepted by the authentication handler, or null.
		/// </summary>
		private string sshFingerPrint;

		private EventHandler connectedHandler;
		private EventHandler disconnectedHandler;
		private LogEventHandler logHandler;
		private NeedSecretStringHandler needJumpKeyPasswordHandler;
		private NeedSecretStringHandler needJumpPasswordHandler;
		private NeedSecretStringHandler needKeyPasswordHandler;
		private NeedSecretStringHandler needPasswordHandler;
		private SshServerAuthenticationHandler serverAuthenticationHandler;
		// MARK: - Private Methods

		private void Initialize()
		{
			forwardTunnels = new System.Collections.ArrayList();
			reverseTunnels = new System.Collections.ArrayList();
			InternetProtocol = NetworkFamilyHint.IPV_ANY;
		}
	}
}
