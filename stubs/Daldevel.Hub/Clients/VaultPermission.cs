// Stand-in for the maker's Daldevel.Hub client library: the rights given on a vault, merged over users and groups.
namespace Daldevel.Hub.Clients
{
    public class VaultPermission
    {
        public bool ViewEntries { get; set; }

        public bool AddEntries { get; set; }

        public bool EditEntries { get; set; }

        public bool DeleteEntries { get; set; }

        public bool ExecuteEntries { get; set; }

        public bool ExportEntries { get; set; }

        public bool ViewPassword { get; set; }

        public bool ViewPasswordHistory { get; set; }

        public bool ViewEntryLogs { get; set; }

        public bool ViewEntryHistory { get; set; }

        public bool ViewActivityLogs { get; set; }

        public bool ManageAttachments { get; set; }

        public bool ManageDocumentation { get; set; }

        public void AllowAll()
        {
            this.ViewEntries = this.AddEntries = this.EditEntries = this.DeleteEntries = this.ExecuteEntries = this.ExportEntries = true;
            this.ViewPassword = this.ViewPasswordHistory = this.ViewEntryLogs = this.ViewEntryHistory = this.ViewActivityLogs = true;
            this.ManageAttachments = this.ManageDocumentation = true;
        }

        public VaultPermission Merge(VaultPermission other)
        {
            if (other == null)
            {
                return this;
            }

            return new VaultPermission
            {
                ViewEntries = this.ViewEntries || other.ViewEntries,
                AddEntries = this.AddEntries || other.AddEntries,
                EditEntries = this.EditEntries || other.EditEntries,
                DeleteEntries = this.DeleteEntries || other.DeleteEntries,
                ExecuteEntries = this.ExecuteEntries || other.ExecuteEntries,
                ExportEntries = this.ExportEntries || other.ExportEntries,
                ViewPassword = this.ViewPassword || other.ViewPassword,
                ViewPasswordHistory = this.ViewPasswordHistory || other.ViewPasswordHistory,
                ViewEntryLogs = this.ViewEntryLogs || other.ViewEntryLogs,
                ViewEntryHistory = this.ViewEntryHistory || other.ViewEntryHistory,
                ViewActivityLogs = this.ViewActivityLogs || other.ViewActivityLogs,
                ManageAttachments = this.ManageAttachments || other.ManageAttachments,
                ManageDocumentation = this.ManageDocumentation || other.ManageDocumentation
            };
        }

        public EntryPermission ToEntryPermission()
        {
            return new EntryPermission
            {
                ViewEntries = this.ViewEntries,
                AddEntries = this.AddEntries,
                EditEntries = this.EditEntries,
                DeleteEntries = this.DeleteEntries,
                ExecuteEntries = this.ExecuteEntries,
                ViewPassword = this.ViewPassword,
                ViewPasswordHistory = this.ViewPasswordHistory,
                ViewEntryLogs = this.ViewEntryLogs,
                ViewEntryHistory = this.ViewEntryHistory,
                ManageAttachments = this.ManageAttachments,
                ManageDocumentation = this.ManageDocumentation
            };
        }
    }
}
