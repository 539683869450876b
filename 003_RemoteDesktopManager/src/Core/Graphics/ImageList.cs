namespace Core.Graphics
{
    public class ImageList
    {
    }
}
