namespace Core
{
    public interface ILogOpenConnectionComment
    {
    }
}
