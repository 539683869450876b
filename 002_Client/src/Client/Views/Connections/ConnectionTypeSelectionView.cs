using Client.Interfaces;

namespace Client.Views.Connections
{
    /// <summary>
    /// A type selection that shows the session types; changing types can be turned off.
    /// </summary>
    public class ConnectionTypeSelectionView : TypeDescriptorSelectionView, ITypeDescriptorSelection
    {
    }
}
