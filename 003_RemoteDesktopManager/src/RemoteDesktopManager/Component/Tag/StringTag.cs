/*
 * Wraps a string that is fixed once the constructor sets it.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class StringTag
    {
        public StringTag(string tag)
        {
            Value = tag;
        }

        public string Value { get; }
    }
}
