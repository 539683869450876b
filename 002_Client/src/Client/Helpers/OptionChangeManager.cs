using System;
using System.Collections.Generic;
using System.Linq;
using Client.Interfaces;

namespace Client.Helpers
{
    /// <summary>
    /// Carries an option change from a view to the window (dispatcher) that holds it, which hands it on to its other views.
    /// Changes signalled while the window is still being built wait until it says it is ready.
    /// </summary>
    public static class OptionChangeManager
    {
        #region Variables
        private static readonly List<DispatcherState> dispatchers = new List<DispatcherState>();
        #endregion

        #region Methods
        public static void RegisterDispatcher(IOptionChangeDispatcher dispatcher)
        {
            if (dispatcher == null || dispatchers.Any(d => d.Dispatcher == dispatcher))
            {
                return;
            }

            dispatchers.Add(new DispatcherState(dispatcher));
        }

        public static void UnregisterDispatcher(IOptionChangeDispatcher dispatcher)
        {
            dispatchers.RemoveAll(d => d.Dispatcher == dispatcher);
        }

        /// <summary>
        /// The dispatcher is built: the changes that its views signalled meanwhile are handed on now, in their order.
        /// </summary>
        public static void SignalDispatcherReady(IOptionChangeDispatcher dispatcher)
        {
            DispatcherState state = dispatchers.FirstOrDefault(d => d.Dispatcher == dispatcher);

            if (state == null)
            {
                return;
            }

            state.IsReady = true;

            while (state.PendingSignals.Count > 0)
            {
                PendingSignal signal = state.PendingSignals.Dequeue();
                state.Dispatcher.DispatchSignal(signal.Sender, signal.OptionName, signal.Option);
            }
        }

        /// <summary>
        /// Hands the change on to the dispatcher of the sender: the window that holds it, else the last window registered (the one being built).
        /// </summary>
        public static void SignalChanges(object sender, string optionName, object option)
        {
            DispatcherState state = FindDispatcher(sender);

            if (state == null)
            {
                return;
            }

            if (state.IsReady)
            {
                state.Dispatcher.DispatchSignal(sender, optionName, option);
            }
            else
            {
                state.PendingSignals.Enqueue(new PendingSignal(sender, optionName, option));
            }
        }

        private static DispatcherState FindDispatcher(object sender)
        {
            if (sender is Gtk.Widget widget)
            {
                Gtk.Widget toplevel = widget.Toplevel;
                DispatcherState owner = dispatchers.FirstOrDefault(d => ReferenceEquals(d.Dispatcher, toplevel));

                if (owner != null)
                {
                    return owner;
                }
            }

            return dispatchers.LastOrDefault();
        }
        #endregion

        #region Classes
        private sealed class DispatcherState
        {
            public DispatcherState(IOptionChangeDispatcher dispatcher)
            {
                this.Dispatcher = dispatcher;
            }

            public IOptionChangeDispatcher Dispatcher { get; }

            public bool IsReady { get; set; }

            public Queue<PendingSignal> PendingSignals { get; } = new Queue<PendingSignal>();
        }

        private sealed class PendingSignal
        {
            public PendingSignal(object sender, string optionName, object option)
            {
                this.Sender = sender;
                this.OptionName = optionName;
                this.Option = option;
            }

            public object Sender { get; }

            public string OptionName { get; }

            public object Option { get; }
        }
        #endregion
    }
}
