using System;

namespace Velvivio.Toolkit.Messaging
{
    /// <summary>
    /// In-app publish and subscribe, keyed by message name and by sender and argument types. A
    /// subscription is found again only with the same type arguments.
    /// </summary>
    public interface IMessagingService
    {
        /// <summary>
        /// A null source accepts messages from any sender of type TSender.
        /// </summary>
        void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class;

        void Subscribe<TSender, TArg>(object subscriber, string message, Action<TSender, TArg> callback, TSender source = null) where TSender : class;

        void Unsubscribe<TSender>(object subscriber, string message) where TSender : class;

        void Unsubscribe<TSender, TArg>(object subscriber, string message) where TSender : class;

        void Send<TSender>(TSender sender, string message) where TSender : class;

        void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class;
    }
}
