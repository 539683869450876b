using System;
using System.Collections.Generic;
using System.Net;
using System.Xml.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Synchronizes the instances of Amazon EC2: asks the EC2 endpoint in the synchronizer's host (DescribeInstances) and makes an RDP entry per running instance.
    /// </summary>
    public class EC2SyncDescriptor : SyncTypeDescriptor
    {
        #region Constructor
        public EC2SyncDescriptor()
        {
            this.ConnectionType = SyncConnectionType.AmazonEC2;
            this.Name = "Amazon EC2";
            this.SubType = string.Empty;
        }
        #endregion

        #region Methods
        protected override Connection[] Discover(Connection synchronizer)
        {
            if (string.IsNullOrEmpty(synchronizer.Host))
            {
                return new Connection[0];
            }

            string xml;
            using (var client = new WebClient())
            {
                xml = client.DownloadString(synchronizer.Host.TrimEnd('/') + "/?Action=DescribeInstances&Version=2016-11-15");
            }

            return EC2SyncDescriptor.ParseInstances(xml, synchronizer);
        }

        internal static Connection[] ParseInstances(string xml, Connection synchronizer)
        {
            var result = new List<Connection>();
            var document = XDocument.Parse(xml);
            foreach (var instance in document.Descendants())
            {
                if (instance.Name.LocalName != "item" || EC2SyncDescriptor.Value(instance, "instanceId") == null)
                {
                    continue;
                }

                var state = instance.Element(instance.Name.Namespace + "instanceState");
                if (state != null && EC2SyncDescriptor.Value(state, "name") != "running")
                {
                    continue;
                }

                var host = EC2SyncDescriptor.Value(instance, "dnsName") ?? EC2SyncDescriptor.Value(instance, "ipAddress") ?? EC2SyncDescriptor.Value(instance, "privateIpAddress");
                if (string.IsNullOrEmpty(host))
                {
                    continue;
                }

                var name = EC2SyncDescriptor.Value(instance, "instanceId");
                var tags = instance.Element(instance.Name.Namespace + "tagSet");
                if (tags != null)
                {
                    foreach (var tag in tags.Elements())
                    {
                        if (EC2SyncDescriptor.Value(tag, "key") == "Name" && !string.IsNullOrEmpty(EC2SyncDescriptor.Value(tag, "value")))
                        {
                            name = EC2SyncDescriptor.Value(tag, "value");
                        }
                    }
                }

                result.Add(new Connection
                {
                    Name = name,
                    Host = host,
                    ConnectionType = Daldevel.RemoteDesktopManager.ConnectionType.RDPConfigured,
                    Group = synchronizer.Group,
                    RepositoryID = synchronizer.RepositoryID,
                    IsPrivate = synchronizer.IsPrivate,
                    CreationSource = synchronizer.ID.ToString(),
                });
            }

            return result.ToArray();
        }

        private static string Value(XElement element, string name)
        {
            var child = element.Element(element.Name.Namespace + name);
            return string.IsNullOrEmpty(child?.Value) ? null : child.Value;
        }
        #endregion
    }
}
