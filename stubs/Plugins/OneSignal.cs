// Plain stand-in for the OneSignal push-notification plug-in: StartInit(...).HandleNotificationOpened(...).EndInit()
// logs the set-up; no notification ever arrives.
using UnityEngine;

public class OSNotificationOpenedResult
{
}

public static class OneSignal
{
	public delegate void NotificationOpened(OSNotificationOpenedResult result);

	public class UnityBuilder
	{
		public string appID;

		/// <summary>No notification ever arrives, so the handler is never called.</summary>
		public UnityBuilder HandleNotificationOpened(NotificationOpened inNotificationOpenedDelegate)
		{
			return this;
		}

		public void EndInit()
		{
			Debug.Log("OneSignal: initialized for app " + appID);
		}
	}

	public static UnityBuilder StartInit(string appID, string googleProjectNumber)
	{
		UnityBuilder builder = new UnityBuilder();
		builder.appID = appID;
		return builder;
	}
}
