namespace Client
{
    public interface ITreeList
    {
    }
}
