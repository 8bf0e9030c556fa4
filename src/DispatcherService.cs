/*
 * Runs an action on the WPF UI thread. It runs inline when already on that thread or when no
 * application dispatcher exists; otherwise it blocks until the dispatcher runs the action at idle
 * priority.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace milaZa
{
    public static class DispatcherService
    {
        public static void Invoke(Action action)
        {
            var dispatchObject = Application.Current?.Dispatcher;

            if (dispatchObject == null || dispatchObject.CheckAccess())
            {
                action();
            }
            else
            {
                dispatchObject.Invoke(action, DispatcherPriority.ApplicationIdle);
            }
        }
    }
}
