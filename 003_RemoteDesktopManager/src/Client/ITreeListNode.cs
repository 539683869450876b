namespace Client
{
    public interface ITreeListNode
    {
    }
}
