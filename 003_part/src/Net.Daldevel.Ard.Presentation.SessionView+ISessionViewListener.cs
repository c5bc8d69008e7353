/*
 * Declares the .NET side of the Java SessionView$SessionViewListener interface and the EventArgs
 * types that carry its arguments to .NET event handlers. Each event-args class holds the values of
 * one listener method and exposes them read-only, in the order Java passed them.
 */
using System;
using Android.Runtime;

namespace Net.Daldevel.Ard.Presentation;

public partial class SessionView {

	public partial class SessionViewLeftTouchEventArgs : global::System.EventArgs {

		/// <summary>
		/// The fields are set only here and the properties have no setters, so an instance never
		/// changes after construction. p0 to p3 keep the same order as OnSessionViewLeftTouch's
		/// parameters.
		/// </summary>
		public SessionViewLeftTouchEventArgs (int p0, int p1, bool p2, bool p3) :
			base ()
		{
			this.p0 = p0;
			this.p1 = p1;
			this.p2 = p2;
			this.p3 = p3;
		}

		int p0;
		public int P0 {
			get { return p0; }
		}

		int p1;
		public int P1 {
			get { return p1; }
		}

		bool p2;
		public bool P2 {
			get { return p2; }
		}

		bool p3;
		public bool P3 {
			get { return p3; }
		}
	}

	public partial class SessionViewMoveEventArgs : global::System.EventArgs {

		/// <summary>
		/// Holds the two ints from OnSessionViewMove, with P0 first and P1 second.
		/// </summary>
		public SessionViewMoveEventArgs (int p0, int p1) :
			base ()
		{
			this.p0 = p0;
			this.p1 = p1;
		}

		int p0;
		public int P0 {
			get { return p0; }
		}

		int p1;
		public int P1 {
			get { return p1; }
		}
	}

	public partial class SessionViewRightTouchEventArgs : global::System.EventArgs {

		/// <summary>
		/// Holds OnSessionViewRightTouch's two ints and its boolean, in the order given.
		/// </summary>
		public SessionViewRightTouchEventArgs (int p0, int p1, bool p2) :
			base ()
		{
			this.p0 = p0;
			this.p1 = p1;
			this.p2 = p2;
		}

		int p0;
		public int P0 {
			get { return p0; }
		}

		int p1;
		public int P1 {
			get { return p1; }
		}

		bool p2;
		public bool P2 {
			get { return p2; }
		}
	}

	public partial class SessionViewScrollEventArgs : global::System.EventArgs {

		/// <summary>
		/// Carries the one boolean passed to OnSessionViewScroll.
		/// </summary>
		public SessionViewScrollEventArgs (bool p0) :
			base ()
		{
			this.p0 = p0;
		}

		bool p0;
		public bool P0 {
			get { return p0; }
		}
	}

	[Register ("net/daldevel/ard/presentation/SessionView$SessionViewListener", "", "Net.Daldevel.Ard.Presentation.SessionView/ISessionViewListenerInvoker")]
	public partial interface ISessionViewListener : IJavaObject, IDisposable {

		/// <summary>
		/// Each Register names the Java method, its JNI signature, and the static getter on
		/// ISessionViewListenerInvoker that the runtime calls to obtain the native callback. The
		/// getter name, type and assembly are matched as text, so renaming a getter without
		/// updating this string breaks the binding.
		/// </summary>
		[Register ("onSessionViewBeginTouch", "()V", "GetOnSessionViewBeginTouchHandler:Net.Daldevel.Ard.Presentation.SessionView/ISessionViewListenerInvoker, ArdControlUtils")]
		void OnSessionViewBeginTouch ();

		[Register ("onSessionViewEndTouch", "()V", "GetOnSessionViewEndTouchHandler:Net.Daldevel.Ard.Presentation.SessionView/ISessionViewListenerInvoker, ArdControlUtils")]
		void OnSessionViewEndTouch ();

		/// <summary>
		/// The (IIZZ)V signature must agree with the Action shape built in
		/// GetOnSessionViewLeftTouch_IIZZHandler: two ints, then two booleans.
		/// </summary>
		[Register ("onSessionViewLeftTouch", "(IIZZ)V", "GetOnSessionViewLeftTouch_IIZZHandler:Net.Daldevel.Ard.Presentation.SessionView/ISessionViewListenerInvoker, ArdControlUtils")]
		void OnSessionViewLeftTouch (int p0, int p1, bool p2, bool p3);

		[Register ("onSessionViewMove", "(II)V", "GetOnSessionViewMove_IIHandler:Net.Daldevel.Ard.Presentation.SessionView/ISessionViewListenerInvoker, ArdControlUtils")]
		void OnSessionViewMove (int p0, int p1);

		[Register ("onSessionViewRightTouch", "(IIZ)V", "GetOnSessionViewRightTouch_IIZHandler:Net.Daldevel.Ard.Presentation.SessionView/ISessionViewListenerInvoker, ArdControlUtils")]
		void OnSessionViewRightTouch (int p0, int p1, bool p2);

		[Register ("onSessionViewScroll", "(Z)V", "GetOnSessionViewScroll_ZHandler:Net.Daldevel.Ard.Presentation.SessionView/ISessionViewListenerInvoker, ArdControlUtils")]
		void OnSessionViewScroll (bool p0);
	}
}
