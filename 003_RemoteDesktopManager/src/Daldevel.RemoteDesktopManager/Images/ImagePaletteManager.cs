using System.Drawing;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Images
{
    /// <summary>
    /// The colours of the image palettes: one per kind of entry, and the named colours of the charts.
    /// </summary>
    public static class ImagePaletteManager
    {
        #region Methods
        public static Color GetPaletteColorAsColor(ImagePaletteType paletteType)
        {
            switch (paletteType)
            {
                case ImagePaletteType.Session:
                    return Color.FromArgb(31, 133, 235);
                case ImagePaletteType.DataEntry:
                    return Color.FromArgb(0, 150, 136);
                case ImagePaletteType.Document:
                    return Color.FromArgb(121, 85, 72);
                case ImagePaletteType.Group:
                    return Color.FromArgb(255, 179, 0);
                case ImagePaletteType.Credential:
                    return Color.FromArgb(142, 36, 170);
                case ImagePaletteType.SessionTool:
                    return Color.FromArgb(96, 125, 139);
                case ImagePaletteType.Contact:
                    return Color.FromArgb(67, 160, 71);
                case ImagePaletteType.Sync:
                    return Color.FromArgb(0, 172, 193);
                case ImagePaletteType.VPN:
                    return Color.FromArgb(57, 73, 171);
                case ImagePaletteType.Error:
                    return Color.FromArgb(229, 57, 53);
                case ImagePaletteType.SlateBlue:
                    return Color.SlateBlue;
                case ImagePaletteType.SteelBlue:
                    return Color.SteelBlue;
                case ImagePaletteType.Yellow:
                    return Color.Gold;
                case ImagePaletteType.Moccasin:
                    return Color.Moccasin;
                case ImagePaletteType.HighContrastBlack:
                    return Color.Black;
                default:
                    return Color.Gray;
            }
        }
        #endregion
    }
}
