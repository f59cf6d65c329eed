/*
 * Stores each handler as a method plus a weak reference to its target, instead of a delegate that
 * would keep the target alive. A handler whose target is referenced only from here, such as a
 * lambda's closure, drops out once that target is collected. RaiseEvent prunes collected targets,
 * copies the live entries under the lock, and invokes them by reflection outside it. All list
 * access goes through _lock, so handlers can be added, removed and raised from different threads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Common.Utilities.WeakEventManager
{
    /// <summary>
    /// Holds event handlers without keeping their objects alive: a subscriber that is collected
    /// drops out by itself. Static handlers are kept as they are.
    /// </summary>
    public class WeakEventManager<TEventArgs>
    {
        private class Subscription
        {
            /// <summary>
            /// Null for a static method, so such entries never expire.
            /// </summary>
            public WeakReference Target;
            public MethodInfo Method;
        }

        private readonly object _lock = new object();
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public void AddEventHandler(EventHandler<TEventArgs> handler)
        {
            if (handler == null)
                return;
            lock (_lock)
            {
                // Each delegate of a multicast handler becomes its own entry, and adding the same
                // handler twice stores it twice.
                foreach (var single in handler.GetInvocationList())
                    _subscriptions.Add(new Subscription { Target = single.Target == null ? null : new WeakReference(single.Target), Method = single.GetMethodInfo() });
            }
        }

        public void RemoveEventHandler(EventHandler<TEventArgs> handler)
        {
            if (handler == null)
                return;
            lock (_lock)
            {
                foreach (var single in handler.GetInvocationList())
                {
                    var method = single.GetMethodInfo();
                    // Only the last matching entry is removed for each delegate, so a handler
                    // added twice must be removed twice. Targets are matched by identity.
                    var match = _subscriptions.LastOrDefault(s => s.Method == method && (s.Target == null ? single.Target == null : ReferenceEquals(s.Target.Target, single.Target)));
                    if (match != null)
                        _subscriptions.Remove(match);
                }
            }
        }

        /// <summary>
        /// Calls every live handler, in the order they were added.
        /// </summary>
        public void RaiseEvent(object sender, TEventArgs args, string eventName)
        {
            List<(object target, MethodInfo method)> toCall = new List<(object, MethodInfo)>();
            lock (_lock)
            {
                _subscriptions.RemoveAll(s => s.Target != null && !s.Target.IsAlive);
                foreach (var s in _subscriptions)
                {
                    var target = s.Target?.Target;
                    // A target can still be collected between the prune and this read; it is
                    // skipped rather than invoked with a null instance.
                    if (s.Target != null && target == null)
                        continue;
                    toCall.Add((target, s.Method));
                }
            }
            // Calls run after the lock is released, so a handler that subscribes or unsubscribes
            // does not change the list being walked. The references held in toCall keep the
            // targets alive until they are called. A handler that throws stops the rest, and its
            // exception arrives wrapped in a TargetInvocationException.
            foreach (var (target, method) in toCall)
                method.Invoke(target, new object[] { sender, args });
        }
    }
}
