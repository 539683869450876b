/*
 * Optional add-on metadata: an identifier, a name, small and large images and an SVG name. It also
 * has a check for whether a given name is the application's installation path.
 */
using System;
using Daldevel.Drawing;

namespace RemoteDesktopManager.AddOn
{
    public interface IAddOnOptionalInfo
    {
        Guid AddOnID { get; }
        Image LargeImage { get; }
        String Name { get; }
        Image SmallImage { get; }
        String SvgName { get; }

        bool IsApplicationInstallationPath(string name);
    }
}
