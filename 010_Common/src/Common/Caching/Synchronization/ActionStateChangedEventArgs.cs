/*
 * Pairs an action of any type T with the ActionState it has just entered, so one handler can react
 * to state changes of every kind of action.
 */
using System;

namespace Common.Caching.Synchronization
{
    public class ActionStateChangedEventArgs<T> : EventArgs
    {
        public T Action { get; }
        public ActionState ActionState { get; }

        public ActionStateChangedEventArgs(T action, ActionState actionState)
        {
            Action = action;
            ActionState = actionState;
        }
    }
}
