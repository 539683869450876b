using Gdk;

namespace Client.Views.Embedded
{
    /// <summary>
    /// The small picture of an embedded view shown in its tab preview: its image, or none when the view is detached.
    /// </summary>
    public class ThumbnailInfo
    {
        #region Constructors
        public ThumbnailInfo(BaseEmbeddedView view, bool isDetached)
        {
            this.View = view;
            this.IsDetached = isDetached;
        }

        public ThumbnailInfo(BaseEmbeddedView view, Pixbuf image)
        {
            this.View = view;
            this.Image = image;
        }
        #endregion

        #region Properties
        public Pixbuf Image { get; }

        public bool IsDetached { get; }

        public BaseEmbeddedView View { get; }
        #endregion
    }
}
