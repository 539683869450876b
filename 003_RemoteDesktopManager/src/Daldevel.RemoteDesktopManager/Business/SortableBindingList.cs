namespace Daldevel.RemoteDesktopManager.Business
{
    public class SortableBindingList<T> : System.ComponentModel.BindingList<T>
    {
    }
}
