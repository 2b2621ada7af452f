/*
 * Classifies a drive letter such as "E:" as a supported device or not, returning a status instead
 * of throwing for the expected failures. Cheap local checks run first: the name format, whether
 * the drive exists and whether it is removable. After that, WMI associations map the logical disk
 * to its partition, the partition's DiskIndex to a physical disk, and that disk's Model to one of
 * three accepted model names.
 */
using System;
using System.Management;
using System.IO;

namespace PomeraAccesser
{
    public class PAccess
    {
        /// <summary>
        /// Result of IsPomeraDrive, with one value for each early exit as well as the final
        /// verdict.
        /// </summary>
        public enum PomeraDriveStatus
        {
            PomeraDrive,
            NotPomeraDrive,
            NotDriveFound,
            ExceptionOccured,
            DriveNameFormatError,
            NotRemovable
        }

        public static PomeraDriveStatus IsPomeraDrive(string drvName)
        {
            bool driveName_Exist = false;
            ManagementObjectSearcher logical_disk_to_partition_searcher = new ManagementObjectSearcher("SELECT * FROM Win32_LogicalDiskToPartition");

            // Only one uppercase letter plus a colon passes, so "e:" or "E:\" is rejected here.
            if (!System.Text.RegularExpressions.Regex.IsMatch(drvName, @"^[A-Z]:$"))
            {
                return PomeraDriveStatus.DriveNameFormatError;
            }
            else if (!Directory.Exists(drvName))
            {
                return PomeraDriveStatus.NotDriveFound;
            }
            else if (new DriveInfo(drvName).DriveType != DriveType.Removable)
            {
                return PomeraDriveStatus.NotRemovable;
            }

            // Each association links a partition (Antecedent) to a logical disk (Dependent), and
            // only the one whose DeviceID equals drvName is followed.
            foreach (ManagementObject logical_disk_to_partition in logical_disk_to_partition_searcher.Get())
            {
                string logical_disk_path = logical_disk_to_partition["Dependent"].ToString();
                ManagementObject logical_disk = new ManagementObject(logical_disk_path);
                string logicalDiskDrvName = logical_disk["DeviceID"].ToString();

                // ターゲットの論理ディスクだったら
                if (logicalDiskDrvName.Equals(drvName))
                {
                    string disk_partition = logical_disk_to_partition["Antecedent"].ToString();
                    ManagementObject disk_partition_mo = new ManagementObject(disk_partition);
                    string diskId = "0";
                    // Any exception from reading DiskIndex or querying the disks becomes
                    // ExceptionOccured.
                    try
                    {
                        diskId = disk_partition_mo["DiskIndex"].ToString();

                        ManagementObjectSearcher disk_drive_searcher = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive");

                        foreach (ManagementObject disk_drive_mo in disk_drive_searcher.Get())
                        {
                            string deviceName = disk_drive_mo["Name"].ToString();
                            string modelName = disk_drive_mo["Model"].ToString();

                            // The physical disk is found by its name, so DiskIndex 1 matches
                            // "\\.\PHYSICALDRIVE1".
                            if (deviceName == "\\\\.\\PHYSICALDRIVE" + diskId)
                            {
                                driveName_Exist = true;
                                if (modelName == "DM10 USB Device" || modelName == "DM20 USB Device" || modelName == "DM5 USB Device")
                                    return PomeraDriveStatus.PomeraDrive;
                                else
                                    return PomeraDriveStatus.NotPomeraDrive;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        return PomeraDriveStatus.ExceptionOccured;
                    }
                }
            }

            // Both fall-through cases return NotDriveFound: no association matched the letter, or
            // one matched but no disk had the derived name.
            if (!driveName_Exist)
                return PomeraDriveStatus.NotDriveFound;

            return PomeraDriveStatus.NotDriveFound;
        }
    }
}
