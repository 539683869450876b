namespace Core
{
    public interface IPamCheckOutApprovalResult
    {
    }
}
