using Daldevel.Drawing;

namespace RemoteDesktopManager.AddOn
{
    public interface IAddOn
    {
        System.Guid AddOnID { get; }

        Image LargeImage { get; }

        string Name { get; }

        Image SmallImage { get; }
    }
}
