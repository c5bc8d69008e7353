/*
 * Wraps a Java bookmark class so managed code can call its members through JNI, and so Java can
 * call back into managed overrides of them. Each Java method has two halves: a public virtual
 * method that looks up its Java method ID once, then calls into Java, and a static n_ callback
 * that turns Java's handles back into managed wrappers and calls that virtual method. The callback
 * is reached through a delegate built on first request and kept in a static field. The object's
 * Handle, class_ref and the per-method ID fields are shared by every call. Settings objects cross
 * the boundary as the nested BookmarkBase wrapper types, and SharedPreferences and Parcel objects
 * are passed through to the Java methods unchanged.
 */
using System;
using Android.Runtime;
using Android.OS;
using Android.Views;
using Android.Content;

namespace Com.Valsalin.Valsalincore.Domain
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase']"
	[global::Android.Runtime.Register("com/valsalin/valsalincore/domain/BookmarkBase", DoNotGenerateAcw=true)]
	public partial class BookmarkBase : global::Java.Lang.Object, global::Android.OS.IParcelable, global::Java.Lang.ICloneable {
		// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase']/method[@name='clone' and count(parameter)=0]"
		[global::Android.Runtime.Register ("clone", "()Ljava/lang/Object;", "GetCloneHandler")]
		public unsafe virtual global::Java.Lang.Object Clone ()
		{
			// The method ID is resolved against class_ref on the first call and kept in id_clone.
			// A zero value means it has not been looked up yet, so later calls skip the JNI
			// lookup.
			if (id_clone == IntPtr.Zero)
				id_clone = JNIEnv.GetMethodID (class_ref, "clone", "()Ljava/lang/Object;");
			// When the runtime type is exactly ThresholdType, an ordinary virtual JNI call is
			// made. For a managed subclass, the call is nonvirtual on ThresholdClass, so an
			// override that calls base.Clone reaches the Java implementation instead of being
			// dispatched back into itself. That branch looks up its method ID on every call.
			// TransferLocalRef hands the returned local reference to the new wrapper, which then
			// owns it.
			if (GetType () == ThresholdType)
				return global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (JNIEnv.CallObjectMethod  (Handle, id_clone), JniHandleOwnership.TransferLocalRef);
			else
				return global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "clone", "()Ljava/lang/Object;")), JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Holds the delegate once it is built, so the same instance stays referenced for as long
		/// as native code may call it.
		/// </summary>
		static Delegate cb_describeContents;
		/// <summary>
		/// The Register attribute on DescribeContents names this method. The runtime asks it for
		/// the delegate when it binds Java's describeContents to n_DescribeContents for a managed
		/// subclass.
		/// </summary>
		static Delegate GetDescribeContentsHandler ()
		{
			// The delegate is built only on the first request. Its Func shape (env, this) → int
			// matches the JNI signature "()I".
			if (cb_describeContents == null)
				cb_describeContents = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_DescribeContents);
			// Later requests return the same cached delegate.
			return cb_describeContents;
		}

		/// <summary>
		/// Entry point used when Java calls describeContents on an object backed by a managed
		/// subclass. jnienv is the JNI environment, and native__this is the Java object's handle.
		/// </summary>
		static int n_DescribeContents (IntPtr jnienv, IntPtr native__this)
		{
			// DoNotTransfer is used because Java keeps ownership of native__this, so the wrapper
			// found or created here must not release that reference.
			global::Com.Valsalin.Valsalincore.Domain.BookmarkBase __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// This is a virtual call, so a managed override runs. Without an override, the base
			// method below calls Java nonvirtually, and the call does not loop back here.
			return __this.DescribeContents ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase']/method[@name='describeContents' and count(parameter)=0]"
		[global::Android.Runtime.Register ("describeContents", "()I", "GetDescribeContentsHandler")]
		public unsafe virtual int DescribeContents ()
		{
			// Same lazy ID pattern as Clone. "()I" means no arguments and an int result.
			if (id_describeContents == IntPtr.Zero)
				id_describeContents = JNIEnv.GetMethodID (class_ref, "describeContents", "()I");
			// Same dispatch rule as Clone: a virtual call only for exactly this type, and a
			// nonvirtual call on ThresholdClass for subclasses. The int result crosses JNI with no
			// conversion.
			if (GetType () == ThresholdType)
				return JNIEnv.CallIntMethod  (Handle, id_describeContents);
			else
				return JNIEnv.CallNonvirtualIntMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "describeContents", "()I"));
		}

		/// <summary>
		/// Cached delegate for n_Get, kept for the same reason as cb_describeContents.
		/// </summary>
		static Delegate cb_get;
		/// <summary>
		/// Returned to the runtime under the handler name in Get's Register attribute.
		/// </summary>
		static Delegate GetGetHandler ()
		{
			// Func<IntPtr, IntPtr, IntPtr> because get takes no arguments and returns an object
			// handle.
			if (cb_get == null)
				cb_get = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_Get);
			// The same delegate is returned on every request after the first.
			return cb_get;
		}

		/// <summary>
		/// Entry point for Java's get. It returns a raw JNI handle rather than a managed object.
		/// </summary>
		static IntPtr n_Get (IntPtr jnienv, IntPtr native__this)
		{
			// Java keeps ownership of this reference, so the handle is wrapped without taking it
			// over.
			global::Com.Valsalin.Valsalincore.Domain.BookmarkBase __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// ToLocalJniHandle gives Java a local reference to the result's Java peer, which the
			// Java caller can use after this method returns.
			return JNIEnv.ToLocalJniHandle (__this.Get ());
		}

		/// <summary>
		/// The bound "T extends BookmarkBase" exists only on the Java side. The managed method
		/// returns Java.Lang.Object, so a caller that needs BookmarkBase members must convert the
		/// result, for example with JavaCast.
		/// </summary>
		[global::Java.Interop.JavaTypeParameters (new string [] {"T extends com.valsalin.valsalincore.domain.BookmarkBase"})]
		// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase']/method[@name='get' and count(parameter)=0]"
		[global::Android.Runtime.Register ("get", "()Lcom/valsalin/valsalincore/domain/BookmarkBase;", "GetGetHandler")]
		public unsafe virtual Java.Lang.Object Get ()
		{
			// The JNI signature returns BookmarkBase, the erased bound of T, and the ID is cached
			// in id_get.
			if (id_get == IntPtr.Zero)
				id_get = JNIEnv.GetMethodID (class_ref, "get", "()Lcom/valsalin/valsalincore/domain/BookmarkBase;");
			// The result is wrapped as Java.Lang.Object, not BookmarkBase, whichever branch is
			// taken.
			if (GetType () == ThresholdType)
				return global::Java.Lang.Object.GetObject<Java.Lang.Object> (JNIEnv.CallObjectMethod  (Handle, id_get), JniHandleOwnership.TransferLocalRef);
			else
				return global::Java.Lang.Object.GetObject<Java.Lang.Object> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "get", "()Lcom/valsalin/valsalincore/domain/BookmarkBase;")), JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Cached delegate for n_GetAdvancedSettings.
		/// </summary>
		static Delegate cb_getAdvancedSettings;
		/// <summary>
		/// Named in the Register attribute on GetAdvancedSettings.
		/// </summary>
		static Delegate GetGetAdvancedSettingsHandler ()
		{
			// Built once, with a Func shape that returns an object handle.
			if (cb_getAdvancedSettings == null)
				cb_getAdvancedSettings = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetAdvancedSettings);
			// Reused on later requests.
			return cb_getAdvancedSettings;
		}

		/// <summary>
		/// Entry point for Java's getAdvancedSettings when a managed subclass is involved.
		/// </summary>
		static IntPtr n_GetAdvancedSettings (IntPtr jnienv, IntPtr native__this)
		{
			// The Java object handle is wrapped without ownership transfer.
			global::Com.Valsalin.Valsalincore.Domain.BookmarkBase __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The managed result is turned back into a local JNI handle for the Java caller.
			return JNIEnv.ToLocalJniHandle (__this.GetAdvancedSettings ());
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase']/method[@name='getAdvancedSettings' and count(parameter)=0]"
		[global::Android.Runtime.Register ("getAdvancedSettings", "()Lcom/valsalin/valsalincore/domain/BookmarkBase$AdvancedSettings;", "GetGetAdvancedSettingsHandler")]
		public unsafe virtual global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings GetAdvancedSettings ()
		{
			// In the signature, "BookmarkBase$AdvancedSettings" is the nested Java class that the
			// managed BookmarkBase.AdvancedSettings type wraps.
			if (id_getAdvancedSettings == IntPtr.Zero)
				id_getAdvancedSettings = JNIEnv.GetMethodID (class_ref, "getAdvancedSettings", "()Lcom/valsalin/valsalincore/domain/BookmarkBase$AdvancedSettings;");
			// The returned local reference is owned by the AdvancedSettings wrapper because of
			// TransferLocalRef. Subclasses take the nonvirtual path.
			if (GetType () == ThresholdType)
				return global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings> (JNIEnv.CallObjectMethod  (Handle, id_getAdvancedSettings), JniHandleOwnership.TransferLocalRef);
			else
				return global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getAdvancedSettings", "()Lcom/valsalin/valsalincore/domain/BookmarkBase$AdvancedSettings;")), JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Cached delegate for n_GetDebugSettings.
		/// </summary>
		static Delegate cb_getDebugSettings;
		/// <summary>
		/// Named in the Register attribute on GetDebugSettings.
		/// </summary>
		static Delegate GetGetDebugSettingsHandler ()
		{
			// Built on the first request only.
			if (cb_getDebugSettings == null)
				cb_getDebugSettings = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetDebugSettings);
			// The cached delegate is returned.
			return cb_getDebugSettings;
		}

		/// <summary>
		/// Entry point for Java's getDebugSettings.
		/// </summary>
		static IntPtr n_GetDebugSettings (IntPtr jnienv, IntPtr native__this)
		{
			// The Java handle stays owned by Java (DoNotTransfer).
			global::Com.Valsalin.Valsalincore.Domain.BookmarkBase __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The managed DebugSettings is handed back to Java as a local reference.
			return JNIEnv.ToLocalJniHandle (__this.GetDebugSettings ());
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase']/method[@name='getDebugSettings' and count(parameter)=0]"
		[global::Android.Runtime.Register ("getDebugSettings", "()Lcom/valsalin/valsalincore/domain/BookmarkBase$DebugSettings;", "GetGetDebugSettingsHandler")]
		public unsafe virtual global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.DebugSettings GetDebugSettings ()
		{
			// The ID is looked up once, against the signature that returns
			// BookmarkBase$DebugSettings.
			if (id_getDebugSettings == IntPtr.Zero)
				id_getDebugSettings = JNIEnv.GetMethodID (class_ref, "getDebugSettings", "()Lcom/valsalin/valsalincore/domain/BookmarkBase$DebugSettings;");
			// The usual dispatch: a virtual call for exactly this type, a nonvirtual call on
			// ThresholdClass otherwise. The result is wrapped as DebugSettings.
			if (GetType () == ThresholdType)
				return global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.DebugSettings> (JNIEnv.CallObjectMethod  (Handle, id_getDebugSettings), JniHandleOwnership.TransferLocalRef);
			else
				return global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.DebugSettings> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getDebugSettings", "()Lcom/valsalin/valsalincore/domain/BookmarkBase$DebugSettings;")), JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Cached delegate for n_GetPerformanceFlags.
		/// </summary>
		static Delegate cb_getPerformanceFlags;
		/// <summary>
		/// Named in the Register attribute on GetPerformanceFlags.
		/// </summary>
		static Delegate GetGetPerformanceFlagsHandler ()
		{
			// Built once, and shaped like the other getters.
			if (cb_getPerformanceFlags == null)
				cb_getPerformanceFlags = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetPerformanceFlags);
			// Reused after the first request.
			return cb_getPerformanceFlags;
		}

		/// <summary>
		/// Entry point for Java's getPerformanceFlags.
		/// </summary>
		static IntPtr n_GetPerformanceFlags (IntPtr jnienv, IntPtr native__this)
		{
			// The handle is wrapped without ownership transfer.
			global::Com.Valsalin.Valsalincore.Domain.BookmarkBase __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The managed result is returned to Java as a local reference.
			return JNIEnv.ToLocalJniHandle (__this.GetPerformanceFlags ());
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase']/method[@name='getPerformanceFlags' and count(parameter)=0]"
		[global::Android.Runtime.Register ("getPerformanceFlags", "()Lcom/valsalin/valsalincore/domain/BookmarkBase$PerformanceFlags;", "GetGetPerformanceFlagsHandler")]
		public unsafe virtual global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.PerformanceFlags GetPerformanceFlags ()
		{
			// The signature returns the nested Java class BookmarkBase$PerformanceFlags, and the
			// ID is cached after the first lookup.
			if (id_getPerformanceFlags == IntPtr.Zero)
				id_getPerformanceFlags = JNIEnv.GetMethodID (class_ref, "getPerformanceFlags", "()Lcom/valsalin/valsalincore/domain/BookmarkBase$PerformanceFlags;");
			// The result is wrapped as the PerformanceFlags type, which is an object and not an
			// enum. TransferLocalRef gives that wrapper ownership of the reference.
			if (GetType () == ThresholdType)
				return global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.PerformanceFlags> (JNIEnv.CallObjectMethod  (Handle, id_getPerformanceFlags), JniHandleOwnership.TransferLocalRef);
			else
				return global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.PerformanceFlags> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getPerformanceFlags", "()Lcom/valsalin/valsalincore/domain/BookmarkBase$PerformanceFlags;")), JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Cached delegate for n_GetScreenSettings.
		/// </summary>
		static Delegate cb_getScreenSettings;
		/// <summary>
		/// Named in the Register attribute on GetScreenSettings.
		/// </summary>
		static Delegate GetGetScreenSettingsHandler ()
		{
			// Built on the first request.
			if (cb_getScreenSettings == null)
				cb_getScreenSettings = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetScreenSettings);
			// The cached delegate is returned.
			return cb_getScreenSettings;
		}

		/// <summary>
		/// Entry point for Java's getScreenSettings.
		/// </summary>
		static IntPtr n_GetScreenSettings (IntPtr jnienv, IntPtr native__this)
		{
			// Java still owns native__this, so DoNotTransfer is used.
			global::Com.Valsalin.Valsalincore.Domain.BookmarkBase __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The ScreenSettings result goes back to Java as a local JNI handle.
			return JNIEnv.ToLocalJniHandle (__this.GetScreenSettings ());
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase']/method[@name='getScreenSettings' and count(parameter)=0]"
		[global::Android.Runtime.Register ("getScreenSettings", "()Lcom/valsalin/valsalincore/domain/BookmarkBase$ScreenSettings;", "GetGetScreenSettingsHandler")]
		public unsafe virtual global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.ScreenSettings GetScreenSettings ()
		{
			// The ID is looked up once, for the signature that returns
			// BookmarkBase$ScreenSettings.
			if (id_getScreenSettings == IntPtr.Zero)
				id_getScreenSettings = JNIEnv.GetMethodID (class_ref, "getScreenSettings", "()Lcom/valsalin/valsalincore/domain/BookmarkBase$ScreenSettings;");
			// The same virtual or nonvirtual split, with the result wrapped as ScreenSettings.
			if (GetType () == ThresholdType)
				return global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.ScreenSettings> (JNIEnv.CallObjectMethod  (Handle, id_getScreenSettings), JniHandleOwnership.TransferLocalRef);
			else
				return global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.ScreenSettings> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getScreenSettings", "()Lcom/valsalin/valsalincore/domain/BookmarkBase$ScreenSettings;")), JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Cached delegate for the readFromSharedPreferences callback. The JNI parameter type is
		/// part of the name, so an overload would get its own field.
		/// </summary>
		static Delegate cb_readFromSharedPreferences_Landroid_content_SharedPreferences_;
		/// <summary>
		/// Named in the Register attribute on ReadFromSharedPreferences.
		/// </summary>
		static Delegate GetReadFromSharedPreferences_Landroid_content_SharedPreferences_Handler ()
		{
			// An Action, because the Java method returns void. The three IntPtrs are the
			// environment, this, and the preferences handle.
			if (cb_readFromSharedPreferences_Landroid_content_SharedPreferences_ == null)
				cb_readFromSharedPreferences_Landroid_content_SharedPreferences_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_ReadFromSharedPreferences_Landroid_content_SharedPreferences_);
			// Reused after the first request.
			return cb_readFromSharedPreferences_Landroid_content_SharedPreferences_;
		}

		/// <summary>
		/// native_p0 is the SharedPreferences handle that Java passed in.
		/// </summary>
		static void n_ReadFromSharedPreferences_Landroid_content_SharedPreferences_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			// Wraps this without taking over Java's reference.
			global::Com.Valsalin.Valsalincore.Domain.BookmarkBase __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The argument is exposed through the ISharedPreferences interface. It also uses
			// DoNotTransfer, because the Java caller still owns that reference.
			global::Android.Content.ISharedPreferences p0 = global::Java.Lang.Object.GetObject<global::Android.Content.ISharedPreferences> (native_p0, JniHandleOwnership.DoNotTransfer);
			// Virtual call, so a managed override receives the preferences.
			__this.ReadFromSharedPreferences (p0);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase']/method[@name='readFromSharedPreferences' and count(parameter)=1 and parameter[1][@type='android.content.SharedPreferences']]"
		[global::Android.Runtime.Register ("readFromSharedPreferences", "(Landroid/content/SharedPreferences;)V", "GetReadFromSharedPreferences_Landroid_content_SharedPreferences_Handler")]
		public unsafe virtual void ReadFromSharedPreferences (global::Android.Content.ISharedPreferences p0)
		{
			// "(Landroid/content/SharedPreferences;)V" means one object parameter and a void
			// result. The ID is looked up only once.
			if (id_readFromSharedPreferences_Landroid_content_SharedPreferences_ == IntPtr.Zero)
				id_readFromSharedPreferences_Landroid_content_SharedPreferences_ = JNIEnv.GetMethodID (class_ref, "readFromSharedPreferences", "(Landroid/content/SharedPreferences;)V");
			// A one-slot argument array on the stack. It only has to outlive the call below, which
			// runs to completion before this method returns.
			JValue *__args = stackalloc JValue [1];
			// JValue holds p0's JNI handle, so Java receives the same Java object that backs the
			// managed wrapper.
			__args [0] = new JValue (p0);
			// The same dispatch rule as the getters, with no result to wrap.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_readFromSharedPreferences_Landroid_content_SharedPreferences_, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "readFromSharedPreferences", "(Landroid/content/SharedPreferences;)V"), __args);
		}

		/// <summary>
		/// Cached delegate for the setAdvancedSettings callback.
		/// </summary>
		static Delegate cb_setAdvancedSettings_Lcom_valsalin_valsalincore_domain_BookmarkBase_AdvancedSettings_;
		/// <summary>
		/// Named in the Register attribute on SetAdvancedSettings.
		/// </summary>
		static Delegate GetSetAdvancedSettings_Lcom_valsalin_valsalincore_domain_BookmarkBase_AdvancedSettings_Handler ()
		{
			// An Action, because the setter returns void and takes one object handle.
			if (cb_setAdvancedSettings_Lcom_valsalin_valsalincore_domain_BookmarkBase_AdvancedSettings_ == null)
				cb_setAdvancedSettings_Lcom_valsalin_valsalincore_domain_BookmarkBase_AdvancedSettings_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetAdvancedSettings_Lcom_valsalin_valsalincore_domain_BookmarkBase_AdvancedSettings_);
			// The cached delegate is returned.
			return cb_setAdvancedSettings_Lcom_valsalin_valsalincore_domain_BookmarkBase_AdvancedSettings_;
		}

		/// <summary>
		/// native_p0 is the AdvancedSettings handle that Java passed in.
		/// </summary>
		static void n_SetAdvancedSettings_Lcom_valsalin_valsalincore_domain_BookmarkBase_AdvancedSettings_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			// Wraps the Java object without ownership transfer.
			global::Com.Valsalin.Valsalincore.Domain.BookmarkBase __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The argument is wrapped as the managed AdvancedSettings type, and Java still owns
			// the reference.
			global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings p0 = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings> (native_p0, JniHandleOwnership.DoNotTransfer);
			// Virtual call, so a managed override sees the new settings first.
			__this.SetAdvancedSettings (p0);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase']/method[@name='setAdvancedSettings' and count(parameter)=1 and parameter[1][@type='com.valsalin.valsalincore.domain.BookmarkBase.AdvancedSettings']]"
		[global::Android.Runtime.Register ("setAdvancedSettings", "(Lcom/valsalin/valsalincore/domain/BookmarkBase$AdvancedSettings;)V", "GetSetAdvancedSettings_Lcom_valsalin_valsalincore_domain_BookmarkBase_AdvancedSettings_Handler")]
		public unsafe virtual void SetAdvancedSettings (global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings p0)
		{
			// The ID is cached for the signature that takes BookmarkBase$AdvancedSettings and
			// returns void.
			if (id_setAdvancedSettings_Lcom_valsalin_valsalincore_domain_BookmarkBase_AdvancedSettings_ == IntPtr.Zero)
				id_setAdvancedSettings_Lcom_valsalin_valsalincore_domain_BookmarkBase_AdvancedSettings_ = JNIEnv.GetMethodID (class_ref, "setAdvancedSettings", "(Lcom/valsalin/valsalincore/domain/BookmarkBase$AdvancedSettings;)V");
			// Stack storage for the single argument passed to Java.
			JValue *__args = stackalloc JValue [1];
			// The wrapper's handle fills the argument slot.
			__args [0] = new JValue (p0);
			// A virtual call for exactly this type. A subclass gets the Java base implementation
			// through the nonvirtual call.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_setAdvancedSettings_Lcom_valsalin_valsalincore_domain_BookmarkBase_AdvancedSettings_, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setAdvancedSettings", "(Lcom/valsalin/valsalincore/domain/BookmarkBase$AdvancedSettings;)V"), __args);
		}

		/// <summary>
		/// Cached delegate for the setDebugSettings callback.
		/// </summary>
		static Delegate cb_setDebugSettings_Lcom_valsalin_valsalincore_domain_BookmarkBase_DebugSettings_;
		/// <summary>
		/// Named in the Register attribute on SetDebugSettings.
		/// </summary>
		static Delegate GetSetDebugSettings_Lcom_valsalin_valsalincore_domain_BookmarkBase_DebugSettings_Handler ()
		{
			// Built once, with the (env, this, arg) void shape.
			if (cb_setDebugSettings_Lcom_valsalin_valsalincore_domain_BookmarkBase_DebugSettings_ == null)
				cb_setDebugSettings_Lcom_valsalin_valsalincore_domain_BookmarkBase_DebugSettings_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetDebugSettings_Lcom_valsalin_valsalincore_domain_BookmarkBase_DebugSettings_);
			// Reused after the first request.
			return cb_setDebugSettings_Lcom_valsalin_valsalincore_domain_BookmarkBase_DebugSettings_;
		}

		/// <summary>
		/// Entry point for Java's setDebugSettings.
		/// </summary>
		static void n_SetDebugSettings_Lcom_valsalin_valsalincore_domain_BookmarkBase_DebugSettings_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			// The handle for this is wrapped with DoNotTransfer.
			global::Com.Valsalin.Valsalincore.Domain.BookmarkBase __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The argument handle is wrapped as DebugSettings, and Java keeps ownership of it.
			global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.DebugSettings p0 = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.DebugSettings> (native_p0, JniHandleOwnership.DoNotTransfer);
			// Forwards to the virtual setter.
			__this.SetDebugSettings (p0);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase']/method[@name='setDebugSettings' and count(parameter)=1 and parameter[1][@type='com.valsalin.valsalincore.domain.BookmarkBase.DebugSettings']]"
		[global::Android.Runtime.Register ("setDebugSettings", "(Lcom/valsalin/valsalincore/domain/BookmarkBase$DebugSettings;)V", "GetSetDebugSettings_Lcom_valsalin_valsalincore_domain_BookmarkBase_DebugSettings_Handler")]
		public unsafe virtual void SetDebugSettings (global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.DebugSettings p0)
		{
			// The ID is looked up once for this setter's signature.
			if (id_setDebugSettings_Lcom_valsalin_valsalincore_domain_BookmarkBase_DebugSettings_ == IntPtr.Zero)
				id_setDebugSettings_Lcom_valsalin_valsalincore_domain_BookmarkBase_DebugSettings_ = JNIEnv.GetMethodID (class_ref, "setDebugSettings", "(Lcom/valsalin/valsalincore/domain/BookmarkBase$DebugSettings;)V");
			// One stack slot for the argument.
			JValue *__args = stackalloc JValue [1];
			// Stores the DebugSettings handle for JNI.
			__args [0] = new JValue (p0);
			// The usual split between a virtual call and a nonvirtual call on ThresholdClass.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_setDebugSettings_Lcom_valsalin_valsalincore_domain_BookmarkBase_DebugSettings_, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setDebugSettings", "(Lcom/valsalin/valsalincore/domain/BookmarkBase$DebugSettings;)V"), __args);
		}

		/// <summary>
		/// Cached delegate for the setPerformanceFlags callback.
		/// </summary>
		static Delegate cb_setPerformanceFlags_Lcom_valsalin_valsalincore_domain_BookmarkBase_PerformanceFlags_;
		/// <summary>
		/// Named in the Register attribute on SetPerformanceFlags.
		/// </summary>
		static Delegate GetSetPerformanceFlags_Lcom_valsalin_valsalincore_domain_BookmarkBase_PerformanceFlags_Handler ()
		{
			// Built on the first request only.
			if (cb_setPerformanceFlags_Lcom_valsalin_valsalincore_domain_BookmarkBase_PerformanceFlags_ == null)
				cb_setPerformanceFlags_Lcom_valsalin_valsalincore_domain_BookmarkBase_PerformanceFlags_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetPerformanceFlags_Lcom_valsalin_valsalincore_domain_BookmarkBase_PerformanceFlags_);
			// The cached delegate is returned.
			return cb_setPerformanceFlags_Lcom_valsalin_valsalincore_domain_BookmarkBase_PerformanceFlags_;
		}

		/// <summary>
		/// Entry point for Java's setPerformanceFlags.
		/// </summary>
		static void n_SetPerformanceFlags_Lcom_valsalin_valsalincore_domain_BookmarkBase_PerformanceFlags_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			// Java's reference to this is not taken over.
			global::Com.Valsalin.Valsalincore.Domain.BookmarkBase __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The argument is wrapped as the PerformanceFlags object type.
			global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.PerformanceFlags p0 = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.PerformanceFlags> (native_p0, JniHandleOwnership.DoNotTransfer);
			// Virtual call into managed code.
			__this.SetPerformanceFlags (p0);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase']/method[@name='setPerformanceFlags' and count(parameter)=1 and parameter[1][@type='com.valsalin.valsalincore.domain.BookmarkBase.PerformanceFlags']]"
		[global::Android.Runtime.Register ("setPerformanceFlags", "(Lcom/valsalin/valsalincore/domain/BookmarkBase$PerformanceFlags;)V", "GetSetPerformanceFlags_Lcom_valsalin_valsalincore_domain_BookmarkBase_PerformanceFlags_Handler")]
		public unsafe virtual void SetPerformanceFlags (global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.PerformanceFlags p0)
		{
			// The ID is cached for the signature that takes BookmarkBase$PerformanceFlags.
			if (id_setPerformanceFlags_Lcom_valsalin_valsalincore_domain_BookmarkBase_PerformanceFlags_ == IntPtr.Zero)
				id_setPerformanceFlags_Lcom_valsalin_valsalincore_domain_BookmarkBase_PerformanceFlags_ = JNIEnv.GetMethodID (class_ref, "setPerformanceFlags", "(Lcom/valsalin/valsalincore/domain/BookmarkBase$PerformanceFlags;)V");
			// Stack storage for the single argument.
			JValue *__args = stackalloc JValue [1];
			// The argument slot holds the PerformanceFlags handle.
			__args [0] = new JValue (p0);
			// Subclasses reach the Java implementation through the nonvirtual branch.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_setPerformanceFlags_Lcom_valsalin_valsalincore_domain_BookmarkBase_PerformanceFlags_, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setPerformanceFlags", "(Lcom/valsalin/valsalincore/domain/BookmarkBase$PerformanceFlags;)V"), __args);
		}

		/// <summary>
		/// Cached delegate for the setScreenSettings callback.
		/// </summary>
		static Delegate cb_setScreenSettings_Lcom_valsalin_valsalincore_domain_BookmarkBase_ScreenSettings_;
		/// <summary>
		/// Named in the Register attribute on SetScreenSettings.
		/// </summary>
		static Delegate GetSetScreenSettings_Lcom_valsalin_valsalincore_domain_BookmarkBase_ScreenSettings_Handler ()
		{
			// Built once, with the void setter shape.
			if (cb_setScreenSettings_Lcom_valsalin_valsalincore_domain_BookmarkBase_ScreenSettings_ == null)
				cb_setScreenSettings_Lcom_valsalin_valsalincore_domain_BookmarkBase_ScreenSettings_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetScreenSettings_Lcom_valsalin_valsalincore_domain_BookmarkBase_ScreenSettings_);
			// Reused after the first request.
			return cb_setScreenSettings_Lcom_valsalin_valsalincore_domain_BookmarkBase_ScreenSettings_;
		}

		/// <summary>
		/// Entry point for Java's setScreenSettings.
		/// </summary>
		static void n_SetScreenSettings_Lcom_valsalin_valsalincore_domain_BookmarkBase_ScreenSettings_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			// The handle for this is wrapped without ownership transfer.
			global::Com.Valsalin.Valsalincore.Domain.BookmarkBase __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The ScreenSettings argument is wrapped, and Java still owns it.
			global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.ScreenSettings p0 = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.ScreenSettings> (native_p0, JniHandleOwnership.DoNotTransfer);
			// Forwards to the virtual setter.
			__this.SetScreenSettings (p0);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase']/method[@name='setScreenSettings' and count(parameter)=1 and parameter[1][@type='com.valsalin.valsalincore.domain.BookmarkBase.ScreenSettings']]"
		[global::Android.Runtime.Register ("setScreenSettings", "(Lcom/valsalin/valsalincore/domain/BookmarkBase$ScreenSettings;)V", "GetSetScreenSettings_Lcom_valsalin_valsalincore_domain_BookmarkBase_ScreenSettings_Handler")]
		public unsafe virtual void SetScreenSettings (global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.ScreenSettings p0)
		{
			// The ID is looked up once for this setter's signature.
			if (id_setScreenSettings_Lcom_valsalin_valsalincore_domain_BookmarkBase_ScreenSettings_ == IntPtr.Zero)
				id_setScreenSettings_Lcom_valsalin_valsalincore_domain_BookmarkBase_ScreenSettings_ = JNIEnv.GetMethodID (class_ref, "setScreenSettings", "(Lcom/valsalin/valsalincore/domain/BookmarkBase$ScreenSettings;)V");
			// A one-slot argument array on the stack.
			JValue *__args = stackalloc JValue [1];
			// Holds the ScreenSettings handle.
			__args [0] = new JValue (p0);
			// The same dispatch rule as the other setters.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_setScreenSettings_Lcom_valsalin_valsalincore_domain_BookmarkBase_ScreenSettings_, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setScreenSettings", "(Lcom/valsalin/valsalincore/domain/BookmarkBase$ScreenSettings;)V"), __args);
		}

		/// <summary>
		/// Cached delegate for writeToParcel. Its Action has an extra int for the write flags.
		/// </summary>
		static Delegate cb_writeToParcel_Landroid_os_Parcel_I;
		/// <summary>
		/// Named in the Register attribute on WriteToParcel.
		/// </summary>
		static Delegate GetWriteToParcel_Landroid_os_Parcel_IHandler ()
		{
			// The delegate shape (env, this, parcel, int) matches "(Landroid/os/Parcel;I)V".
			if (cb_writeToParcel_Landroid_os_Parcel_I == null)
				cb_writeToParcel_Landroid_os_Parcel_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, int>) n_WriteToParcel_Landroid_os_Parcel_I);
			// The cached delegate is returned.
			return cb_writeToParcel_Landroid_os_Parcel_I;
		}

		/// <summary>
		/// native_p1 carries the flags as a raw int, exactly as Java passed them.
		/// </summary>
		static void n_WriteToParcel_Landroid_os_Parcel_I (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int native_p1)
		{
			// Wraps this without taking over Java's reference.
			global::Com.Valsalin.Valsalincore.Domain.BookmarkBase __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The Parcel is wrapped with DoNotTransfer, because Java owns it for the whole write.
			global::Android.OS.Parcel p0 = global::Java.Lang.Object.GetObject<global::Android.OS.Parcel> (native_p0, JniHandleOwnership.DoNotTransfer);
			// A C# enum cast does not check the value, so any bits pass through unchanged. For
			// example, Java's 1 becomes ParcelableWriteFlags.ReturnValue.
			global::Android.OS.ParcelableWriteFlags p1 = (global::Android.OS.ParcelableWriteFlags) native_p1;
			// A virtual call lets a managed override write its own fields.
			__this.WriteToParcel (p0, p1);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase']/method[@name='writeToParcel' and count(parameter)=2 and parameter[1][@type='android.os.Parcel'] and parameter[2][@type='int']]"
		[global::Android.Runtime.Register ("writeToParcel", "(Landroid/os/Parcel;I)V", "GetWriteToParcel_Landroid_os_Parcel_IHandler")]
		public unsafe virtual void WriteToParcel (global::Android.OS.Parcel p0, [global::Android.Runtime.GeneratedEnum] global::Android.OS.ParcelableWriteFlags p1)
		{
			// The ID is cached for "(Landroid/os/Parcel;I)V": a Parcel, an int, and no result.
			if (id_writeToParcel_Landroid_os_Parcel_I == IntPtr.Zero)
				id_writeToParcel_Landroid_os_Parcel_I = JNIEnv.GetMethodID (class_ref, "writeToParcel", "(Landroid/os/Parcel;I)V");
			// Two slots, filled in the order the JNI signature lists them: the parcel first, then
			// the flags.
			JValue *__args = stackalloc JValue [2];
			__args [0] = new JValue (p0);
			__args [1] = new JValue ((int) p1);
			// A virtual call for exactly this type, and a nonvirtual call on ThresholdClass for
			// subclasses, so an overriding WriteToParcel can call base.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_writeToParcel_Landroid_os_Parcel_I, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "writeToParcel", "(Landroid/os/Parcel;I)V"), __args);
		}

		/// <summary>
		/// Cached delegate for the writeToSharedPreferences callback.
		/// </summary>
		static Delegate cb_writeToSharedPreferences_Landroid_content_SharedPreferences_;
		/// <summary>
		/// Named in the Register attribute on WriteToSharedPreferences.
		/// </summary>
		static Delegate GetWriteToSharedPreferences_Landroid_content_SharedPreferences_Handler ()
		{
			// Built once, as a void Action over (env, this, preferences).
			if (cb_writeToSharedPreferences_Landroid_content_SharedPreferences_ == null)
				cb_writeToSharedPreferences_Landroid_content_SharedPreferences_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_WriteToSharedPreferences_Landroid_content_SharedPreferences_);
			// Reused after the first request.
			return cb_writeToSharedPreferences_Landroid_content_SharedPreferences_;
		}

		/// <summary>
		/// Entry point for Java's writeToSharedPreferences.
		/// </summary>
		static void n_WriteToSharedPreferences_Landroid_content_SharedPreferences_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			// Java keeps ownership of this handle.
			global::Com.Valsalin.Valsalincore.Domain.BookmarkBase __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The preferences handle is wrapped through ISharedPreferences without ownership
			// transfer.
			global::Android.Content.ISharedPreferences p0 = global::Java.Lang.Object.GetObject<global::Android.Content.ISharedPreferences> (native_p0, JniHandleOwnership.DoNotTransfer);
			// Virtual call, so a managed override runs.
			__this.WriteToSharedPreferences (p0);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase']/method[@name='writeToSharedPreferences' and count(parameter)=1 and parameter[1][@type='android.content.SharedPreferences']]"
		[global::Android.Runtime.Register ("writeToSharedPreferences", "(Landroid/content/SharedPreferences;)V", "GetWriteToSharedPreferences_Landroid_content_SharedPreferences_Handler")]
		public unsafe virtual void WriteToSharedPreferences (global::Android.Content.ISharedPreferences p0)
		{
			// The ID is looked up once, with the same parameter signature as
			// readFromSharedPreferences.
			if (id_writeToSharedPreferences_Landroid_content_SharedPreferences_ == IntPtr.Zero)
				id_writeToSharedPreferences_Landroid_content_SharedPreferences_ = JNIEnv.GetMethodID (class_ref, "writeToSharedPreferences", "(Landroid/content/SharedPreferences;)V");
			// Stack storage for the single preferences argument.
			JValue *__args = stackalloc JValue [1];
			// Passes the JNI handle behind the ISharedPreferences wrapper.
			__args [0] = new JValue (p0);
			// The same virtual or nonvirtual dispatch as ReadFromSharedPreferences.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_writeToSharedPreferences_Landroid_content_SharedPreferences_, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "writeToSharedPreferences", "(Landroid/content/SharedPreferences;)V"), __args);
		}

	}
}
