/*
 * Extends a VT100 terminal view with a telnet session run by a native library. Connect creates a
 * native context, registers it with a nested started service, and claims a slot in a static handle
 * table. Native code calls back through one static delegate with that slot number, and the
 * callback finds the view to answer string and value requests or to report data, log lines,
 * connection and disconnection. OnDisconnected frees the context on a pool thread, tells the
 * service to drop it and empties the slot. Saved state carries the settings and slot so a
 * recreated view can take over the live slot of the old one.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace IxdaZo
{
	using Android.App;
	using Android.Content;
	using Android.OS;
	using Android.Runtime;
	using Android.Util;
	using Android.Views;
	using Android.Widget;
	using Java.Interop;
	using Java.Lang;
	using System.Runtime.InteropServices;

	public class TelnetTerminal : VT100Terminal
	{
		public const string ActionRunForeground = "com.daldevel.TelnetTerminal.RUN_FOREGROUND";
		public const string ActionStop = "com.daldevel.TelnetTerminal.STOP";
		public const string ActionStopForeground = "com.daldevel.TelnetTerminal.STOP_FOREGROUND";
		public const string Notification = "com.daldevel.TelnetTerminal.NOTIFICATION";
		public const string StateParcelableKey = "Daldevel.TelnetTerminal.Instance";
		public const string Tag = "TelnetTerminal";

		/// <summary>
		/// Started-only service: OnBind returns null, so callers reach it with StartService intents
		/// whose action picks a case in OnStartCommand. It holds native context pointers and stops
		/// itself once the last one is unregistered.
		/// </summary>
		[ServiceAttribute()]
		private class Service : Android.App.Service
		{
			public const string ACTION_RUN_FOREGROUND = ActionRunForeground;
			public const string ACTION_STOP_FOREGROUND = ActionStopForeground;
			public const string ACTION_RUN = "com.daldevel.TelnetTerminal.RUN";
			public const string ACTION_STOP = ActionStop;
			public const string TELNET_CONTEXT = "com.daldevel.TelnetTerminal.TELNET_CONTEXT";
			public const string NOTIFICATION = TelnetTerminal.Notification;
			/// <summary>
			/// Static, so registrations outlive a single service instance. Each successful Connect
			/// adds one entry and each ACTION_STOP_FOREGROUND removes one; duplicates are kept and
			/// Remove drops only the first match.
			/// </summary>
			private static readonly List<System.IntPtr> telnetContexts = new List<System.IntPtr>();

			public Service()
			{
			}

			public override Android.OS.IBinder OnBind(Android.Content.Intent intent)
			{
				return null;
			}

			/// <summary>
			/// Disconnects every registered context before releasing any of them, then empties the
			/// list so a later instance starts from nothing.
			/// </summary>
			public override void OnDestroy()
			{
				foreach(System.IntPtr telnetContext in telnetContexts) {
					TelnetNativeAPI.Disconnect(telnetContext);
				}

				foreach(System.IntPtr telnetContext in telnetContexts) {
					TelnetNativeAPI.Release(telnetContext);
				}

				telnetContexts.Clear();

				base.OnDestroy();
			}

			public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
			{
				// A null intent comes when the system restarts a sticky service; there is nothing
				// to act on, so it simply stays sticky.
				if (intent == null) {
					return StartCommandResult.Sticky;
				}

				switch(intent.Action) {
					case ACTION_RUN_FOREGROUND:
						// The pointer travels as a long extra; a missing extra yields 0, which
						// becomes IntPtr.Zero and is stored like any other value.
						System.IntPtr telnetContext = (System.IntPtr)intent.GetLongExtra(TELNET_CONTEXT, 0);
						RegisterContext(telnetContext);
						break;

					case ACTION_STOP_FOREGROUND:
						System.IntPtr telnetContextToRemove = (System.IntPtr)intent.GetLongExtra(TELNET_CONTEXT, 0);
						UnregisterContext(telnetContextToRemove);
						break;

					case ACTION_RUN:
						Android.App.Notification notification = (Android.App.Notification)intent.GetParcelableExtra(NOTIFICATION);
						if (notification != null) {
							// Only ACTION_RUN carries the notification and calls StartForeground;
							// ACTION_RUN_FOREGROUND just records a context.
							StartForeground(1, notification);
						}
						break;

					case ACTION_STOP:
						// Passing true also removes the notification.
						StopForeground(true);
						break;
				}

				return StartCommandResult.Sticky;
			}
			
			private void RegisterContext(System.IntPtr telnetContext)
			{
				telnetContexts.Add(telnetContext);
			}
			
			private void UnregisterContext(System.IntPtr telnetContext)
			{
				telnetContexts.Remove(telnetContext);

				// Stopping on an empty list ties the service lifetime to open contexts: after two
				// Connects, it stops on the second unregister.
				if (telnetContexts.Count == 0) {
					StopSelf();
				}
			}
		}

		/// <summary>
		/// Parcelable snapshot of the connection settings plus the native context and handle-table
		/// slot. WriteToParcel does not write Context or InstanceHandle, so a copy rebuilt from a
		/// parcel has Context zero and InstanceHandle -1.
		/// </summary>
		private class SavedState : View.BaseSavedState
		{
			public SavedState(IParcelable superState)
			    : base(superState)
			{
			}

			public System.IntPtr Context { get; set; }
			public string Host { get; set; }
			public int InstanceHandle { get; set; }
			public NetworkFamilyHint InternetProtocol { get; set; }
			public SecretString Password { get; set; }
			public int Port { get; set; }
			public string ProxyConnectCommand { get; set; }
			public int ProxyDnsLookup { get; set; }
			public string ProxyExclusion { get; set; }
			public string ProxyHost { get; set; }
			public bool ProxyIncludeLocal { get; set; }
			public SecretString ProxyPassword { get; set; }
			public int ProxyPort { get; set; }
			public int ProxyType { get; set; }
			public string ProxyUser { get; set; }
			public string User { get; set; }

			private SavedState(Parcel parcel)
			    : base(parcel)
			{
				// -1 tells OnRestoreInstanceState there is no live slot to rejoin.
				InstanceHandle = -1;
				// Fields are read in exactly the order WriteToParcel writes them; adding or moving
				// a field means changing both methods together.
				Host = parcel.ReadString();
				InternetProtocol = (NetworkFamilyHint)parcel.ReadInt();
				Password = ReadIntoSecureString(parcel);
				Port = parcel.ReadInt();
				ProxyConnectCommand = parcel.ReadString();
				ProxyDnsLookup = parcel.ReadInt();
				ProxyExclusion = parcel.ReadString();
				ProxyHost = parcel.ReadString();
				// Booleans travel as an int, 1 for true and 0 for false.
				ProxyIncludeLocal = parcel.ReadInt() != 0;
				ProxyPassword = ReadIntoSecureString(parcel);
				ProxyPort = parcel.ReadInt();
				ProxyType = parcel.ReadInt();
				ProxyUser = parcel.ReadString();
				User = parcel.ReadString();
			}

			/// <summary>
			/// Exported as the static CREATOR field that Android looks up to rebuild this type from
			/// a parcel.
			/// </summary>
			[ExportField("CREATOR")]
			public static SavedStateCreator InitializeCreator()
			{
				return new SavedStateCreator();
			}

			public override void WriteToParcel(Parcel dest, ParcelableWriteFlags flags)
			{
				// Base state goes first, matching the base(parcel) call in the reading
				// constructor.
				base.WriteToParcel(dest, flags);
				dest.WriteString(Host);

				dest.WriteInt((int)InternetProtocol);
				WriteFromSecureString(dest, Password);
				dest.WriteInt(Port);
				dest.WriteString(ProxyConnectCommand);
				dest.WriteInt(ProxyDnsLookup);
				dest.WriteString(ProxyExclusion);
				dest.WriteString(ProxyHost);
				dest.WriteInt(ProxyIncludeLocal ? 1 : 0);
				WriteFromSecureString(dest, ProxyPassword);
				dest.WriteInt(ProxyPort);
				dest.WriteInt(ProxyType);
				dest.WriteString(ProxyUser);
				dest.WriteString(User);
			}

			public class SavedStateCreator : Java.Lang.Object, IParcelableCreator
			{
				public SavedStateCreator()
				{
				}

				public Java.Lang.Object CreateFromParcel(Parcel source)
				{
					return new TelnetTerminal.SavedState(source);
				}

				public Java.Lang.Object[] NewArray(int size)
				{
					return new TelnetTerminal.SavedState[size];
				}
			}
		}

		/// <summary>
		/// Holding the delegate in a static field keeps it reachable for as long as native code may
		/// call it.
		/// </summary>
		private static CallbackFromNative callback;
		/// <summary>
		/// Slot in activeTerminals that the next Connect hands to native code as its handle.
		/// </summary>
		private static int freeHandle;
		/// <summary>
		/// Handle table: the index is the ushort handle in native callbacks and a null entry is a
		/// free slot. Every access locks the list itself.
		/// </summary>
		private static List<TelnetTerminal> activeTerminals;
		private SecretString cachedPassword;
		protected System.IntPtr telnetContext;

		static TelnetTerminal()
		{
			activeTerminals = new List<TelnetTerminal>();
			freeHandle = 0;

			// Seeds slot 0 as free so freeHandle 0 names an existing entry on the first Connect.
			activeTerminals.Add(null);

			callback = OnCallbackFromNative;
		}

		public TelnetTerminal(Context androidContext) : base(androidContext)
		{
			Initialize();
		}

		public TelnetTerminal(Context androidContext, IAttributeSet attributeSet) : base(androidContext, attributeSet)
		{
			Initialize();
		}

		private void Initialize()
		{
			InternetProtocol = NetworkFamilyHint.IPV_ANY;
		}

		/// <summary>
		/// Finds the live terminal whose native context matches the one saved in the bundle and
		/// asks it to disconnect; if none matches, nothing happens.
		/// </summary>
		public static void DisconnectFromBundle(Bundle bundle)
		{
			SavedState savedState = (SavedState)bundle.GetParcelable(StateParcelableKey);
			System.IntPtr telnetContext = savedState.Context;

			lock (activeTerminals) {
				for (int i = 0; i < activeTerminals.Count; i++) {
					TelnetTerminal terminal = activeTerminals[i];

					if (terminal != null) {
						if (terminal.telnetContext == telnetContext) {
							terminal.Disconnect();
							break;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Single entry point for all native callbacks: handle picks the terminal, method picks the
		/// action and p carries an id, pointer or code depending on method. Requests return a
		/// pointer or number; every other case returns 0.
		/// </summary>
		private static long OnCallbackFromNative(ushort handle, ushort method, long p)
		{
			TelnetTerminal telnet;

			lock(activeTerminals) {
				telnet = activeTerminals[handle];
			}

			if (telnet == null) {
				return 0;
			}

			// Every callback except string release blocks the native thread until the view is
			// resumed, then reads the slot again, since a recreated view may have taken it over or
			// it may have been emptied meanwhile.
			if (method != (ushort)MethodId.CALLBACK_RELEASE_STRING) {
				// WaitOne(0) tests the event without blocking.
				if (telnet.resumed.WaitOne(0) == false) {
					telnet.resumed.WaitOne();

					lock(activeTerminals) {
						telnet = activeTerminals[handle];
					}

					if (telnet == null) {
						return 0;
					}
				}
			}

			try
			{
				switch((MethodId)method) {
					case MethodId.CALLBACK_NEED_STRING: {
						return (long)telnet.OnNeedString((ushort)p);
					}
					case MethodId.CALLBACK_RELEASE_STRING: {
						telnet.OnReleaseString((System.IntPtr)p);
						return 0;
					}
					case MethodId.CALLBACK_NEED_VALUE: {
						return telnet.OnNeedValue((ushort)p);
					}
					case MethodId.CALLBACK_RESULT: {
						telnet.DisconnectionReason = (CompletionCode)p;
						return 0;
					}
					case MethodId.CALLBACK_NEW_DATA: {
						// New data is handled on the UI thread through Post, so the native thread
						// returns at once.
						telnet.Post(() => {
							// Until the session reports connected, the cursor is forced visible
							// before the data is drawn.
							if (telnet.State != ConnectionState.Connected) {
								telnet.cursorVisible = true;
							}

							telnet.OnNewData();
						});

						return 0;
					}
					case MethodId.CALLBACK_DISCONNECTED: {
						telnet.OnDisconnected();
						return 0;
					}
					case MethodId.CALLBACK_LOG: {
						// p points to a native CallbackArgsLog struct, which is copied into a
						// managed value before use.
						CallbackArgsLog args = (CallbackArgsLog)Marshal.PtrToStructure((System.IntPtr)p, typeof(CallbackArgsLog));
						telnet.OnLog(args.Type, args.Text);
						return 0;
					}
					case MethodId.CALLBACK_CONNECTED: {
						telnet.OnConnected();
						return 0;
					}
				}
			}
			catch (System.Exception e)
			{
				// Exceptions are recorded and never thrown back into native code; the callback
				// then returns 0.
				telnet.RecordCallbackException(e);
			}

			return 0;
		}

		/// <summary>
		/// Pool-thread target queued by OnDisconnected; the boxed IntPtr is the context to release.
		/// </summary>
		private static void ReleaseContext(object info)
		{
			TelnetNativeAPI.Release((System.IntPtr)info);
		}

		/// <summary>
		/// Same stop request that OnDisconnected sends; Connect uses it to undo its registration
		/// when setup fails after the service was started.
		/// </summary>
		private void UnregisterFromService(System.IntPtr context)
		{
			Intent intent = new Intent(Context, typeof(Service));
			intent.SetAction(Service.ACTION_STOP_FOREGROUND);
			intent.PutExtra(Service.TELNET_CONTEXT, (long)context);
			Context.StartService(intent);
		}

		/// <summary>
		/// Called directly from the native callback, so Connected handlers run on the thread that
		/// made that callback.
		/// </summary>
		private void OnConnected()
		{
			State = ConnectionState.Connected;

			EventHandler h = Connected;

			if (h != null) {
				h(this, null);
			}
		}

		private void OnDisconnected()
		{
			// The context fields are cleared under mutex, the lock Connect and Disconnect also
			// take, so they see either the live pointer or zero.
			lock (mutex) {
				// Release is queued to a pool thread instead of being called here, inside the
				// native callback.
				ThreadPool.QueueUserWorkItem(ReleaseContext, telnetContext);

				Intent intent = new Intent(Context, typeof(Service));
				intent.SetAction(Service.ACTION_STOP_FOREGROUND);
				intent.PutExtra(Service.TELNET_CONTEXT, (long)telnetContext);
				Context.StartService(intent);

				telnetContext = System.IntPtr.Zero;
				terminalContext = System.IntPtr.Zero;
				SyntaxColoring.Context = System.IntPtr.Zero;
				State = ConnectionState.Disconnected;

				cachedPassword = null;
			}

			State = ConnectionState.Disconnected;

			EventHandler h = Disconnected;

			if (h != null) {
				h(this, null);
			}

			// Frees this view's slot and makes the lowest free slot the next handle. Example:
			// table [A, B, null] with A disconnecting becomes [null, B, null] and freeHandle
			// becomes 0.
			lock (activeTerminals) {
				int handle = activeTerminals.IndexOf(this);
				activeTerminals[handle] = null;
				freeHandle = activeTerminals.IndexOf(null);
			}
		}

		private void OnLog(ushort logType, System.IntPtr utf8Text)
		{
			// The native UTF-8 text is converted only when a handler is attached.
			if (Log != null) {
				string text = IxdaZoHelper.StringFromNativeUtf8(utf8Text);
				Log(this, (LogType)logType, text);
			}
		}

		/* callback methods */

		private System.IntPtr OnNeedString(ushort stringId)
		{
			// Returns a native UTF-8 copy of the requested setting; the account id and any id not
			// listed give IntPtr.Zero.
			switch ((StringId)stringId) {
				case StringId.ID_STRING_ACCOUNT:
					break;
				case StringId.ID_STRING_HOST:
					return IxdaZoHelper.NativeUtf8FromString(Host);
				case StringId.ID_STRING_PASSWORD:
					// Password falls back first to the value cached from an earlier prompt, then
					// to the NeedPassword handler, whose answer is cached for later requests;
					// OnDisconnected clears that cache.
					SecretString password = Password;

					if (password == null) {
						password = cachedPassword;
					}

					if (password == null && NeedPassword != null) {
						password = NeedPassword(this);
						cachedPassword = password;
					}

					return password.Get();
				case StringId.ID_STRING_TELNET_PROXY_CONNECT_COMMAND:
					return IxdaZoHelper.NativeUtf8FromString(ProxyConnectCommand);
				case StringId.ID_STRING_PROXY_HOST:
					return IxdaZoHelper.NativeUtf8FromString(ProxyHost);
				case StringId.ID_STRING_PROXY_PASSWORD:
					return ProxyPassword.Get();
				case StringId.ID_STRING_PROXY_USER:
					return IxdaZoHelper.NativeUtf8FromString(ProxyUser);
				case StringId.ID_STRING_USER:
					return IxdaZoHelper.NativeUtf8FromString(User);
				case StringId.ID_STRING_PROXY_EXCLUSION:
					return IxdaZoHelper.NativeUtf8FromString(ProxyExclusion);
				case StringId.ID_STRING_TELNET_EXPECTED_PASSWORD_PROMPT:
					return IxdaZoHelper.NativeUtf8FromString(ExpectedPasswordPrompt);
				case StringId.ID_STRING_TELNET_EXPECTED_USER_PROMPT:
					return IxdaZoHelper.NativeUtf8FromString(ExpectedUserPrompt);
			}

			return System.IntPtr.Zero;
		}

		private long OnNeedValue(ushort valueId)
		{
			switch ((ValueId)valueId) {
				case ValueId.ID_VALUE_PORT:
					return Port;
				case ValueId.ID_VALUE_PROXY_RESOLVE_HINT:
					// Translates the stored DNS lookup choice into the native code: 1 becomes 3, 2
					// becomes 1, anything else 0.
					switch (ProxyDnsLookup) {
						case 1:
							return 3;
						case 2:
							return 1;
						default:
							return 0;
					}
				case ValueId.ID_VALUE_PROXY_EXCLUDE_LOCAL:
					// The native value is the inverse of ProxyIncludeLocal: false gives 1, true
					// gives 0.
					return (ProxyIncludeLocal == false) ? 1 : 0;
				case ValueId.ID_VALUE_PROXY_PORT:
					return ProxyPort;
				case ValueId.ID_VALUE_PROXY_TYPE:
					// Stored proxy types 1 to 4 map to native 1, 3, 4 and 6; 5 and any other value
					// give 0.
					switch (ProxyType) {
							case 1:
								return 1;
							case 2:
								return 3;
							case 3:
								return 4;
							case 4:
								return 6;
							case 5:
								return 0;
							default:
								return 0;
					}
				case ValueId.ID_VALUE_VERBOSE_LEVEL:
					return (Verbose == false) ? 0 : 1;
				// Line end, line wrap and the poorman graphic flag are reported as 1 whatever the
				// settings.
				case ValueId.ID_VALUE_TERMINAL_VIRTUAL_LINE_END:
					return 1;
				case ValueId.ID_VALUE_TERMINAL_VIRTUAL_LINE_WRAP:
					return 1;
				case ValueId.ID_VALUE_IS_POORMAN_GRAPHIC:
					return 1;
				case ValueId.ID_VALUE_TERMINAL_LINE_COUNT_MAX:
					return BackscrollMax;
				case ValueId.ID_VALUE_TCP_KEEP_ALIVE:
					return TcpKeepAlive ? 1 : 0;
				case ValueId.ID_VALUE_INTERNET_PROTOCOL:
					return (int)InternetProtocol;
				case ValueId.ID_VALUE_PING_INTERVAL:
					return PingInterval;
			}

			return 0;
		}
		
		/// <summary>
		/// Only a SavedState is applied; anything else, null included, is logged and ignored.
		/// </summary>
		private void RestoreInstanceState(Android.OS.IParcelable parcelable)
		{
			if (!(parcelable is SavedState)) {
				Android.Util.Log.Debug(Tag, "RestoreInstanceState");
				return;
			}

			OnRestoreInstanceState(parcelable);
		}

		private IParcelable SaveInstanceState()
		{
			return OnSaveInstanceState();
		}

		/// <summary>
		/// Selection action mode: removes Cut, offers Paste that sends the first clipboard item to
		/// the native terminal, and keeps actionOn true while the mode is open.
		/// </summary>
		private class SelectionCallback : Java.Lang.Object, ActionMode.ICallback
		{
			private TelnetTerminal parent;

			public SelectionCallback(TelnetTerminal terminal)
			{
				parent = terminal;
			}

			public bool OnActionItemClicked(ActionMode mode, IMenuItem item)
			{
				if (item.ItemId == Android.Resource.Id.Paste) {
					// Paste is refused unless connected, and also when the clipboard is empty or
					// its first item has no text.
					if (parent.State != ConnectionState.Connected) {
						return false;
					}

					ClipboardManager manager = (ClipboardManager)parent.Context.GetSystemService(Context.ClipboardService);
					ClipData clipData = manager.PrimaryClip;
					if (clipData == null || clipData.ItemCount == 0) {
						return false;
					}
					ClipData.Item clip = clipData.GetItemAt(0);
					string text = clip.Text;
					if (text == null) {
						return false;
					}
					System.IntPtr rawText = IxdaZoHelper.NativeUtf8FromString(text);

					// The native copy of the text is freed as soon as Send returns.
					byte result = TerminalNativeAPI.Send(parent.terminalContext, rawText, -1, 0, 0, 0);
					IxdaZoHelper.FreeNativeUtf8(rawText);
					return true;
				}

				return false;
			}

			public bool OnCreateActionMode(ActionMode mode, IMenu menu)
			{
				menu.RemoveItem(Android.Resource.Id.Cut);
				parent.actionOn = true;
				return true;
			}

			public void OnDestroyActionMode(ActionMode mode)
			{
				parent.actionOn = false;
			}

			public bool OnPrepareActionMode(ActionMode mode, IMenu menu)
			{
				// Returning false reports that the menu was not changed here.
				return false;
			}
		}

		public event EventHandler Connected;
		public event EventHandler Disconnected;
		public event LogEventHandler Log;
		public event NeedSecretStringHandler NeedPassword;

		public string ExpectedPasswordPrompt { get; set; }
		public string ExpectedUserPrompt { get; set; }
		public string Host { get; set; }
		public NetworkFamilyHint InternetProtocol { get; set; }
		public SecretString Password { get; set; }
		public int PingInterval { get; set; }
		public int Port { get; set; }
		public string ProxyConnectCommand { get; set; }
		public int ProxyDnsLookup { get; set; }
		public string ProxyExclusion { get; set; }
		public string ProxyHost { get; set; }
		public bool ProxyIncludeLocal { get; set; }
		public SecretString ProxyPassword { get; set; }
		public int ProxyPort { get; set; }
		public int ProxyType { get; set; }
		public string ProxyUser { get; set; }
		public bool TcpKeepAlive { get; set; }
		public string User { get; set; }

		/// <summary>
		/// Returns false if a context already exists or any native step fails. Order matters: the
		/// context is created with the current free handle so callbacks can find this view,
		/// registered with the service, then the terminal and syntax coloring are bound before the
		/// connect starts; each failure releases the context and undoes the registration.
		/// </summary>
		public bool Connect()
		{
			lock(mutex) {
				if (telnetContext != System.IntPtr.Zero) {
					return false;
				}

				int handle;

				// The table lock spans context creation and slot assignment, so no other Connect
				// can take the same freeHandle in between.
				lock (activeTerminals) {
					telnetContext = TelnetNativeAPI.CreateContext((ushort)freeHandle, callback, (byte)((LogToTerminal == true) ? 1 : 0));

					if (telnetContext == System.IntPtr.Zero) {
						return false;
					}

					Intent intent = new Intent(Context, typeof(Service));
					intent.SetAction(Service.ACTION_RUN_FOREGROUND);
					intent.PutExtra(Service.TELNET_CONTEXT, (long)telnetContext);
					ComponentName res = Context.StartService(intent);

					terminalContext = TelnetNativeAPI.Terminal(telnetContext);

					if (terminalContext == System.IntPtr.Zero) {
						DisconnectionReason = CompletionCode.FAIL_OUT_OF_MEMORY;
						TelnetNativeAPI.Disconnect(telnetContext);
						TelnetNativeAPI.Release(telnetContext);
						UnregisterFromService(telnetContext);
						telnetContext = System.IntPtr.Zero;
						return false;
					}

					SyntaxColoring.Context = TerminalNativeAPI.GetSyntaxColoringContext(terminalContext);
					SyntaxColoring.ApplyChanges();

					short result = TelnetNativeAPI.Connect(telnetContext);

					// A negative result is a failure code and is kept as DisconnectionReason.
					if (result < 0) {
						DisconnectionReason = (CompletionCode)result;
						TelnetNativeAPI.Release(telnetContext);
						UnregisterFromService(telnetContext);
						telnetContext = System.IntPtr.Zero;
						return false;
					}

					// The slot is claimed only after the connect has started; if no null slot is
					// left, the table grows by one so freeHandle names an existing entry. Example:
					// [A] with no null becomes [A, null] and freeHandle 1.
					handle = freeHandle;
					activeTerminals[handle] = this;
					freeHandle = activeTerminals.IndexOf(null);

					if (freeHandle < 0) {
						freeHandle = activeTerminals.Count;
						activeTerminals.Add(null);
					}
				}

				State = ConnectionState.Connecting;

				// Sends the current grid size so the native terminal starts at the view's
				// dimensions.
				TerminalNativeAPI.SetSize(terminalContext, columnCount, rowCount);

				return true;
			}
		}

		/// <summary>
		/// Only asks native code to disconnect; cleanup happens later when it reports
		/// CALLBACK_DISCONNECTED and OnDisconnected runs.
		/// </summary>
		public void Disconnect()
		{
			lock(mutex) {
				if (telnetContext != System.IntPtr.Zero) {
					TelnetNativeAPI.Disconnect(telnetContext);
				}
			}
		}

		public void RestoreState(Bundle bundle)
		{
			// The bundle key must match the one SaveState writes.
			SavedState savedState = (SavedState)bundle.GetParcelable(StateParcelableKey);

			RestoreInstanceState(savedState);
		}

		public void SaveState(Bundle bundle)
		{
			IParcelable parcelable = SaveInstanceState();
			bundle.PutParcelable(StateParcelableKey, parcelable);
		}

		public override void OnRestoreInstanceState(IParcelable state)
		{
			base.OnRestoreInstanceState(((BaseSavedState)state).SuperState);

			if (state is SavedState) {
				SavedState savedState = (SavedState)state;

				// The native context is taken over as is, and the terminal context is fetched
				// again from it.
				telnetContext = savedState.Context;

				if (savedState.Context != System.IntPtr.Zero) {
					terminalContext = TelnetNativeAPI.Terminal(savedState.Context);
				}

				Host = savedState.Host;
				InternetProtocol = savedState.InternetProtocol;
				Password = savedState.Password;
				Port = savedState.Port;
				ProxyConnectCommand = savedState.ProxyConnectCommand;
				ProxyDnsLookup = savedState.ProxyDnsLookup;
				ProxyExclusion = savedState.ProxyExclusion;
				ProxyHost = savedState.ProxyHost;
				ProxyIncludeLocal = savedState.ProxyIncludeLocal;
				ProxyPassword = savedState.ProxyPassword;
				ProxyPort = savedState.ProxyPort;
				ProxyType = savedState.ProxyType;
				ProxyUser = savedState.ProxyUser;
				User = savedState.User;

				// A negative handle, one beyond the table or an empty slot means there is no live
				// session to rejoin, so the view starts disconnected.
				if (savedState.InstanceHandle < 0) {
					State = ConnectionState.Disconnected;
					return;
				} else {
					needAllData = true;

					lock (activeTerminals) {
						if (savedState.InstanceHandle >= activeTerminals.Count) {
							State = ConnectionState.Disconnected;
							return;
						}

						TelnetTerminal oldTerminal = activeTerminals[savedState.InstanceHandle];

						if (oldTerminal == null) {
							State = ConnectionState.Disconnected;
							return;
						}

						// Takes over the old view's state and resumed event, then puts itself in
						// the slot so later callbacks reach this instance; a callback blocked on
						// resumed reads the slot again after waking and so reaches it too.
						State = oldTerminal.State;
						resumed = oldTerminal.resumed;

						activeTerminals[savedState.InstanceHandle] = this;
					}
				}
			}
		}

		public override IParcelable OnSaveInstanceState()
		{
			SavedState savedState = new SavedState(base.OnSaveInstanceState());

			savedState.Context = telnetContext;
			savedState.Host = Host;

			lock (activeTerminals) {
				// IndexOf gives -1 when this view holds no slot, which restore treats as
				// disconnected.
				savedState.InstanceHandle = activeTerminals.IndexOf(this);
			}

			savedState.InternetProtocol = InternetProtocol;
			savedState.Password = Password;
			savedState.Port = Port;
			savedState.ProxyConnectCommand = ProxyConnectCommand;
			savedState.ProxyDnsLookup = ProxyDnsLookup;
			savedState.ProxyExclusion = ProxyExclusion;
			savedState.ProxyHost = ProxyHost;
			savedState.ProxyIncludeLocal = ProxyIncludeLocal;
			savedState.ProxyPassword = ProxyPassword;
			savedState.ProxyPort = ProxyPort;
			savedState.ProxyType = ProxyType;
			savedState.ProxyUser = ProxyUser;
			savedState.User = User;

			return savedState;
		}
	}
}
