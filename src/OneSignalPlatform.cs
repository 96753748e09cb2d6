/*
 * Push notification platform contract: log levels, registration, sending, fetching and deleting
 * tags, pause forwarding, id requests and raising the received-notification event; every method
 * returns void.
 */
using System.Collections.Generic;

public interface OneSignalPlatform
{
		void SetLogLevel (OneSignal.LOG_LEVEL logLevel, OneSignal.LOG_LEVEL visualLevel);
		void RegisterForPushNotifications ();
		void SendTag (string tagName, string tagValue);
		void SendTags (IDictionary<string, string> tags);
		void GetTags ();
		void DeleteTag (string key);
		void DeleteTags (IList<string> keys);
		void OnApplicationPause (bool paused);
		void IdsAvailable ();
		void FireNotificationReceivedEvent (string jsonString, OneSignal.NotificationReceived notificationReceived);
}
