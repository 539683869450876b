/*
 * Wraps an int that is fixed once the constructor sets it.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class IntTag
    {
        public IntTag(int tag)
        {
            Value = tag;
        }

        public int Value { get; }
    }
}
