/*
 * Contract for an event registry keyed by an item of any type T. EventHandler<A> delegates are
 * added or removed per item and raised synchronously or asynchronously, with or without EventArgs,
 * and each member returns a bool outcome.
 */
using System;

namespace SELDALOR.RunModeDownload
{
    public interface IEventManager
    {
        bool IsSupportedEvent<T>(T enumItem);

        bool Subscribe<T, A>(T enumItem, EventHandler<A> eventHandler) where A : EventArgs;

        bool Unsubscribe<T, A>(T enumItem, EventHandler<A> eventHandler) where A : EventArgs;

        bool FireSync<T>(T enumItem, object sender);

        bool FireAsync<T>(T enumItem, object sender);

        bool FireSync<T, A>(T enumItem, object sender, A args) where A : EventArgs;

        bool FireAsync<T, A>(T enumItem, object sender, A args) where A : EventArgs;
    }
}
