// Stand-in for the maker's ImporterWrapper assembly: the AutoPlay device check. See README, "Stubs".
// The device type of a drive, told from its real drive type and the folders on it.
using System.IO;

namespace ImporterWrapper
{
    public enum deviceType
    {
        Unknown, DCFStill, Disk, SecureDisk, CDDVD, DVD, DVDR, DVDRW, BDMovie, BDRWMovie, BDROM
    }

    public class CDeviceChecker
    {
        /// <summary>
        /// Optical drive: BDMV → BDMovie, VIDEO_TS → DVD, else CDDVD. Other drives: a camcorder's
        /// video folders (AVCHD, PRIVATE\AVCHD, MP_ROOT) → Disk, DCIM → DCFStill. Anything else,
        /// or a drive that is missing or not ready → Unknown.
        /// </summary>
        public deviceType CheckDeviceType(string driveName)
        {
            try
            {
                DriveInfo drive = new DriveInfo(driveName);
                if (!drive.IsReady)
                {
                    return deviceType.Unknown;
                }
                string root = drive.RootDirectory.FullName;
                if (drive.DriveType == DriveType.CDRom)
                {
                    if (Directory.Exists(Path.Combine(root, "BDMV")))
                    {
                        return deviceType.BDMovie;
                    }
                    if (Directory.Exists(Path.Combine(root, "VIDEO_TS")))
                    {
                        return deviceType.DVD;
                    }
                    return deviceType.CDDVD;
                }
                if (Directory.Exists(Path.Combine(root, "AVCHD")) || Directory.Exists(Path.Combine(root, "PRIVATE", "AVCHD"))
                    || Directory.Exists(Path.Combine(root, "MP_ROOT")))
                {
                    return deviceType.Disk;
                }
                if (Directory.Exists(Path.Combine(root, "DCIM")))
                {
                    return deviceType.DCFStill;
                }
            }
            catch (System.ArgumentException)
            {
                // Not a drive name.
            }
            return deviceType.Unknown;
        }
    }
}
