// Stands in for MvvmCross.Plugin.Messenger.IMvxMessenger / MvxMessenger of MvvmCross: publish/subscribe of messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MvvmCross.Base;

namespace MvvmCross.Plugin.Messenger
{
    /// <summary>
    /// Subscriptions are stored by message type and id under a lock. Publish copies, under that
    /// lock, every subscription whose message type the message is an instance of, then delivers to
    /// them outside the lock. A weak subscription reaches its action only through a WeakReference,
    /// which the token keeps alive. Once that action has been collected, the next publish that
    /// finds the subscription removes it.
    /// </summary>
    public interface IMvxMessenger
    {
        /// <summary>The action runs on the publisher's thread.</summary>
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak)
            where TMessage : MvxMessage;

        void Unsubscribe<TMessage>(MvxSubscriptionToken subscriptionId) where TMessage : MvxMessage;

        /// <summary>Delivers to the subscribers of the message's type and of its base types.</summary>
        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
    }

    public class MvxMessenger : IMvxMessenger
    {
        private readonly IMvxMainThreadAsyncDispatcher _mainThread;
        private readonly Dictionary<Type, Dictionary<Guid, Subscription>> _subscriptions =
            new Dictionary<Type, Dictionary<Guid, Subscription>>();

        /// <summary>
        /// The main thread is the one whose SynchronizationContext is current now.
        /// </summary>
        public MvxMessenger() : this(new MvxMainThreadAsyncDispatcher(SynchronizationContext.Current))
        {
        }

        public MvxMessenger(IMvxMainThreadAsyncDispatcher mainThreadDispatcher)
        {
            _mainThread = mainThreadDispatcher;
        }

        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak)
            where TMessage : MvxMessage
        {
            return Add(deliveryAction, reference, false);
        }

        public void Unsubscribe<TMessage>(MvxSubscriptionToken subscriptionId) where TMessage : MvxMessage
        {
            Remove(typeof(TMessage), subscriptionId.Id);
        }

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            ArgumentNullException.ThrowIfNull(message);
            List<KeyValuePair<Guid, Subscription>> receivers;
            lock (_subscriptions)
            {
                receivers = _subscriptions.Where(s => s.Key.IsInstanceOfType(message)).SelectMany(s => s.Value).ToList();
            }

            foreach (var (id, subscription) in receivers)
            {
                if (!subscription.TryDeliver(message, _mainThread))
                {
                    Remove(subscription.MessageType, id);
                }
            }
        }

        private MvxSubscriptionToken Add<TMessage>(Action<TMessage> deliveryAction, MvxReference reference, bool onMainThread)
            where TMessage : MvxMessage
        {
            ArgumentNullException.ThrowIfNull(deliveryAction);
            var id = Guid.NewGuid();
            lock (_subscriptions)
            {
                if (!_subscriptions.TryGetValue(typeof(TMessage), out var byId))
                {
                    _subscriptions[typeof(TMessage)] = byId = new Dictionary<Guid, Subscription>();
                }

                byId[id] = new Subscription<TMessage>(deliveryAction, reference == MvxReference.Strong, onMainThread);
            }

            return new MvxSubscriptionToken(id, () => Remove(typeof(TMessage), id), deliveryAction);
        }

        private void Remove(Type messageType, Guid id)
        {
            lock (_subscriptions)
            {
                if (_subscriptions.TryGetValue(messageType, out var byId))
                {
                    byId.Remove(id);
                }
            }
        }

        private abstract class Subscription
        {
            public abstract Type MessageType { get; }

            /// <summary>False once a weak subscription's action has been collected.</summary>
            public abstract bool TryDeliver(MvxMessage message, IMvxMainThreadAsyncDispatcher mainThread);
        }

        private sealed class Subscription<TMessage> : Subscription where TMessage : MvxMessage
        {
            private readonly Action<TMessage> _strong;
            private readonly WeakReference<Action<TMessage>> _weak;
            private readonly bool _onMainThread;

            public Subscription(Action<TMessage> action, bool strong, bool onMainThread)
            {
                _strong = strong ? action : null;
                _weak = strong ? null : new WeakReference<Action<TMessage>>(action);
                _onMainThread = onMainThread;
            }

            public override Type MessageType => typeof(TMessage);

            public override bool TryDeliver(MvxMessage message, IMvxMainThreadAsyncDispatcher mainThread)
            {
                var action = _strong;
                if (action == null && !_weak.TryGetTarget(out action))
                {
                    return false;
                }

                if (_onMainThread && !mainThread.IsOnMainThread)
                {
                    mainThread.ExecuteOnMainThreadAsync(() => action((TMessage)message));
                }
                else
                {
                    action((TMessage)message);
                }

                return true;
            }
        }
    }
}
