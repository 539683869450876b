namespace Daldevel.RemoteDesktopManager.Business
{
    public class SortableBindingList<T> : System.ComponentModel.BindingList<T>
    {
        public SortableBindingList()
        {
        }

        public SortableBindingList(System.Collections.Generic.IEnumerable<T> items)
            : base(new System.Collections.Generic.List<T>(items))
        {
        }
    }
}
