/*
 * Lets callers lock the ticket number field after the dialog is built.
 */
namespace Client.Windows
{
    public partial class ConnectionLogCloseConnectionCommentWindow
    {
        //Public Methods
        public void DisableEditTicketNumber()
        {
            this.txtTicketNumber.Sensitive = false;
        }
    }
}
