/*
 * Implements the Java listener interface in .NET by turning each callback into an invocation of a
 * matching EventHandler field, using the sender given at construction. SessionView creates one of
 * these when the first handler is attached to any of its six listener events. It detaches the
 * listener when __IsEmpty reports that every field is null.
 */
using Android.Runtime;

namespace Net.Daldevel.Ard.Presentation;

public partial class SessionView {

	[Register("mono/net/daldevel/ard/presentation/SessionView_SessionViewListenerImplementor")]
	internal sealed partial class ISessionViewListenerImplementor : Java.Lang.Object, ISessionViewListener {
		/// <summary>
		/// The object reported as sender to every handler. SessionView passes itself through
		/// __CreateISessionViewListenerImplementor.
		/// </summary>
		object sender;

		/// <summary>
		/// Each field backs one SessionView event and may hold several delegates. A null field
		/// means the matching callback does nothing.
		/// </summary>
		public System.EventHandler OnSessionViewBeginTouchHandler;
		public System.EventHandler OnSessionViewEndTouchHandler;
		public System.EventHandler<SessionView.SessionViewLeftTouchEventArgs> OnSessionViewLeftTouchHandler;
		public System.EventHandler<SessionView.SessionViewMoveEventArgs> OnSessionViewMoveHandler;
		public System.EventHandler<SessionView.SessionViewRightTouchEventArgs> OnSessionViewRightTouchHandler;
		public System.EventHandler<SessionView.SessionViewScrollEventArgs> OnSessionViewScrollHandler;

		/// <summary>
		/// Creates the Java peer class named in Register through its no-argument constructor,
		/// before sender is stored.
		/// </summary>
		public ISessionViewListenerImplementor(object sender)
			: base(
				Android.Runtime.JNIEnv.StartCreateInstance("mono/net/daldevel/ard/presentation/SessionView_SessionViewListenerImplementor", "()V"),
				JniHandleOwnership.TransferLocalRef)
		{
			Android.Runtime.JNIEnv.FinishCreateInstance(Handle, "()V");
			this.sender = sender;
		}

		public void OnSessionViewBeginTouch()
		{
			// The field is copied to a local before the null test, so a handler removed between
			// the test and the call cannot lead to a null invocation. With no handlers, the Java
			// callback returns without doing anything.
			var __h = OnSessionViewBeginTouchHandler;
			if (__h != null)
				__h(sender, new System.EventArgs());
		}
		public void OnSessionViewEndTouch()
		{
			var __h = OnSessionViewEndTouchHandler;
			if (__h != null)
				__h(sender, new System.EventArgs());
		}
		public void OnSessionViewLeftTouch(int p0, int p1, bool p2, bool p3)
		{
			// A fresh SessionViewLeftTouchEventArgs is built for each call and carries p0 to p3 in
			// Java's order.
			var __h = OnSessionViewLeftTouchHandler;
			if (__h != null)
				__h(sender, new SessionView.SessionViewLeftTouchEventArgs (p0, p1, p2, p3));
		}
		public void OnSessionViewMove(int p0, int p1)
		{
			var __h = OnSessionViewMoveHandler;
			if (__h != null)
				__h(sender, new SessionView.SessionViewMoveEventArgs (p0, p1));
		}
		public void OnSessionViewRightTouch(int p0, int p1, bool p2)
		{
			var __h = OnSessionViewRightTouchHandler;
			if (__h != null)
				__h(sender, new SessionView.SessionViewRightTouchEventArgs (p0, p1, p2));
		}
		public void OnSessionViewScroll(bool p0)
		{
			// The boolean from Java is wrapped in SessionViewScrollEventArgs and sent to every
			// attached handler.
			var __h = OnSessionViewScrollHandler;
			if (__h != null)
				__h(sender, new SessionView.SessionViewScrollEventArgs (p0));
		}

		/// <summary>
		/// True only when all six handler fields are null. EventHelper uses this after a removal to
		/// decide whether to clear the view's listener.
		/// </summary>
		internal static bool __IsEmpty(ISessionViewListenerImplementor value)
		{
			return value.OnSessionViewBeginTouchHandler == null && value.OnSessionViewEndTouchHandler == null && value.OnSessionViewLeftTouchHandler == null && value.OnSessionViewMoveHandler == null && value.OnSessionViewRightTouchHandler == null && value.OnSessionViewScrollHandler == null;
		}
	}

}
