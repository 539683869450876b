using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The images of the program: blank placeholders.
    /// </summary>
    public static class ImageResources
    {
        public static Image CredentialSecretServerSmall => new Image();
        public static Image RibbonExecuteMacroLarge => new Image();
        public static Image WarningLarge => new Image();
        public static Image SessionAddOnLarge => new Image();
        public static Image SessionAddOnSmall => new Image();
        public static Image RibbonExtractContactLarge => new Image();
        public static Image RibbonExtractContactSmall => new Image();
        public static Image RibbonExtractCredentialsLarge => new Image();
        public static Image RibbonExtractCredentialsSmall => new Image();
        public static Image RibbonExtractVPNLarge => new Image();
        public static Image RibbonExtractVPNSmall => new Image();
        public static Image RibbonRefactorParentLarge => new Image();
        public static Image RibbonRefactorParentSmall => new Image();
        public static Image RibbonRefactorTemplateLarge => new Image();
        public static Image RibbonRefactorTemplateSmall => new Image();
        public static Image RibbonRefactorTypeLarge => new Image();
        public static Image RibbonRefactorTypeSmall => new Image();
        public static Image RibbonRefactorUnParentLarge => new Image();
        public static Image RibbonLockLarge => new Image();
        public static Image RibbonDuoSelectDeviceSmall => new Image();
        public static Image RibbonRepositoryLarge => new Image();
        public static Image RibbonViewPasswordSmall => new Image();
        public static Image RibbonViewSmall => new Image();

        public static string GetCustomSvgRaw(string svgName, string colorHex)
        {
            var svg = CustomImageService.GetCustomSvg(svgName);
            return svg == null || string.IsNullOrEmpty(colorHex) ? svg : svg.Replace("currentColor", colorHex);
        }

        public static string GetCustomSvgRaw(string svgName, ImagePaletteType paletteType)
        {
            return GetCustomSvgRaw(svgName, GetPaletteColor(paletteType));
        }

        public static Image GetSvgLargeImage(string svgName, ImagePaletteType paletteType)
        {
            return new Image();
        }

        public static Image GetSvgSmallImage(string svgName, ImagePaletteType paletteType)
        {
            return new Image();
        }

        /// <summary>
        /// The SVG text of a program image, in a palette: a blank placeholder named after the image.
        /// </summary>
        public static string GetSvgRaw(string svgName, ImagePaletteType paletteType)
        {
            return GetSvgRaw(svgName, GetPaletteColor(paletteType));
        }

        public static string GetSvgRaw(string svgName, string colorHex)
        {
            if (string.IsNullOrEmpty(svgName))
            {
                return null;
            }

            return string.Format("<svg xmlns=\"http://www.w3.org/2000/svg\" class=\"{0}\" width=\"24\" height=\"24\" viewBox=\"0 0 24 24\" fill=\"{1}\"></svg>",
                HtmlUtils.HtmlEncode(svgName), colorHex ?? "currentColor");
        }

        private static string GetPaletteColor(ImagePaletteType paletteType)
        {
            return paletteType == ImagePaletteType.HighContrastBlack ? "#000000" : "currentColor";
        }
    }
}
