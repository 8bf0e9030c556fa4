/*
 * Provides one shared in-process event hub, so separate parts of the UI can signal each other
 * without holding references. Callers get the hub from Instance, then either subscribe to an event
 * or call the matching Trigger method. Payloads travel as an untyped object wrapped in
 * CustomEventArgs, or directly as an int tab index or a string order id.
 */
using System;

namespace milaZa
{
    public class InnerEvent
    {
        private static InnerEvent SingleTon;

        public event EventHandler<CustomEventArgs> MallOrdEvent;
        public class CustomEventArgs : EventArgs
        {
            public object Data { get; }

            public CustomEventArgs(object data)
            {
                Data = data;
            }
        }

        public event EventHandler<CustomEventArgs> OrdEvent;

        public event EventHandler<CustomEventArgs> SetRidrEvent;

        public event EventHandler<CustomEventArgs> WrapSendEvent;
        public event EventHandler<int> NavigateTabEvent;
        public event EventHandler<string> NavigateOrdDetailEvent;

        /// <summary>
        /// Created lazily on the first call and reused for every later call.
        /// </summary>
        public static InnerEvent Instance()
        {
            if (SingleTon == null)
            {
                SingleTon = new InnerEvent();
            }
            return SingleTon;
        }

        public void TriggerMallOrdEvent(object obj)
        {
            // Each Trigger method does nothing when no handler has subscribed, because of the
            // null-conditional invoke.
            MallOrdEvent?.Invoke(this, new CustomEventArgs(obj));
        }

        public void TriggerOrdEvent(object obj)
        {
            OrdEvent?.Invoke(this, new CustomEventArgs(obj));
        }

        public void TriggerSetRidrEvent(object obj)
        {
            SetRidrEvent?.Invoke(this, new CustomEventArgs(obj));
        }

        public void TriggerWrapSendEvent(object obj)
        {
            WrapSendEvent?.Invoke(this, new CustomEventArgs(obj));
        }

        public void TriggerNavigateTab(int tabIndex)
        {
            NavigateTabEvent?.Invoke(this, tabIndex);
        }

        public void TriggerNavigateOrdDetail(string orderId)
        {
            NavigateOrdDetailEvent?.Invoke(this, orderId);
        }
    }
}
