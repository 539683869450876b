/*
 * Changes the connection type of each selected session while keeping its host and host
 * credentials. DoExecute delegates to ConvertWithType, which asks the user for a target type and a
 * detail ID and clones every source entry. It then switches the clone's type and either sets its
 * sub-type or resets add-on data and applies the type's sub-template. The converted clones are
 * recorded as edited. A canceled dialog or a missing type descriptor returns null, and nothing is
 * recorded.
 */
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ConvertWithTypeRefactoring : RefactoringAction
    {
        public ConvertWithTypeRefactoring() : base()
        {
            this.Name = "ApplyType";
            this.Category = BatchActionCategory.Refactoring;

            LargeImage = ImageResources.RibbonRefactorTypeLarge;
            SmallImage = ImageResources.RibbonRefactorTypeSmall;

            Text = UIResources.mnuConvertWithType;
            GroupName = GroupName_ConvertTo;
            TextRibbon = UIResources.pnlChangeType;
        }

        public override bool IsEnabled(ConnectionControlStates states)
        {
            if (states== null || states.IsGroupSelected)
                return false;
            
            // Unlike the template conversion, sub-connections may be converted here. Only a group
            // or root selection, or a non-session item, disables it.
            return states.IsAllSessionType && !states.IsRootSelected;
        }

        public override bool IsVisible(ConnectionControlStates states)
        {
            if (states == null || states.IsGroupSelected || ArrayUtils.IsNullOrEmpty(states.CurrentConnections))
                return false;

            return states.CurrentConnections.All(CanBeConverted);
        }

        protected override bool DoExecute(Connection[] connections)
        {
            Reset();

            if (connections == null)
                return false;

            Connection[] convertedConnections = ConvertWithType(connections);

            // Null here covers both a canceled dialog and a missing type descriptor.
            if (convertedConnections == null)
                return false;

            MarkAsEdited(convertedConnections);

            return true;
        }

        private static bool CanBeConverted(Connection connection)
        {
            return SecurityManager.CanEdit(connection).Result;
        }

        private static Connection[] ConvertWithType(Connection[] connections)
        {
            IConvertWithTypeResult result = Kernel.UIService.ShowRefactoringConvertWithType();

            if (result.Canceled)
                return null;

            List<Connection> list = new List<Connection>();
            ConnectionTypeDescriptor selectedTypeDescriptor = result.SelectedTypeDescriptor;

            // A dialog result without a type descriptor is treated as a cancel.
            if (selectedTypeDescriptor == null)
                return null;

            ConnectionType selectedConnectionType = selectedTypeDescriptor.ConnectionType;
            // The selected detail ID plays two roles below. It becomes the sub-type name for
            // protocol configurations and the sub-template key for every other type.
            string subConnectionTypeName = result.SelectedDetailID;

            foreach(Connection conversionEntry in connections)
            {
                Connection newConnection = conversionEntry.Clone(true, true);

                newConnection.ConnectionType = selectedConnectionType;

                // Protocol configuration entries keep the detail as their sub-type. For any other
                // type, the old sub-type and add-on properties are emptied before ApplySubTemplate
                // runs.
                if (selectedConnectionType == ConnectionType.ProtocolConfiguration)
                {
                    newConnection.ConnectionSubType = subConnectionTypeName;
                }
                else
                {
                    newConnection.ConnectionSubType = string.Empty;
                    newConnection.AddOn.Properties = string.Empty;
                    selectedTypeDescriptor.ApplySubTemplate(newConnection, subConnectionTypeName);
                }
               
                // Copied after ApplySubTemplate, so the source's host, user name, domain and
                // password replace any values the sub-template set for them.
                newConnection.Host = conversionEntry.Host;
                newConnection.HostUserName = conversionEntry.HostUserName;
                newConnection.HostDomain = conversionEntry.HostDomain;
                newConnection.HostPassword = conversionEntry.HostPassword;

                list.Add(newConnection);
            }

            return list.ToArray();
        }
    }    
}
