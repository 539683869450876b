namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// What the user picked when browsing for an entry's dynamic credential value: whether a value was picked, the value and its description.
    /// </summary>
    public class CredentialDynamicParameterBrowseResult
    {
        #region Constructors
        public CredentialDynamicParameterBrowseResult(bool result, string value = null, string description = null)
        {
            this.Result = result;
            this.Value = value;
            this.Description = description;
        }
        #endregion

        #region Properties
        public string Description { get; }

        public bool Result { get; }

        public string Value { get; }
        #endregion
    }
}
