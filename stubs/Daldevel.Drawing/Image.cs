// Stand-in for the maker's Daldevel.Drawing library, which can't be had here: the members that the code calls.
namespace Daldevel.Drawing
{
    public class Image
    {
        #region Constants
        private const int BlankImageSize = 16;
        #endregion

        #region Operators
        /// <summary>
        /// The image as a GTK pixbuf: a blank (transparent) one, the images being placeholders here.
        /// </summary>
        public static explicit operator Gdk.Pixbuf(Image image)
        {
            if (image == null)
            {
                return null;
            }

            var pixbuf = new Gdk.Pixbuf(Gdk.Colorspace.Rgb, true, 8, BlankImageSize, BlankImageSize);
            pixbuf.Fill(0);
            return pixbuf;
        }
        #endregion
    }
}
