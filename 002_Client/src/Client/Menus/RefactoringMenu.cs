using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Menus
{
    /// <summary>
    /// The refactorings that apply to the selected entries, grouped by their group name; the chosen one is carried out on the data source.
    /// </summary>
    public class RefactoringMenu : Menu
    {
        #region Constructors
        public RefactoringMenu(IConnectionSource source, ConnectionControlStates states)
        {
            foreach (var group in RefactoringManager.Refactorings.Where(refactoring => refactoring.IsVisible(states)).GroupBy(refactoring => refactoring.GroupName))
            {
                if (this.Children.Length > 0)
                {
                    this.Append(new SeparatorMenuItem());
                }

                foreach (RefactoringAction refactoring in group)
                {
                    var item = new MenuItem(refactoring.Text) { Name = refactoring.GetType().Name, Sensitive = refactoring.IsEnabled(states) };
                    item.Activated += (sender, args) => RefactoringManager.Execute(source, refactoring);
                    this.Append(item);
                }
            }

            this.ShowAll();
        }
        #endregion
    }
}
