// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
using System;
using Android.Runtime.JavaSide;

namespace Android.Runtime
{
    // The JNI entry points, answered by the in-process Java side (JavaVM).
    public static unsafe class JNIEnv
    {
        public static IntPtr FindClass(string classname)
        {
            return JavaVM.FindClass(classname).Handle;
        }

        public static IntPtr FindClass(string classname, ref IntPtr cachedJniClassHandle)
        {
            if (cachedJniClassHandle == IntPtr.Zero)
            {
                cachedJniClassHandle = FindClass(classname);
            }
            return cachedJniClassHandle;
        }

        public static IntPtr GetMethodID(IntPtr kls, string name, string signature) => JavaVM.MemberId(kls, name, signature);

        public static IntPtr GetStaticMethodID(IntPtr kls, string name, string signature) => JavaVM.MemberId(kls, name, signature);

        public static IntPtr GetFieldID(IntPtr kls, string name, string signature) => JavaVM.MemberId(kls, name, signature);

        public static IntPtr GetStaticFieldID(IntPtr kls, string name, string signature) => JavaVM.MemberId(kls, name, signature);

        public static IntPtr GetObjectField(IntPtr jobject, IntPtr jfieldID) => JavaVM.GetField(jobject, jfieldID);

        public static IntPtr GetStaticObjectField(IntPtr jclass, IntPtr jfieldID) => JavaVM.GetField(jclass, jfieldID);

        public static void SetField(IntPtr jobject, IntPtr jfieldID, IntPtr val) => JavaVM.SetField(jobject, jfieldID, val);

        public static void CallVoidMethod(IntPtr jobject, IntPtr jmethod) => JavaVM.Call(jobject, jmethod, null);

        public static void CallVoidMethod(IntPtr jobject, IntPtr jmethod, JValue* parms) => JavaVM.Call(jobject, jmethod, parms);

        public static bool CallBooleanMethod(IntPtr jobject, IntPtr jmethod) => (bool)JavaVM.Call(jobject, jmethod, null);

        public static bool CallBooleanMethod(IntPtr jobject, IntPtr jmethod, JValue* parms) => (bool)JavaVM.Call(jobject, jmethod, parms);

        public static int CallIntMethod(IntPtr jobject, IntPtr jmethod) => (int)JavaVM.Call(jobject, jmethod, null);

        public static int CallIntMethod(IntPtr jobject, IntPtr jmethod, JValue* parms) => (int)JavaVM.Call(jobject, jmethod, parms);

        public static float CallFloatMethod(IntPtr jobject, IntPtr jmethod) => (float)JavaVM.Call(jobject, jmethod, null);

        public static IntPtr CallObjectMethod(IntPtr jobject, IntPtr jmethod) => JavaVM.ToHandle(JavaVM.Call(jobject, jmethod, null));

        public static IntPtr CallObjectMethod(IntPtr jobject, IntPtr jmethod, JValue* parms) => JavaVM.ToHandle(JavaVM.Call(jobject, jmethod, parms));

        public static void CallNonvirtualVoidMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod) => CallVoidMethod(jobject, jmethod);

        public static void CallNonvirtualVoidMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, JValue* parms) => CallVoidMethod(jobject, jmethod, parms);

        public static bool CallNonvirtualBooleanMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod) => CallBooleanMethod(jobject, jmethod);

        public static bool CallNonvirtualBooleanMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, JValue* parms) => CallBooleanMethod(jobject, jmethod, parms);

        public static int CallNonvirtualIntMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod) => CallIntMethod(jobject, jmethod);

        public static int CallNonvirtualIntMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, JValue* parms) => CallIntMethod(jobject, jmethod, parms);

        public static float CallNonvirtualFloatMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod) => CallFloatMethod(jobject, jmethod);

        public static IntPtr CallNonvirtualObjectMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod) => CallObjectMethod(jobject, jmethod);

        public static IntPtr CallNonvirtualObjectMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, JValue* parms) => CallObjectMethod(jobject, jmethod, parms);

        public static void CallStaticVoidMethod(IntPtr jclass, IntPtr jmethod) => JavaVM.Call(jclass, jmethod, null);

        public static void CallStaticVoidMethod(IntPtr jclass, IntPtr jmethod, JValue* parms) => JavaVM.Call(jclass, jmethod, parms);

        public static void CallStaticVoidMethod(IntPtr jclass, IntPtr jmethod, params JValue[] parms)
        {
            fixed (JValue* p = parms)
            {
                JavaVM.Call(jclass, jmethod, p);
            }
        }

        public static bool CallStaticBooleanMethod(IntPtr jclass, IntPtr jmethod) => (bool)JavaVM.Call(jclass, jmethod, null);

        public static int CallStaticIntMethod(IntPtr jclass, IntPtr jmethod) => (int)JavaVM.Call(jclass, jmethod, null);

        public static IntPtr StartCreateInstance(Type type, string jniCtorSignature) => JavaVM.Allocate(GetJniName(type));

        public static IntPtr StartCreateInstance(Type type, string jniCtorSignature, JValue* parms) => JavaVM.Allocate(GetJniName(type));

        public static IntPtr StartCreateInstance(string jniClassName, string jniCtorSignature) => JavaVM.Allocate(jniClassName);

        public static IntPtr StartCreateInstance(IntPtr jclass, IntPtr constructorId) => JavaVM.Allocate(JavaVM.ClassName(jclass));

        public static IntPtr StartCreateInstance(IntPtr jclass, IntPtr constructorId, JValue* constructorParameters) => JavaVM.Allocate(JavaVM.ClassName(jclass));

        public static void FinishCreateInstance(IntPtr instance, string jniCtorSignature) => JavaVM.Construct(instance, jniCtorSignature, null);

        public static void FinishCreateInstance(IntPtr instance, string jniCtorSignature, JValue* parms) => JavaVM.Construct(instance, jniCtorSignature, parms);

        public static void FinishCreateInstance(IntPtr instance, IntPtr jclass, IntPtr constructorId) => JavaVM.Construct(instance, JavaVM.Member(constructorId).Signature, null);

        public static void FinishCreateInstance(IntPtr instance, IntPtr jclass, IntPtr constructorId, JValue* parms) => JavaVM.Construct(instance, JavaVM.Member(constructorId).Signature, parms);

        public static IntPtr ToLocalJniHandle(IJavaObject value) => value == null ? IntPtr.Zero : value.Handle;

        public static string GetString(IntPtr value, JniHandleOwnership transfer) => JavaVM.FromHandle(value) as string;

        public static IntPtr NewString(string text) => JavaVM.ToHandle(text);

        public static void DeleteLocalRef(IntPtr handle)
        {
        }

        public static void DeleteGlobalRef(IntPtr handle)
        {
        }

        public static IntPtr NewGlobalRef(IntPtr handle) => handle;

        public static IntPtr GetObjectClass(IntPtr jobject) => JavaVM.FindClass(JavaVM.Get(jobject).ClassName).Handle;

        public static string GetClassNameFromInstance(IntPtr jobject) => JavaVM.Get(jobject).ClassName;

        public static bool IsInstanceOf(IntPtr jobject, IntPtr jclass) => JavaVM.Get(jobject)?.ClassName == JavaVM.ClassName(jclass);

        public static string GetJniName(Type type) => JavaVM.JniName(type);
    }
}
