// Plain stand-in for part of the Unity engine: the Java bridge (AndroidJNI, AndroidJNIHelper,
// AndroidJavaObject, AndroidJavaClass, jvalue). There is no Java VM here, so every call throws,
// as it does off an Android device.
using System;

namespace UnityEngine
{
#pragma warning disable CS8981 // Unity's own lower-case name
	public struct jvalue
	{
		public IntPtr l;
	}
#pragma warning restore CS8981

	static class NoJavaVM
	{
		internal static Exception Error() { return new Exception("JNI: no Java VM (not running on an Android device)"); }
	}

	public static class AndroidJNI
	{
		public static IntPtr FindClass(string name) { throw NoJavaVM.Error(); }
		public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { throw NoJavaVM.Error(); }
		public static string CallStringMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { throw NoJavaVM.Error(); }
	}

	public static class AndroidJNIHelper
	{
		public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature) { throw NoJavaVM.Error(); }
	}

	public class AndroidJavaObject : IDisposable
	{
		protected AndroidJavaObject() { throw NoJavaVM.Error(); }

		public IntPtr GetRawObject() { throw NoJavaVM.Error(); }
		public T GetStatic<T>(string fieldName) { throw NoJavaVM.Error(); }
		public T Call<T>(string methodName, params object[] args) { throw NoJavaVM.Error(); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { }
	}
}
