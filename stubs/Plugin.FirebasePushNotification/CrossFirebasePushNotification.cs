// Stand-in for the Plugin.FirebasePushNotification package (push messaging service): registering issues
// a new token and raises OnTokenRefresh; topics are kept in memory. Stand-in-only member: the public
// ReceiveNotification, for a caller playing the device (launcher, test) to deliver a push, as nothing
// else here can raise OnNotificationReceived. OnNotificationError is never raised.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Plugin.FirebasePushNotification
{
    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public FirebasePushNotificationTokenEventArgs(string token)
        {
            Token = token;
        }

        public string Token { get; }
    }

    public class FirebasePushNotificationDataEventArgs : EventArgs
    {
        public FirebasePushNotificationDataEventArgs(IDictionary<string, object> data)
        {
            Data = data;
        }

        public IDictionary<string, object> Data { get; }
    }

    public class FirebasePushNotificationErrorEventArgs : EventArgs
    {
        public FirebasePushNotificationErrorEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }

    public interface IFirebasePushNotification
    {
        string[] SubscribedTopics { get; }

        event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh;

        event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;

        event EventHandler<FirebasePushNotificationErrorEventArgs> OnNotificationError;

        Task RegisterForPushNotifications();

        void Subscribe(string topic);
    }

    public static class CrossFirebasePushNotification
    {
        private static readonly Lazy<FirebasePushNotificationImplementation> _current = new Lazy<FirebasePushNotificationImplementation>(() => new FirebasePushNotificationImplementation());

        public static IFirebasePushNotification Current => _current.Value;
    }

    public class FirebasePushNotificationImplementation : IFirebasePushNotification
    {
        private readonly List<string> _topics = new List<string>();

        /// <summary>
        /// Token issued by the last registration.
        /// </summary>
        public string Token { get; private set; }

        public string[] SubscribedTopics
        {
            get
            {
                lock (_topics)
                {
                    return _topics.ToArray();
                }
            }
        }

        public event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh;

        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;

        public event EventHandler<FirebasePushNotificationErrorEventArgs> OnNotificationError;

        /// <summary>
        /// Issues a new token for this device and raises OnTokenRefresh.
        /// </summary>
        public Task RegisterForPushNotifications()
        {
            Token = Guid.NewGuid().ToString("N");
            OnTokenRefresh?.Invoke(this, new FirebasePushNotificationTokenEventArgs(Token));
            return Task.CompletedTask;
        }

        public void Subscribe(string topic)
        {
            lock (_topics)
            {
                if (!_topics.Contains(topic))
                {
                    _topics.Add(topic);
                }
            }
        }

        /// <summary>
        /// Stand-in only: delivers a push with the given data, as the device would on receiving one.
        /// </summary>
        public void ReceiveNotification(IDictionary<string, object> data)
        {
            OnNotificationReceived?.Invoke(this, new FirebasePushNotificationDataEventArgs(data));
        }
    }
}
