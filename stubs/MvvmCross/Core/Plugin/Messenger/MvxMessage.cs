// Stands in for MvvmCross.Plugin.Messenger.MvxMessage, MvxReference and MvxSubscriptionToken of MvvmCross: messenger messages and subscriptions.
using System;

namespace MvvmCross.Plugin.Messenger
{
    public abstract class MvxMessage
    {
        protected MvxMessage(object sender)
        {
            Sender = sender;
        }

        public object Sender { get; }
    }

    /// <summary>
    /// Weak: the subscription lives as long as its token is referenced. Strong: until unsubscribed.
    /// </summary>
    public enum MvxReference
    {
        Weak,
        Strong
    }

    public sealed class MvxSubscriptionToken : IDisposable
    {
        private readonly Action _unsubscribe;

        // Keeps a weak subscription's delivery action alive for as long as the token lives.
        private readonly object _deliveryAction;

        internal MvxSubscriptionToken(Guid id, Action unsubscribe, object deliveryAction)
        {
            Id = id;
            _unsubscribe = unsubscribe;
            _deliveryAction = deliveryAction;
        }

        public Guid Id { get; }

        /// <summary>Ends the subscription.</summary>
        public void Dispose()
        {
            _unsubscribe();
        }
    }
}
