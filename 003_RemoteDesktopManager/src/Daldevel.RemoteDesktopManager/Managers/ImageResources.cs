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

        public static Image GetSvgLargeImage(string svgName)
        {
            return GetSvgLargeImage(svgName, ImagePaletteType.Full);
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
        public static Image ApplicationRDMLarge => new Image();
        public static Image RibbonCopyDomainLarge => new Image();
        public static Image RibbonCopyPasswordLarge => new Image();
        public static Image RibbonCopyUrlLarge => new Image();
        public static Image RibbonCopyUserNameLarge => new Image();
        public static Image RibbonCopyUserNamePasswordLarge => new Image();
        public static Image ErrorLarge => new Image();
        public static Image CredentialKasperskyLarge => new Image();
        public static Image CredentialDefaultSmall => new Image();
        public static Image CredentialKeeperSmall => new Image();
        public static Image CredentialPMProSmall => new Image();
        public static Image CredentialSolroTiarkSmall => new Image();
        public static Image CredentialTeampassSmall => new Image();
        public static Image DashboardDuoLarge => new Image();
        public static Image DashboardGoogleAuthenticatorLarge => new Image();
        public static Image DashboardMailLarge => new Image();
        public static Image DashboardMicrosoftAuthenticatorLarge => new Image();
        public static Image DashboardYubikeyLarge => new Image();
        public static Image GroupFolderSmall => new Image();
        public static Image GroupRootSmall => new Image();
        public static Image NavAllSmall => new Image();
        public static Image RibbonCredentialsSmall => new Image();
        public static Image RibbonInformationLarge => new Image();
        public static Image RibbonRDMOBackupExecuteLarge => new Image();
        public static Image RibbonContactLarge => new Image();
        public static Image GetSectionImage(string svgName) => new Image();
        public static Image GroupFolderLarge => new Image();
        public static Image RibbonCredentialsLarge => new Image();
        public static Image RibbonDocumentLarge => new Image();
        public static Image RibbonEditSmall => new Image();
        public static Image RibbonRefreshSmall => new Image();
        public static Image RibbonSaveSmall => new Image();
        public static Image RibbonTwoFactorLarge => new Image();
        public static Image UserLarge => new Image();
        public static Image UserSmall => new Image();
        public static Image UserAdministratorSmall => new Image();
        public static Image SecurityGroupSmall => new Image();
        public static Image StatusSuccessSmall => new Image();
        public static Image StatusCheckSmall => new Image();
        public static Image WarningSmall => new Image();
        public static Image RibbonRenameLarge => new Image();
        public static Image RibbonChangePasswordLarge => new Image();
        public static Image RepositorySmall => new Image();
    }
}
