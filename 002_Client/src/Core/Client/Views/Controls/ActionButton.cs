/*
 * Wraps a GTK widget so a dashboard action can drive it. ActionState holds three delegates: one
 * decides if the widget is enabled, one decides if it is visible, and one is the command to run.
 * Assigning ActionState wires that command to the widget's click or activate signal.
 * SetControlState later evaluates the two predicates against the current source and control
 * states.
 */
using System;
using Client.Views.Controls.Dashboard;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Controls
{
    public class ActionButton
    {
        /// <summary>
        /// With allowCommand false the widget is display-only: SetControlState still applies
        /// ActionState, but no signal handler is attached.
        /// </summary>
        public ActionButton(Widget widget, bool allowCommand = true)
        {
            this.Widget = widget;
            this.allowCommand = allowCommand;
        }

        private readonly bool allowCommand;
        private Widget Widget { get; }

        /// <summary>
        /// Lets an ActionButton be passed straight to a GTK container or any other API that expects
        /// a Widget.
        /// </summary>
        public static implicit operator Widget(ActionButton button) => button.Widget;
        
        public ActionState ActionState
        {
            get => actionState;
            set
            {
                actionState = value;

                if (!allowCommand)
                    return;
                
                // The DashboardActionItem case comes first so the handler lands on its inner
                // Button; an item whose child is not a Button falls through to the later cases,
                // and widgets matching no case get no handler. Each lambda reads the actionState
                // field at click time and passes the main form's current tree source.
                switch (Widget)
                {
                    case DashboardActionItem item when item.Child is Button button:
                        button.Clicked += (sender, args) => { actionState.Command(UIManager.FrmMain.TreeSource); };
                        break;
                    case Button button:
                        button.Clicked += (sender, args) => { actionState.Command(UIManager.FrmMain.TreeSource); };
                        break;
                    case MenuItem item:
                        item.Activated += (sender, args) => { actionState.Command(UIManager.FrmMain.TreeSource); };
                        break;
                }
            }
        }

        private ActionState actionState = new ActionState();

        public void SetControlState(IConnectionSource source, ConnectionControlStates states)
        {
            Widget.Sensitive = ActionState.Enabled(source, states);
            Widget.Visible = ActionState.Visible(source, states);
        }
    }

    public class ActionState
    {
        /// <summary>
        /// The defaults return true and do nothing, so an unconfigured button stays enabled,
        /// visible and inert.
        /// </summary>
        public Func<IConnectionSource, ConnectionControlStates, bool> Enabled { get; set; } =
            (source, states) => true;

        public Func<IConnectionSource, ConnectionControlStates, bool> Visible { get; set; } =
            (source, states) => true;

        public Action<IConnectionSource> Command { get; set; } = (source) => { };
    }
}
