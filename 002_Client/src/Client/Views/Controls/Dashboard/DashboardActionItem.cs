using Client.Enums;
using Gtk;

namespace Client.Views.Controls.Dashboard
{
    /// <summary>
    /// One action of a dashboard: a button in a cell of the dashboard's action list.
    /// </summary>
    public class DashboardActionItem : FlowBoxChild
    {
        #region Constructors
        public DashboardActionItem(DashboardActionType actionType, string text)
        {
            this.ActionType = actionType;
            this.CanFocus = false;

            var button = new Button(text)
            {
                Relief = ReliefStyle.None,
                Xalign = 0
            };

            this.Add(button);
        }
        #endregion

        #region Properties
        public DashboardActionType ActionType { get; }
        #endregion
    }
}
