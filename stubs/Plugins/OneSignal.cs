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
		public string googleProjectNumber;
		public NotificationOpened notificationOpenedDelegate;

		public UnityBuilder HandleNotificationOpened(NotificationOpened inNotificationOpenedDelegate)
		{
			notificationOpenedDelegate = inNotificationOpenedDelegate;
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
		builder.googleProjectNumber = googleProjectNumber;
		return builder;
	}
}
