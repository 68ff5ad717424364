/*
 * Injectable IMessagingService that forwards every subscribe, unsubscribe and send call unchanged
 * to the static Xamarin.Forms MessagingCenter.
 */
using System;
using Xamarin.Forms;

namespace Velvivio.Toolkit.Messaging {
    public class MessagingService : IMessagingService {
        /// <summary>
        /// A non-null source limits delivery to messages sent by that object; null accepts any
        /// sender of type TSender.
        /// </summary>
        public void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class {
            MessagingCenter.Subscribe(subscriber, message, callback, source);
        }

        public void Subscribe<TSender, TArg>(object subscriber, string message, Action<TSender, TArg> callback, TSender source = null) where TSender : class {
            MessagingCenter.Subscribe(subscriber, message, callback, source);
        }

        public void Unsubscribe<TSender>(object subscriber, string message) where TSender : class {
            MessagingCenter.Unsubscribe<TSender>(subscriber, message);
        }

        /// <summary>
        /// TSender and TArg must match those used to subscribe, otherwise MessagingCenter finds no
        /// subscription to remove.
        /// </summary>
        public void Unsubscribe<TSender, TArg>(object subscriber, string message) where TSender : class {
            MessagingCenter.Unsubscribe<TSender, TArg>(subscriber, message);
        }

        public void Send<TSender>(TSender sender, string message) where TSender : class {
            MessagingCenter.Send(sender, message);
        }

        public void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class {
            MessagingCenter.Send(sender, message, args);
        }
    }
}
