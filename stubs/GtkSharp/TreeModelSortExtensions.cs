// Stand-in for GtkSharp: TreeModelSort.ConvertChildIterToIter(ref TreeIter, TreeIter) of the newer binding (Debian's takes an out parameter), over the binding's own method.
namespace Gtk
{
    public static class TreeModelSortExtensions
    {
        public static bool ConvertChildIterToIter(this TreeModelSort model, ref TreeIter sortIter, TreeIter childIter)
        {
            return model.ConvertChildIterToIter(out sortIter, childIter);
        }
    }
}
