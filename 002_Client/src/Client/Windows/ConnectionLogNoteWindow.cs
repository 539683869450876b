/*
 * Declares one boolean flag of the note dialog, initialised to true.
 */
namespace Client.Windows
{
    public partial class ConnectionLogNoteWindow
    {
        private bool enableMessage = true;
    }
}
