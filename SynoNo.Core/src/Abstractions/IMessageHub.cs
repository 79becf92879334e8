/*
 * Declares keyed publish/subscribe messaging: callbacks register per sender type and string key,
 * with or without an argument, and the same subscriber object is passed again to unsubscribe.
 */
using System;

namespace SynoNo.Core.Abstractions
{
    public interface IMessageHub
    {
        void Send<T>(T sender, string key) where T : class;
        void Subscribe<TSender, TArgs>(object subscriber, string key, Action<TSender, TArgs> callback) where TSender : class;
        void Subscribe<TSender>(object subscriber, string key, Action<TSender> callback) where TSender : class;
        void UnSubscribe<TSender>(object subscriber, string key) where TSender : class;
    }
}
