// Stand-in for the maker's Daldevel.Drawing library, which can't be had here: the members that the code calls.
namespace Daldevel.Drawing
{
    public class Image
    {
        #region Constants
        private const int BlankImageSize = 16;
        #endregion

        #region Members
        private Gdk.Pixbuf pixbuf;
        #endregion

        #region Operators
        /// <summary>
        /// A GTK pixbuf as an image, that gives the pixbuf back when it is shown.
        /// </summary>
        public static implicit operator Image(Gdk.Pixbuf pixbuf)
        {
            return pixbuf == null ? null : new Image { pixbuf = pixbuf };
        }

        /// <summary>
        /// The image as a GTK pixbuf: the pixbuf it was made from, else a blank (transparent) one, the images being placeholders here.
        /// </summary>
        public static implicit operator Gdk.Pixbuf(Image image)
        {
            if (image == null)
            {
                return null;
            }

            if (image.pixbuf != null)
            {
                return image.pixbuf;
            }

            var pixbuf = new Gdk.Pixbuf(Gdk.Colorspace.Rgb, true, 8, BlankImageSize, BlankImageSize);
            pixbuf.Fill(0);
            return pixbuf;
        }
        #endregion
    }
}
