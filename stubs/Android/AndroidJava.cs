// Stands in for Unity's Android bridge (AndroidJavaClass, AndroidJavaObject): there is no device or Java
// here, so a static call is not run; it is reported instead (the notification the game asks for: title,
// message and delay, which the game gives in milliseconds).
namespace UnityEngine
{
	public class AndroidJavaObject
	{
		internal readonly string javaName;

		internal AndroidJavaObject(string javaName)
		{
			this.javaName = javaName;
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}

		/// <summary>A Java object field comes back as a handle named after the field.</summary>
		public T GetStatic<T>(string fieldName)
		{
			if (typeof(T) == typeof(AndroidJavaObject))
				return (T)(object)new AndroidJavaObject(javaName + "." + fieldName);
			return default(T);
		}

		public void CallStatic(string methodName, params object[] args)
		{
			if (methodName == "FireNotification" && args.Length > 3)
				EngineHost.Report("Notification (not fired, no device): \"" + args[1] + "\" - \"" + args[2] + "\" in " + System.TimeSpan.FromMilliseconds(System.Convert.ToDouble(args[3])).TotalHours + " h");
			else
				EngineHost.Report("Android: " + javaName + "." + methodName + " not run (no device)");
		}
	}
}
