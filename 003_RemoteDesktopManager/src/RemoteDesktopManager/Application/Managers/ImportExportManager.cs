/*
 * Handles import and export of connection entries, forwarding to ImportExportService: it builds a
 * connection from RDP file text and writes connections out as an RDM string, an RDM file or an RDP
 * file. The two RDM export methods take the same option set, except that only the string form
 * exposes showWaitProgress. The defaults are JSON output in the V2022_1 layout, no master key, and
 * groups, security groups and shortcuts left as they are.
 */
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Kernel;
using System.Security;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class ImportExportManager
    {
        /// <summary>
        /// Takes the RDP content as text, not a file path; the caller reads the file first.
        /// </summary>
        public static Connection BuildRDPConnection(string rdpContent)
        {
            return ImportExportService.BuildRDPConnection(rdpContent);
        }

        /// <summary>
        /// The optional arguments are fixed at each call site by C#, so a caller that passes only
        /// the first four gets Json, V2022_1, a null masterKey and showWaitProgress true.
        /// </summary>
        internal static string ExportToRDMString(Connection[] connections, bool includeCredentials, bool logExport, bool includeRelated, SecureString masterKey = null, bool removeAllGroups = false, bool includeSecurityGroups = false, bool excludeShortcuts = false, bool showWaitProgress = true, SerializationFormat serializationFormat= SerializationFormat.Json, RDMExportVersion version = RDMExportVersion.V2022_1)
        {
            return ImportExportService.ExportToRDMString(connections, includeCredentials, logExport, includeRelated, masterKey, removeAllGroups, includeSecurityGroups, excludeShortcuts, showWaitProgress, serializationFormat, version);
        }

        /// <summary>
        /// Unlike ExportToRDMString there is no showWaitProgress argument here, so the file export
        /// cannot turn it off through this method.
        /// </summary>
        internal static void ExportToRDMFile(string fileName, Connection[] connections, bool includeCredentials, bool logExport, bool includeRelated, SecureString masterKey = null, bool removeAllGroups = false, bool includeSecurityGroups = false, bool excludeShortcuts = false, SerializationFormat serializationFormat = SerializationFormat.Json, RDMExportVersion version = RDMExportVersion.V2022_1)
        {
            ImportExportService.ExportToRDMFile(fileName, connections, includeCredentials, logExport, includeRelated, masterKey, removeAllGroups, includeSecurityGroups, excludeShortcuts, serializationFormat, version);
        }    

        /// <summary>
        /// The master key is a plain string here, while the export methods take it as a
        /// SecureString.
        /// </summary>
        internal static string Unprotect(string content, string masterKey)
        {
            return ImportExportService.Unprotect(content, masterKey);
        }

        internal static void ExportToRDPFile(Connection connection, string fileName) => ImportExportService.ExportToRDPFile(connection, fileName);
    }
}
