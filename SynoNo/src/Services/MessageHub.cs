/*
 * Passes messages between loosely coupled objects by forwarding every call to the Xamarin.Forms
 * MessagingCenter.
 */
using System;
using SynoNo.Core.Abstractions;
using Xamarin.Forms;

namespace SynoNo.Services
{
    public class MessageHub : IMessageHub
    {
        public MessageHub()
        {
        }

        public void Send<T>(T sender, string key) where T : class
        {
            // Sends a message with no argument; only subscribers registered for the same key and
            // sender type T receive it.
            MessagingCenter.Send(sender, key);
        }

        public void Subscribe<TSender, TArgs>(object subscriber, string key, Action<TSender, TArgs> callback) where TSender : class
        {
            // Registers for messages that carry an argument of type TArgs from a sender of type
            // TSender.
            MessagingCenter.Subscribe(subscriber, key, callback);
        }

        public void Subscribe<TSender>(object subscriber, string key, Action<TSender> callback) where TSender : class
        {
            MessagingCenter.Subscribe(subscriber, key, callback);
        }

        public void UnSubscribe<TSender>(object subscriber, string key) where TSender : class
        {
            // MessagingCenter removes a subscription only when the subscriber, the key and the
            // type arguments all match the ones used to register it.
            MessagingCenter.Unsubscribe<TSender>(subscriber, key);
        }
    }
}
