using System;
using Android.Runtime;

namespace Com.Valsalin.Valsalincore.Utils
{
    // The hook that attaches a KeyProcessingListener to the mapper (Java reset(KeyProcessingListener)),
    // and the C# events raised through it.
    public partial class KeyboardMapper
    {
        static IntPtr id_reset_Lcom_valsalin_valsalincore_utils_KeyboardMapper_KeyProcessingListener_;

        [Register("reset", "(Lcom/valsalin/valsalincore/utils/KeyboardMapper$KeyProcessingListener;)V", "")]
        public virtual unsafe void Reset(IKeyProcessingListener p0)
        {
            if (id_reset_Lcom_valsalin_valsalincore_utils_KeyboardMapper_KeyProcessingListener_ == IntPtr.Zero)
                id_reset_Lcom_valsalin_valsalincore_utils_KeyboardMapper_KeyProcessingListener_ = JNIEnv.GetMethodID(class_ref, "reset", "(Lcom/valsalin/valsalincore/utils/KeyboardMapper$KeyProcessingListener;)V");
            JValue* __args = stackalloc JValue[1];
            __args[0] = new JValue(p0);
            JNIEnv.CallVoidMethod(Handle, id_reset_Lcom_valsalin_valsalincore_utils_KeyboardMapper_KeyProcessingListener_, __args);
        }

        WeakReference weak_implementor_Reset;

        public event EventHandler ModifiersChanged
        {
            add
            {
                Java.Interop.EventHelper.AddEventHandler<IKeyProcessingListener, IKeyProcessingListenerImplementor>(
                    ref weak_implementor_Reset,
                    __CreateIKeyProcessingListenerImplementor,
                    Reset,
                    __h => __h.ModifiersChangedHandler += value);
            }
            remove
            {
                Java.Interop.EventHelper.RemoveEventHandler<IKeyProcessingListener, IKeyProcessingListenerImplementor>(
                    ref weak_implementor_Reset,
                    IKeyProcessingListenerImplementor.__IsEmpty,
                    __v => Reset(null),
                    __h => __h.ModifiersChangedHandler -= value);
            }
        }

        public event EventHandler<ProcessUnicodeKeyEventArgs> ProcessUnicodeKey
        {
            add
            {
                Java.Interop.EventHelper.AddEventHandler<IKeyProcessingListener, IKeyProcessingListenerImplementor>(
                    ref weak_implementor_Reset,
                    __CreateIKeyProcessingListenerImplementor,
                    Reset,
                    __h => __h.ProcessUnicodeKeyHandler += value);
            }
            remove
            {
                Java.Interop.EventHelper.RemoveEventHandler<IKeyProcessingListener, IKeyProcessingListenerImplementor>(
                    ref weak_implementor_Reset,
                    IKeyProcessingListenerImplementor.__IsEmpty,
                    __v => Reset(null),
                    __h => __h.ProcessUnicodeKeyHandler -= value);
            }
        }

        public event EventHandler<ProcessVirtualKeyEventArgs> ProcessVirtualKey
        {
            add
            {
                Java.Interop.EventHelper.AddEventHandler<IKeyProcessingListener, IKeyProcessingListenerImplementor>(
                    ref weak_implementor_Reset,
                    __CreateIKeyProcessingListenerImplementor,
                    Reset,
                    __h => __h.ProcessVirtualKeyHandler += value);
            }
            remove
            {
                Java.Interop.EventHelper.RemoveEventHandler<IKeyProcessingListener, IKeyProcessingListenerImplementor>(
                    ref weak_implementor_Reset,
                    IKeyProcessingListenerImplementor.__IsEmpty,
                    __v => Reset(null),
                    __h => __h.ProcessVirtualKeyHandler -= value);
            }
        }

        public event EventHandler<SwitchKeyboardEventArgs> SwitchKeyboard
        {
            add
            {
                Java.Interop.EventHelper.AddEventHandler<IKeyProcessingListener, IKeyProcessingListenerImplementor>(
                    ref weak_implementor_Reset,
                    __CreateIKeyProcessingListenerImplementor,
                    Reset,
                    __h => __h.SwitchKeyboardHandler += value);
            }
            remove
            {
                Java.Interop.EventHelper.RemoveEventHandler<IKeyProcessingListener, IKeyProcessingListenerImplementor>(
                    ref weak_implementor_Reset,
                    IKeyProcessingListenerImplementor.__IsEmpty,
                    __v => Reset(null),
                    __h => __h.SwitchKeyboardHandler -= value);
            }
        }

        IKeyProcessingListenerImplementor __CreateIKeyProcessingListenerImplementor()
        {
            return new IKeyProcessingListenerImplementor(this);
        }
    }
}
