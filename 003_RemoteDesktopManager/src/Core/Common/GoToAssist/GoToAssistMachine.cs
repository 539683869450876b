/*
 * Describes a GoToAssist machine by name, status and UUID; all three start as empty strings until
 * assigned.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class GoToAssistMachine
    {
        public GoToAssistMachine()
        {
            this.MachineName = string.Empty;
            this.MachineStatus = string.Empty;
            this.MachineUuid = string.Empty;
        }

        public string MachineName { get; set; }
        public string MachineStatus { get; set; }
        public string MachineUuid { get; set; }
    }
}
