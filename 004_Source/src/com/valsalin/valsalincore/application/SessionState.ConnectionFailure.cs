namespace Com.Valsalin.Valsalincore.Application
{
	// The session's event of a connection that could not be made, raised through its UI listener.
	public partial class SessionState {

		public event global::System.EventHandler<global::Com.Valsalin.Valsalincore.Services.LibValsaLin.ConnectionFailureEventArgs> ConnectionFailure {
			add {
				Java.Interop.EventHelper.AddEventHandler<global::Com.Valsalin.Valsalincore.Services.LibValsaLin.IUIEventListener, global::Com.Valsalin.Valsalincore.Services.LibValsaLin.IUIEventListenerImplementor>(
						ref weak_implementor___SetUIEventListener,
						__CreateIUIEventListenerImplementor,
						(__v) => UIEventListener = __v,
						(__h) => __h.OnConnectionFailureHandler += value);
			}
			remove {
				Java.Interop.EventHelper.RemoveEventHandler<global::Com.Valsalin.Valsalincore.Services.LibValsaLin.IUIEventListener, global::Com.Valsalin.Valsalincore.Services.LibValsaLin.IUIEventListenerImplementor>(
						ref weak_implementor___SetUIEventListener,
						global::Com.Valsalin.Valsalincore.Services.LibValsaLin.IUIEventListenerImplementor.__IsEmpty,
						(__v) => UIEventListener = null,
						(__h) => __h.OnConnectionFailureHandler -= value);
			}
		}
	}
}
