namespace Daldevel.RemoteDesktopManager.Business
{
    public interface IConnectionTypeDescriptor
    {
        string Name { get; }

        string SubType { get; }

        string SvgName { get; }

        int TypeValue { get; }

        Daldevel.Drawing.Image GetLargeImage();
    }
}
