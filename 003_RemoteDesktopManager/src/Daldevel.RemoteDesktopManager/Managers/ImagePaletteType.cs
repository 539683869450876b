namespace Daldevel.RemoteDesktopManager.Managers
{
    public enum ImagePaletteType
    {
        Theme,
        Full,
        HighContrastBlack,
        RoleColor,
        Default,
        Dark
    }
}
