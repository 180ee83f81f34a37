// Stand-in for the Plugin.FirebasePushNotification package (not served): the push service.
// It keeps the subscribed topics; OpenNotification (the text screen's `notify`, or a test)
// raises OnNotificationOpened with the notification's data, as tapping a push would.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Plugin.FirebasePushNotification
{
    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public string Token { get; set; }
    }

    public class FirebasePushNotificationDataEventArgs : EventArgs
    {
        public IDictionary<string, object> Data { get; set; }
    }

    public class FirebasePushNotificationResponseEventArgs : EventArgs
    {
        public IDictionary<string, object> Data { get; set; }
    }

    public class CrossFirebasePushNotification
    {
        public static CrossFirebasePushNotification Current { get; } = new CrossFirebasePushNotification();

        readonly SortedSet<string> topics = new SortedSet<string>();

        public event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh;
        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;
        public event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationOpened;

        public string Token { get; private set; }

        public string[] SubscribedTopics
        {
            get { lock (topics) return new List<string>(topics).ToArray(); }
        }

        public void RegisterForPushNotifications()
        {
            // The token is a new random value raised at once, whereas the real plugin gets it from
            // Firebase, later, through OnTokenRefresh.
            Token = Guid.NewGuid().ToString("N");
            OnTokenRefresh?.Invoke(this, new FirebasePushNotificationTokenEventArgs { Token = Token });
        }

        public void Subscribe(string topic)
        {
            // Topics are only kept in this set; the real plugin subscribes the device at Firebase.
            lock (topics) topics.Add(topic);
        }

        public void Subscribe(string[] topics)
        {
            foreach (var topic in topics) Subscribe(topic);
        }

        public void Unsubscribe(string topic)
        {
            lock (topics) topics.Remove(topic);
        }

        public Task SubscribeAsync(string topic)
        {
            Subscribe(topic);
            return Task.CompletedTask;
        }

        public Task UnsubscribeAsync(string topic)
        {
            Unsubscribe(topic);
            return Task.CompletedTask;
        }

        /// <summary>Another device: no topic subscribed, nobody listening.</summary>
        public void Reset()
        {
            lock (topics) topics.Clear();
            OnTokenRefresh = null;
            OnNotificationReceived = null;
            OnNotificationOpened = null;
        }

        /// <summary>A push with this data arrives and the user opens it.</summary>
        public void OpenNotification(IDictionary<string, object> data)
        {
            OnNotificationReceived?.Invoke(this, new FirebasePushNotificationDataEventArgs { Data = data });
            OnNotificationOpened?.Invoke(this, new FirebasePushNotificationResponseEventArgs { Data = data });
        }
    }
}
