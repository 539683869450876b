namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A binding list that can be sorted in place.
    /// </summary>
    public class SortableBindingList<T> : System.ComponentModel.BindingList<T>
    {
        public SortableBindingList()
        {
        }

        public SortableBindingList(System.Collections.Generic.IEnumerable<T> items)
            : base(new System.Collections.Generic.List<T>(items))
        {
        }

        public void Sort(System.Comparison<T> comparison)
        {
            ((System.Collections.Generic.List<T>)this.Items).Sort(comparison);
            this.ResetBindings();
        }
    }
}
