/*
 * Simulates status value updates for a test printer. A requested update is marked, counted through
 * the UpdateTasksHandler delegate, and applied after updateDelay ms by a one-shot timer that posts
 * back to the sync context; without a context it applies at once. Ids switched to notify share one
 * repeating timer every notifyInterval ms, are refreshed together, and then changes are published
 * once. A value comes from a one-shot raw value queued by SetRawUpdateValue, else from a function
 * of the current UTC minute and second. SetKnownIds must be called before OnRequestedUpdate, which
 * reads knownIds.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Valrenia.POVX.Printers.Status;

namespace Valrenia.POVX.TestDriver.Printers.Status
{
    public class StatusUpdateHandler : IStatusUpdateHandler
    {
        private readonly SynchronizationContext syncContext;
        /// <summary>
        /// Receives deltas: +1 when an update is scheduled, −1 when it completes or is cancelled.
        /// </summary>
        private readonly UpdateTasksHandler updateTasksCounter;
        private readonly int updateDelay;
        private readonly int notifyInterval;
        /// <summary>
        /// Ids for which OnCancelUpdate returns true even when nothing is pending.
        /// </summary>
        private readonly HashSet<string> updatableIds;
        /// <summary>
        /// Only these ids are accepted by OnSetNotify.
        /// </summary>
        private readonly HashSet<string> notifiableIds;
        /// <summary>
        /// Pending delayed updates; each id here is counted exactly once in updateTasksCounter.
        /// </summary>
        private readonly HashSet<string> markedForUpdate;
        /// <summary>
        /// Ids refreshed on each notify tick; notificationsTimer is created when this set gains its
        /// first id and disposed when it loses its last.
        /// </summary>
        private readonly HashSet<string> markedForNotify;

        private Timer notificationsTimer;

        /// <summary>
        /// One-shot values, consumed by the next UpdateNode for that id and taking priority over
        /// updateFuncs.
        /// </summary>
        private readonly ConcurrentDictionary<string, IStatusValue> nextUpdateValues = new ConcurrentDictionary<string, IStatusValue>();
        /// <summary>
        /// Persistent value sources, called with the current UTC minute and second.
        /// </summary>
        private readonly ConcurrentDictionary<string, Func<int, int, IStatusValue>> updateFuncs = new ConcurrentDictionary<string, Func<int, int, IStatusValue>>();

        private const string IdBatteryPercentage = "power.battery_percentage";
        private ValueUpdatedHandler<int> batteryPercentageHandler;

        private const string IdPowerConnected = "power.power_connected";
        private ValueUpdatedHandler<bool> powerConnectedHandler;

        private const string IdTrayOpen = "notifications.tray_is_open";
        private ValueUpdatedHandler<bool> trayOpenHandler;

        private PublishChangesHandler publishChangesHandler;
        private RawUpdateHandler rawUpdateHandler;

        private ICollection<string> knownIds;

        public StatusUpdateHandler(SynchronizationContext syncContext, UpdateTasksHandler updateTasksHandler, int updateDelay, int notifyInterval)
        {
            this.syncContext = syncContext;
            updateTasksCounter = updateTasksHandler;
            this.updateDelay = updateDelay;
            this.notifyInterval = notifyInterval;

            updatableIds = new HashSet<string>();
            notifiableIds = new HashSet<string>();

            markedForUpdate = new HashSet<string>();
            markedForNotify = new HashSet<string>();
        }

        public void SetPublishChangesHandler(PublishChangesHandler handler)
        {
            publishChangesHandler = handler;
        }

        public void SetRawUpdateHandler(RawUpdateHandler handler)
        {
            rawUpdateHandler = handler;
        }

        public bool OnRequestedUpdate(string id)
        {
            // Unknown ids are refused; a second request for an id already pending returns true
            // without a second timer or count.
            if (!knownIds.Contains(id)) return false;

            if (markedForUpdate.Contains(id)) return true;

            markedForUpdate.Add(id);
            updateTasksCounter(1);

            if (syncContext == null) return OnUpdateDelay(id);

            // The callback disposes its own timer, so the variable is declared before the Timer is
            // assigned to it.
            Timer timer = null;
            timer = new Timer(_ =>
            {
                timer.Dispose();
                syncContext.Post(_2 =>
                {
                    OnUpdateDelay(id);
                }, null);
            }, null, updateDelay, Timeout.Infinite);
            return true;
        }


        /// <summary>
        /// Returns false when the mark was removed meanwhile by OnCancelUpdate or StopUpdates, so a
        /// late timer neither updates nor decrements the counter a second time.
        /// </summary>
        private bool OnUpdateDelay(string id)
        {
            if (!markedForUpdate.Contains(id)) return false;

            UpdateNode(id);
            markedForUpdate.Remove(id);

            updateTasksCounter(-1);

            return true;
        }

        /// <summary>
        /// Checks sources in order: a queued raw value (published if publishChanges), then a time
        /// function (not published here), otherwise reports null and returns false. At 12:34:56 UTC
        /// a function is called with (34, 56); the timestamp is Unix milliseconds.
        /// </summary>
        private bool UpdateNode(string id, bool publishChanges = true)
        {
            var dateTime = DateTimeOffset.UtcNow;
            var renewTimestamp = dateTime.ToUnixTimeMilliseconds();

            if (nextUpdateValues.TryRemove(id, out var value))
            {
                rawUpdateHandler?.Invoke(id, value, renewTimestamp);
                if (publishChanges) publishChangesHandler();
                return true;
            }

            if (updateFuncs.TryGetValue(id, out var func))
            {
                rawUpdateHandler?.Invoke(id, func(dateTime.Minute, dateTime.Second), renewTimestamp);
                return true;
            }

            rawUpdateHandler(id, null, renewTimestamp);
            return false;
        }

        /// <summary>
        /// Cancelling a pending id removes its mark and balances the counter; otherwise the result
        /// only says whether the id is updatable.
        /// </summary>
        public bool OnCancelUpdate(string id)
        {
            if (markedForUpdate.Contains(id))
            {
                markedForUpdate.Remove(id);
                updateTasksCounter(-1);
                return true;
            }

            return updatableIds.Contains(id);
        }

        public bool OnSetNotify(string id, bool notify)
        {
            if (!notifiableIds.Contains(id)) return false;

            // Already in the requested state: nothing to change.
            if (markedForNotify.Contains(id) == notify) return true;

            // Notifications need the timer to post back to a context, so without one the request
            // is refused.
            if (syncContext == null) return false;

            if (notify)
            {
                if (markedForNotify.Count == 0)
                {
                    notificationsTimer = new Timer(_ =>
                    {
                        syncContext.Post(_2 =>
                        {
                            OnNotifyTimer();
                        }, null);
                    }, null, notifyInterval, notifyInterval);
                }
                markedForNotify.Add(id);
            }
            else
            {
                markedForNotify.Remove(id);
                if (markedForNotify.Count == 0)
                {
                    notificationsTimer.Dispose();
                }
            }

            return true;
        }

        /// <summary>
        /// Each marked id is refreshed without its own publish, then changes are published once for
        /// the whole batch.
        /// </summary>
        private void OnNotifyTimer()
        {
            foreach (var id in markedForNotify)
            {
                UpdateNode(id, false);
                
            }
            publishChangesHandler();
        }

        public void StopUpdates()
        {
            // Subtracts all pending updates at once to balance the counter; their timers later
            // find no mark and do nothing.
            updateTasksCounter(-markedForUpdate.Count);
            markedForUpdate.Clear();
            markedForNotify.Clear();
            notificationsTimer?.Dispose();
        }

        /// <summary>
        /// notifiable null registers the id in both sets, true only as notifiable, false only as
        /// updatable. Handlers other than int or bool return after that registration, and only the
        /// battery-percentage id stores a handler.
        /// </summary>
        public void SetValueUpdatedHandler<T>(string id, ValueUpdatedHandler<T> handler, bool? notifiable)
        {
            if (notifiable != false)
            {
                notifiableIds.Add(id);
            }
            if (notifiable != true)
            {
                updatableIds.Add(id);
            }

            ValueUpdatedHandler<int> intHandler = null;
            ValueUpdatedHandler<bool> boolHandler = null;

            switch (handler)
            {
                case ValueUpdatedHandler<int> typedHandler:
                    intHandler = typedHandler;
                    break;
                case ValueUpdatedHandler<bool> typedHandler:
                    boolHandler = typedHandler;
                    break;
                default:
                    return;
            }

            switch (id)
            {
                case IdBatteryPercentage:
                    batteryPercentageHandler = intHandler;
                    break;
            }
        }

        public void SetRawUpdateValue<T>(string id, T value)
        {
            // Replaces any value still queued for the same id.
            nextUpdateValues[id] = new StatusValue<T>(value);
        }

        public void SetKnownIds(ICollection<string> knownIds)
        {
            this.knownIds = knownIds;
        }

        public void SetTimeConditionalValue(string id, Func<int, int, IStatusValue> valueFunc, bool? notifiable)
        {
            if (notifiable != false)
            {
                notifiableIds.Add(id);
            }
            if (notifiable != true)
            {
                updatableIds.Add(id);
            }
            updateFuncs[id] = valueFunc;
        }
    }
}
