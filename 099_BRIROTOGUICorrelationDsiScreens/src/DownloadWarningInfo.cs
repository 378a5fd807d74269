using System;
using System.Collections.Generic;
using System.Linq;
using ElnoVan;
using BRIROTO.StdDrive.DSI;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DSI.MultiDrive_Modbus;

namespace BRIROTO.GUI.Correlation.DsiScreens
{
    /// <summary>
    /// Contains the info needed to determine diffs between the project and device when downloading to a device.
    /// </summary>
    public class DownloadWarningInfo
    {
        /// <summary>
        /// Builds the download warning for a project node and the connected node. ContainsDiffs is
        /// set when any device type, rating or revision mismatch exists, or when a multi-drive
        /// project has Modbus master or per-port drive address differences.
        /// </summary>
        public static DownloadWarningInfo DetermineDiffs(IDsiNode projectNode, IDsiNode otherNode)
        {
            var downloadInfo = new DownloadWarningInfo(projectNode, otherNode);

            //
            // Gather device diffs
            //
            downloadInfo.DeviceDifferences = WarningForm.DetermineDeviceDifferences(projectNode, otherNode);

            //
            // Indicate diffs
            //
            if (downloadInfo.DeviceDifferences.DeviceTypeMismatches.Count > 0 || downloadInfo.DeviceDifferences.RatingMismatches.Count > 0 ||
                downloadInfo.DeviceDifferences.RevisionMismatches.Count > 0)
            {
                downloadInfo.ContainsDiffs = true;
            }

            //
            // Gather modbus diffs
            //
            if (projectNode.IsMultiDrive)
            {
                IDsiCommModbus projMultiDriveCommModbus = null, onlineMultiDriveCommModbus = null;
                // If either primary module lacks Modbus comm data, this returns early.
                // MasterDifferences then stays null and SlaveDifferences is never assigned, so
                // callers must handle both being null.
                if (!projectNode.PrimaryModule.Data_TryGetValue(out projMultiDriveCommModbus)) return downloadInfo;
                if (!otherNode.PrimaryModule.Data_TryGetValue(out onlineMultiDriveCommModbus)) return downloadInfo;

                // The master list holds the drive count difference plus one entry per drive
                // address index that differs.
                downloadInfo.MasterDifferences = GetCommModbusDiffs(projMultiDriveCommModbus, onlineMultiDriveCommModbus);
                if (downloadInfo.MasterDifferences.Count > 0) downloadInfo.ContainsDiffs = true;

                // Keyed by port number, so each port contributes at most one address mismatch.
                downloadInfo.SlaveDifferences = GetDriveModbusDiffs(projectNode, otherNode);
                if (downloadInfo.SlaveDifferences.Count > 0) downloadInfo.ContainsDiffs = true;
            }

            return downloadInfo;
        }

        /// <summary>
        /// Compares the drive Modbus node address on every port of both nodes. A port present on
        /// only one side is reported against Missing, and only when that side's module carries
        /// drive Modbus data. Ports without that data on either side are skipped.
        /// </summary>
        private static Dictionary<int, Mismatch> GetDriveModbusDiffs(IDsiNode projectNode, IDsiNode otherNode)
        {
            //
            // Create dictionary for differences
            //
            var diffs = new Dictionary<int, Mismatch>();

            //
            // List of ports to remove modules for after compare
            //
            var portsToRemove = new List<byte>(otherNode.Ports.Keys);

            //
            // Get differences
            //
            foreach (var pair in projectNode.Ports)
            {
                //
                // Drive modbus variables
                //
                IDsiDriveModbus projDriveModbus = null, otherDriveModbus = null;

                //
                // IF the other node does not contain the port, add a difference for the missing port
                // ELSE compare the two modules
                //
                if (!otherNode.Ports.ContainsKey(pair.Key))
                {
                    // A project-only port with no drive Modbus data is not a Modbus difference, so
                    // nothing is added.
                    if (pair.Value.Data_TryGetValue(out projDriveModbus))
                    {
                        diffs.Add(pair.Key,
                                    new Mismatch(
                                        projDriveModbus.CommNodeAddr.Parameter.Name,
                                        projDriveModbus.CommNodeAddr.Parameter.ScaledValue.LastRead.Value_String,
                                        Properties.Resources.Missing
                                    ));
                    }
                }
                else
                {
                    //
                    // The port exists in both the project and other node
                    //
                    pair.Value.Data_TryGetValue(out projDriveModbus);
                    // The try results are ignored on purpose. A failed lookup leaves the variable
                    // null, which the null checks below treat as the address being absent on that
                    // side.
                    otherNode.Ports[pair.Key].Data_TryGetValue(out otherDriveModbus);

                    //
                    // Remove so we do not get duplicates later
                    //
                    portsToRemove.Remove(pair.Key);

                    //
                    // IF both DriveCommModbus variables are null then skip this node OR IF both DriveCommModbus variables are not null then compare their information.
                    //
                    if (projDriveModbus.IsNull() && otherDriveModbus.IsNull())
                    {
                        //
                        // Skip commnodeaddr in both nodes because there is nothing to do
                        //
                    }
                    else if (projDriveModbus.IsNull() && otherDriveModbus.IsNotNull())
                    {
                        diffs.Add(pair.Key,
                                    new Mismatch(
                                        otherDriveModbus.CommNodeAddr.Parameter.Name,
                                        Properties.Resources.Missing,
                                        otherDriveModbus.CommNodeAddr.Parameter.ScaledValue.LastRead.Value_String
                                    ));
                    }
                    else if (projDriveModbus.IsNotNull() && otherDriveModbus.IsNull())
                    {
                        diffs.Add(pair.Key,
                                    new Mismatch(
                                        projDriveModbus.CommNodeAddr.Parameter.Name,
                                        projDriveModbus.CommNodeAddr.Parameter.ScaledValue.LastRead.Value_String,
                                        Properties.Resources.Missing
                                    ));
                    }
                    else if (projDriveModbus.CommNodeAddr.Parameter.ScaledValue.LastRead.Value_Data != otherDriveModbus.CommNodeAddr.Parameter.ScaledValue.LastRead.Value_Data)
                    {
                        // Both sides have the address but the last-read values differ. The
                        // comparison casts to the base type so its equality operator is used.
                        diffs.Add(pair.Key,
                                    new Mismatch(
                                        projDriveModbus.CommNodeAddr.Parameter.Name,
                                        projDriveModbus.CommNodeAddr.Parameter.ScaledValue.LastRead.Value_String,
                                        otherDriveModbus.CommNodeAddr.Parameter.ScaledValue.LastRead.Value_String
                                    ));
                    }
                } // END else for comparing two modules
            } // END for each port

            //
            // Add items that only the otherNode has
            //
            foreach (var id in portsToRemove)
            {
                // At this point portsToRemove holds only ports that exist on the other node and
                // not in the project.
                IDsiDriveModbus moduleDriveModbus = null;
                if (otherNode.Ports[id].Data_TryGetValue(out moduleDriveModbus))
                {
                    diffs.Add(id,
                                new Mismatch(
                                    moduleDriveModbus.CommNodeAddr.Parameter.Name,
                                    Properties.Resources.Missing,
                                    moduleDriveModbus.CommNodeAddr.Parameter.ScaledValue.LastRead.Value_String
                                ));
                }
            }

            //
            // Return the list of mismatches
            //
            return diffs;
        }

        /// <summary>
        /// Compares the Modbus master of both nodes: the drive count, then the drive addresses
        /// index by index. If either master is null, an empty list is returned.
        /// </summary>
        private static List<Mismatch> GetCommModbusDiffs(IDsiCommModbus projCommModbus, IDsiCommModbus otherCommModbus)
        {
            //
            // Create a list for differences
            //
            var diffs = new List<Mismatch>();

            //
            // Verify that we can proceed
            //
            if (projCommModbus.ModbusMaster.IsNull() || otherCommModbus.ModbusMaster.IsNull()) return diffs;

            //
            // Store master comm modbus in easy to reference variables
            //
            var projMaster = projCommModbus.ModbusMaster;
            var otherMaster = otherCommModbus.ModbusMaster;

            //
            // Compare drive count. The drive count is the only thing we verify OTHER than the drive addresses themselves
            //
            if (projMaster.DriveCount.Parameter.IsNotNull() && otherMaster.DriveCount.Parameter.IsNotNull() &&
                projMaster.DriveCount.Parameter.ScaledValue.LastRead.Value_Data !=
                otherMaster.DriveCount.Parameter.ScaledValue.LastRead.Value_Data)
            {
                diffs.Add(new Mismatch(
                            projMaster.DriveCount.Parameter.Name,
                            projMaster.DriveCount.Parameter.ScaledValue.LastRead.Value_String,
                            otherMaster.DriveCount.Parameter.ScaledValue.LastRead.Value_String));
            }

            //
            // Determine the larger number of drive addresses between the two master modules
            //
            var anyDifferences = false;
            // Loops up to the longer address list. For example, 3 project addresses and 5 online
            // addresses give 5 iterations, and indexes 3 and 4 appear as Empty on the project
            // side.
            var numDriveAddresses = projMaster.DriveAddresses.Count >= otherMaster.DriveAddresses.Count ?
                projMaster.DriveAddresses.Count : otherMaster.DriveAddresses.Count;

            //
            // Loop for the number of drive addresses
            //
            for (var i = 0; i < numDriveAddresses; i++)
            {
                //
                // Determine if the index is contained in the drive addresses for the two different master modules
                //
                IDsiCommNodeAddr projNodeAddr = null;
                IDsiCommNodeAddr otherNodeAddr = null;
                if (i < projMaster.DriveAddresses.Count) projNodeAddr = projMaster.DriveAddresses[i];
                if (i < otherMaster.DriveAddresses.Count) otherNodeAddr = otherMaster.DriveAddresses[i];

                //
                // True if either of the node addr's are null and false if not null
                //
                var isNullProject = projNodeAddr.IsNull() || projNodeAddr.Parameter.IsNull();
                // An address entry with no parameter counts the same as a missing entry.
                var isNullOther = otherNodeAddr.IsNull() || otherNodeAddr.Parameter.IsNull();

                //
                // Verify null and compare values
                //
                if (!isNullProject || !isNullOther)
                {
                    //
                    // Comparing
                    //
                    if (!isNullProject && isNullOther)
                    {
                        // Empty is used here rather than Missing, so the master grid and the slave
                        // grid word an absent value differently.
                        diffs.Add(new Mismatch(
                                        projNodeAddr.Parameter.Name,
                                        projNodeAddr.Parameter.ScaledValue.LastRead.Value_String,
                                        Properties.Resources.Empty
                                        ));
                    }
                    else if (isNullProject && !isNullOther)
                    {
                        diffs.Add(new Mismatch(
                                        otherNodeAddr.Parameter.Name,
                                        Properties.Resources.Empty,
                                        otherNodeAddr.Parameter.ScaledValue.LastRead.Value_String
                                        ));
                    }
                    else if (projNodeAddr.Parameter.ScaledValue.LastRead.Value_Data != otherNodeAddr.Parameter.ScaledValue.LastRead.Value_Data)
                    {
                        diffs.Add(new Mismatch(
                                        projNodeAddr.Parameter.Name,
                                        projNodeAddr.Parameter.ScaledValue.LastRead.Value_String,
                                        otherNodeAddr.Parameter.ScaledValue.LastRead.Value_String
                                        ));
                    }
                } // END if
            } // END for

            //
            // Return the list of mismatches
            //
            return diffs;
        }

        /// <summary>
        /// MasterDifferences starts as null and only becomes a list when the multi-drive Modbus
        /// comparison runs.
        /// </summary>
        public DownloadWarningInfo(IDsiNode projectNode, IDsiNode otherNode)
        {
            ProjectNode = projectNode;
            OtherNode = otherNode;
            DeviceDifferences = new DeviceDiffs();
            ContainsDiffs = false;
            MasterDifferences = null;
        }

        public IDsiNode ProjectNode { get; private set; }

        public IDsiNode OtherNode { get; private set; }

        public DeviceDiffs DeviceDifferences { get; private set; }

        public List<Mismatch> MasterDifferences { get; private set; }

        public Dictionary<int, Mismatch> SlaveDifferences { get; private set; }

        public bool ContainsDiffs { get; private set; }
    }
}
