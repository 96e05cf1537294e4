/*
 * Measures the capacity, free space or caller-usable free space of the volume behind a path. It
 * returns that figure as unit-labelled text, as a number scaled to KB, MB or GB, or as a raw byte
 * count. Local paths are read through DriveInfo, while UNC paths are checked with
 * DiskInfoManager.PathExists and then measured with its GetDiskFreeSpaceEx. Every getter starts
 * from a byte count of 0, optionally converts it, and has a catch-all that yields null for text
 * and 0 for numbers. The converters move from KB to MB to GB only when the truncated value in the
 * smaller unit exceeds 1000, although the divisors are powers of 1024.
 */
using System;
using System.IO;

namespace Importer
{
  /// <summary>
  /// All public members are static, so callers use them without an instance. The method name picks
  /// the quantity: total, total free or available free. The M prefix or Byte suffix picks the
  /// output form.
  /// </summary>
  internal class DiskInfoGetter
  {
    private StringLoader stringLoader = (StringLoader) (System.Windows.Application.Current.Resources["StringLoaderKey"] as System.Windows.Data.ObjectDataProvider).Data;

    /// <summary>
    /// Returns the volume capacity as text from DiskSpaceFormatConvert_Truncate. A drive that is
    /// not ready, or a UNC path that PathExists rejects, is reported as a formatted zero. Any
    /// exception, such as DriveInfo rejecting the path, gives null.
    /// </summary>
    public static string GetDiskTotalSize(string path)
    {
      double byteCount = 0.0;
      string sizeText = null;
      try
      {
        // DriveInfo is built from a drive name, so UNC share paths are measured through
        // DiskInfoManager instead.
        if (!OnimushaUICommon.DiskInfoManager.IsUNCPath(path))
        {
          DriveInfo driveInfo = new DriveInfo(path);
          // TotalSize throws an IOException on a drive that is not ready, such as an empty optical
          // drive. Skipping the read leaves byteCount at 0.
          if (driveInfo.IsReady)
          {
            byteCount = driveInfo.TotalSize;
          }
        }
        else
        {
          // The three outputs start at 0, so a path that PathExists rejects still yields a defined
          // result of 0 bytes.
          long FreeBytesAvailable = 0L;
          long TotalNumberOfBytes = 0L;
          long TotalNumberOfFreeBytes = 0L;
          if (OnimushaUICommon.DiskInfoManager.PathExists(path))
            OnimushaUICommon.DiskInfoManager.GetDiskFreeSpaceEx(path, out FreeBytesAvailable, out TotalNumberOfBytes, out TotalNumberOfFreeBytes);
          // Of the three outputs only the total size is used here.
          byteCount = TotalNumberOfBytes;
        }
        // Example: a volume of 536,870,912,000 bytes is 524,288,000 KB and 512,000 MB, both above
        // 1000. It is exactly 500 GB, which is not above 1000 but rounds above 100, so 500 is
        // passed to the GB format.
        sizeText = DiskInfoGetter.DiskSpaceFormatConvert_Truncate(byteCount);
      }
      catch
      {
      }
      return sizeText;
    }

    /// <summary>
    /// Same flow as GetDiskTotalSize, but it reports all free bytes on the volume: TotalFreeSpace
    /// for local drives and TotalNumberOfFreeBytes for UNC paths.
    /// </summary>
    public static string GetDiskTotalFreeSpace(string path)
    {
      double byteCount = 0.0;
      string sizeText = null;
      try
      {
        if (!OnimushaUICommon.DiskInfoManager.IsUNCPath(path))
        {
          DriveInfo driveInfo = new DriveInfo(path);
          if (driveInfo.IsReady)
          {
            byteCount = driveInfo.TotalFreeSpace;
          }
        }
        else
        {
          long FreeBytesAvailable = 0L;
          long TotalNumberOfBytes = 0L;
          long TotalNumberOfFreeBytes = 0L;
          if (OnimushaUICommon.DiskInfoManager.PathExists(path))
            OnimushaUICommon.DiskInfoManager.GetDiskFreeSpaceEx(path, out FreeBytesAvailable, out TotalNumberOfBytes, out TotalNumberOfFreeBytes);
          byteCount = TotalNumberOfFreeBytes;
        }
        sizeText = DiskInfoGetter.DiskSpaceFormatConvert_Truncate(byteCount);
      }
      catch
      {
      }
      return sizeText;
    }

    /// <summary>
    /// Reports the free space available to the caller, which a quota or reserved space can make
    /// smaller than GetDiskTotalFreeSpace.
    /// </summary>
    public static string GetDiskAvailableFreeSpace(string path)
    {
      double byteCount = 0.0;
      string sizeText = null;
      try
      {
        if (!OnimushaUICommon.DiskInfoManager.IsUNCPath(path))
        {
          DriveInfo driveInfo = new DriveInfo(path);
          if (driveInfo.IsReady)
          {
            byteCount = driveInfo.AvailableFreeSpace;
          }
        }
        else
        {
          long FreeBytesAvailable = 0L;
          long TotalNumberOfBytes = 0L;
          long TotalNumberOfFreeBytes = 0L;
          if (OnimushaUICommon.DiskInfoManager.PathExists(path))
            OnimushaUICommon.DiskInfoManager.GetDiskFreeSpaceEx(path, out FreeBytesAvailable, out TotalNumberOfBytes, out TotalNumberOfFreeBytes);
          // FreeBytesAvailable is the UNC counterpart of DriveInfo.AvailableFreeSpace read in the
          // local branch.
          byteCount = FreeBytesAvailable;
        }
        sizeText = DiskInfoGetter.DiskSpaceFormatConvert_Truncate(byteCount);
      }
      catch
      {
      }
      return sizeText;
    }

    /// <summary>
    /// Measures the same caller-usable free space as GetDiskAvailableFreeSpace. Only the final
    /// conversion differs: DiskSpaceFormatConvert_TruncateEx always shows one decimal for values at
    /// or below 100 in the chosen unit.
    /// </summary>
    public static string GetDiskAvailableFreeSpaceEx(string path)
    {
      double byteCount = 0.0;
      string sizeText = null;
      try
      {
        if (!OnimushaUICommon.DiskInfoManager.IsUNCPath(path))
        {
          DriveInfo driveInfo = new DriveInfo(path);
          if (driveInfo.IsReady)
          {
            byteCount = driveInfo.AvailableFreeSpace;
          }
        }
        else
        {
          long FreeBytesAvailable = 0L;
          long TotalNumberOfBytes = 0L;
          long TotalNumberOfFreeBytes = 0L;
          if (OnimushaUICommon.DiskInfoManager.PathExists(path))
            OnimushaUICommon.DiskInfoManager.GetDiskFreeSpaceEx(path, out FreeBytesAvailable, out TotalNumberOfBytes, out TotalNumberOfFreeBytes);
          byteCount = FreeBytesAvailable;
        }
        sizeText = DiskInfoGetter.DiskSpaceFormatConvert_TruncateEx(byteCount);
      }
      catch
      {
      }
      return sizeText;
    }

    /// <summary>
    /// Chooses the unit, then cuts digits instead of rounding. At or below 100 in that unit one
    /// decimal is kept; above 100 only the whole number is kept. Zero bytes stays in KB and gives
    /// 0. There is no unit above GB, so 2,199,023,255,552 bytes (2048 GB) is shown as 2048 GB.
    /// </summary>
    public static string DiskSpaceFormatConvert_Truncate(double dByte)
    {
      string sizeText = null;
      // Whole units are compared with 1000 while the divisors are 1024. So 1,025,024 bytes (1001
      // KB) moves to MB as 0.9775 and is cut to 0.9.
      if (Math.Truncate(dByte / 1024.0) > 1000.0)
      {
        if (Math.Truncate(dByte / 1048576.0) > 1000.0)
        {
          if (Math.Truncate(dByte / 1073741824.0) > 1000.0)
          {
            sizeText = string.Format(MessageBoxManager.EXP_GENERAL_FILE_SIZE_GB, Math.Truncate(dByte / 1073741824.0));
          }
          else if (Math.Round(dByte / 1073741824.0, 1) > 100.0)
          {
            sizeText = string.Format(MessageBoxManager.EXP_GENERAL_FILE_SIZE_GB, Math.Truncate(dByte / 1073741824.0));
          }
          else
          {
            // Only values whose one-decimal rounding is at most 100 reach this branch. They keep
            // one decimal by cutting, so 5.25 GB becomes 5.2.
            double truncated = Math.Truncate(dByte / 1073741824.0 * 10.0) / 10.0;
            sizeText = string.Format(MessageBoxManager.EXP_GENERAL_FILE_SIZE_GB, truncated);
          }
        }
        else if (Math.Round(dByte / 1048576.0, 1) > 100.0)
        {
          sizeText = string.Format(MessageBoxManager.EXP_GENERAL_FILE_SIZE_MB, Math.Truncate(dByte / 1048576.0));
        }
        else
        {
          double truncated = Math.Truncate(dByte / 1048576.0 * 10.0) / 10.0;
          sizeText = string.Format(MessageBoxManager.EXP_GENERAL_FILE_SIZE_MB, truncated);
        }
      }
      else if (Math.Round(dByte / 1024.0, 1) > 100.0)
      {
        // Values that round above 100 KB drop the decimal entirely, so 512.7 KB is shown as 512.
        sizeText = string.Format(MessageBoxManager.EXP_GENERAL_FILE_SIZE_KB, Math.Truncate(dByte / 1024.0));
      }
      else
      {
        double truncated = Math.Truncate(dByte / 1024.0 * 10.0) / 10.0;
        sizeText = string.Format(MessageBoxManager.EXP_GENERAL_FILE_SIZE_KB, truncated);
      }
      return sizeText;
    }

    /// <summary>
    /// Uses the same thresholds as DiskSpaceFormatConvert_Truncate. Values at or below 100 are
    /// first turned into strings with a fixed one-decimal pattern, so exactly 5 GB is shown as 5.0
    /// rather than 5. The pattern uses the current culture's decimal separator.
    /// </summary>
    public static string DiskSpaceFormatConvert_TruncateEx(double dByte)
    {
      string sizeText = null;
      if (Math.Truncate(dByte / 1024.0) > 1000.0)
      {
        if (Math.Truncate(dByte / 1048576.0) > 1000.0)
        {
          if (Math.Truncate(dByte / 1073741824.0) > 1000.0)
          {
            sizeText = string.Format(MessageBoxManager.EXP_GENERAL_FILE_SIZE_GB, Math.Truncate(dByte / 1073741824.0));
          }
          else if (Math.Round(dByte / 1073741824.0, 1) > 100.0)
          {
            sizeText = string.Format(MessageBoxManager.EXP_GENERAL_FILE_SIZE_GB, Math.Truncate(dByte / 1073741824.0));
          }
          else if (Math.Round(dByte / 1073741824.0, 1) > 10.0)
          {
            double truncated = Math.Truncate(dByte / 1073741824.0 * 10.0) / 10.0;
            // Values reach this branch only when they round above 10, which means at least 10.05.
            // After cutting they are 10.0 or more, so 10.06 prints as 10.0.
            sizeText = string.Format(MessageBoxManager.EXP_GENERAL_FILE_SIZE_GB, truncated.ToString("00.0"));
          }
          else
          {
            double truncated = Math.Truncate(dByte / 1073741824.0 * 10.0) / 10.0;
            sizeText = string.Format(MessageBoxManager.EXP_GENERAL_FILE_SIZE_GB, truncated.ToString("0.0"));
          }
        }
        else if (Math.Round(dByte / 1048576.0, 1) > 100.0)
        {
          sizeText = string.Format(MessageBoxManager.EXP_GENERAL_FILE_SIZE_MB, Math.Truncate(dByte / 1048576.0));
        }
        else if (Math.Round(dByte / 1048576.0, 1) > 10.0)
        {
          double truncated = Math.Truncate(dByte / 1048576.0 * 10.0) / 10.0;
          sizeText = string.Format(MessageBoxManager.EXP_GENERAL_FILE_SIZE_MB, truncated.ToString("00.0"));
        }
        else
        {
          double truncated = Math.Truncate(dByte / 1048576.0 * 10.0) / 10.0;
          sizeText = string.Format(MessageBoxManager.EXP_GENERAL_FILE_SIZE_MB, truncated.ToString("0.0"));
        }
      }
      else if (Math.Round(dByte / 1024.0, 1) > 100.0)
      {
        sizeText = string.Format(MessageBoxManager.EXP_GENERAL_FILE_SIZE_KB, Math.Truncate(dByte / 1024.0));
      }
      else if (Math.Round(dByte / 1024.0, 1) > 10.0)
      {
        double truncated = Math.Truncate(dByte / 1024.0 * 10.0) / 10.0;
        sizeText = string.Format(MessageBoxManager.EXP_GENERAL_FILE_SIZE_KB, truncated.ToString("00.0"));
      }
      else
      {
        double truncated = Math.Truncate(dByte / 1024.0 * 10.0) / 10.0;
        sizeText = string.Format(MessageBoxManager.EXP_GENERAL_FILE_SIZE_KB, truncated.ToString("0.0"));
      }
      return sizeText;
    }

    /// <summary>
    /// Chooses units like DiskSpaceFormatConvert_Truncate but rounds with Math.Round, whose default
    /// midpoint rule rounds to even. For example, 100.5 KB gives 100 and 1.96 GB gives 2. Values
    /// above 1000 GB are still cut rather than rounded.
    /// </summary>
    public static string DiskSpaceFormatConvert_Round(double dByte)
    {
      string sizeText = null;
      if (Math.Truncate(dByte / 1024.0) > 1000.0)
      {
        if (Math.Truncate(dByte / 1048576.0) > 1000.0)
        {
          if (Math.Truncate(dByte / 1073741824.0) > 1000.0)
          {
            sizeText = string.Format(MessageBoxManager.EXP_GENERAL_FILE_SIZE_GB, Math.Truncate(dByte / 1073741824.0));
          }
          else if (Math.Round(dByte / 1073741824.0, 1) > 100.0)
          {
            sizeText = string.Format(MessageBoxManager.EXP_GENERAL_FILE_SIZE_GB, Math.Round(dByte / 1073741824.0, 0));
          }
          else
            sizeText = string.Format(MessageBoxManager.EXP_GENERAL_FILE_SIZE_GB, Math.Round(dByte / 1073741824.0, 1));
        }
        else if (Math.Round(dByte / 1048576.0, 1) > 100.0)
          sizeText = string.Format(MessageBoxManager.EXP_GENERAL_FILE_SIZE_MB, Math.Round(dByte / 1048576.0, 0));
        else
          sizeText = string.Format(MessageBoxManager.EXP_GENERAL_FILE_SIZE_MB, Math.Round(dByte / 1048576.0, 1));
      }
      else if (Math.Round(dByte / 1024.0, 1) > 100.0)
        sizeText = string.Format(MessageBoxManager.EXP_GENERAL_FILE_SIZE_KB, Math.Round(dByte / 1024.0, 0));
      else
        sizeText = string.Format(MessageBoxManager.EXP_GENERAL_FILE_SIZE_KB, Math.Round(dByte / 1024.0, 1));
      return sizeText;
    }

    /// <summary>
    /// Returns capacity as a number in whatever unit MDiskSpaceFormatConvert picks. The unit itself
    /// is not returned, so the number can only be read with those same thresholds in mind. Any
    /// exception gives 0.
    /// </summary>
    public static double MGetDiskTotalSize(string path)
    {
      double byteCount = 0.0;
      double size = 0.0;
      try
      {
        if (!OnimushaUICommon.DiskInfoManager.IsUNCPath(path))
        {
          DriveInfo driveInfo = new DriveInfo(path);
          if (driveInfo.IsReady)
          {
            byteCount = driveInfo.TotalSize;
          }
        }
        else
        {
          long FreeBytesAvailable = 0L;
          long TotalNumberOfBytes = 0L;
          long TotalNumberOfFreeBytes = 0L;
          if (OnimushaUICommon.DiskInfoManager.PathExists(path))
            OnimushaUICommon.DiskInfoManager.GetDiskFreeSpaceEx(path, out FreeBytesAvailable, out TotalNumberOfBytes, out TotalNumberOfFreeBytes);
          byteCount = TotalNumberOfBytes;
        }
        size = DiskInfoGetter.MDiskSpaceFormatConvert(byteCount);
      }
      catch
      {
      }
      return size;
    }

    /// <summary>
    /// Numeric counterpart of GetDiskTotalFreeSpace. It gives 0 when the volume cannot be read.
    /// </summary>
    public static double MGetDiskTotalFreeSpace(string path)
    {
      double byteCount = 0.0;
      double size = 0.0;
      try
      {
        if (!OnimushaUICommon.DiskInfoManager.IsUNCPath(path))
        {
          DriveInfo driveInfo = new DriveInfo(path);
          if (driveInfo.IsReady)
          {
            byteCount = driveInfo.TotalFreeSpace;
          }
        }
        else
        {
          long FreeBytesAvailable = 0L;
          long TotalNumberOfBytes = 0L;
          long TotalNumberOfFreeBytes = 0L;
          if (OnimushaUICommon.DiskInfoManager.PathExists(path))
            OnimushaUICommon.DiskInfoManager.GetDiskFreeSpaceEx(path, out FreeBytesAvailable, out TotalNumberOfBytes, out TotalNumberOfFreeBytes);
          byteCount = TotalNumberOfFreeBytes;
        }
        size = DiskInfoGetter.MDiskSpaceFormatConvert(byteCount);
      }
      catch
      {
      }
      return size;
    }

    /// <summary>
    /// Numeric counterpart of GetDiskAvailableFreeSpace, cut rather than rounded by
    /// MDiskSpaceFormatConvert.
    /// </summary>
    public static double MGetDiskAvailableFreeSpace(string path)
    {
      double byteCount = 0.0;
      double size = 0.0;
      try
      {
        if (!OnimushaUICommon.DiskInfoManager.IsUNCPath(path))
        {
          DriveInfo driveInfo = new DriveInfo(path);
          if (driveInfo.IsReady)
          {
            byteCount = driveInfo.AvailableFreeSpace;
          }
        }
        else
        {
          long FreeBytesAvailable = 0L;
          long TotalNumberOfBytes = 0L;
          long TotalNumberOfFreeBytes = 0L;
          if (OnimushaUICommon.DiskInfoManager.PathExists(path))
            OnimushaUICommon.DiskInfoManager.GetDiskFreeSpaceEx(path, out FreeBytesAvailable, out TotalNumberOfBytes, out TotalNumberOfFreeBytes);
          byteCount = FreeBytesAvailable;
        }
        size = DiskInfoGetter.MDiskSpaceFormatConvert(byteCount);
      }
      catch
      {
      }
      return size;
    }

    /// <summary>
    /// Numeric form of DiskSpaceFormatConvert_Round, with the same branches and rounding but no
    /// unit attached. So 2 GB and 2 MB both come back as 2.
    /// </summary>
    public static double MDiskSpaceFormatConvert_Round(double dByte)
    {
      double size = 0.0;
      if (Math.Truncate(dByte / 1024.0) > 1000.0)
      {
        if (Math.Truncate(dByte / 1048576.0) > 1000.0)
        {
          if (Math.Truncate(dByte / 1073741824.0) > 1000.0)
          {
            size = Math.Truncate(dByte / 1073741824.0);
          }
          else if (Math.Round(dByte / 1073741824.0, 1) > 100.0)
          {
            size = Math.Round(dByte / 1073741824.0, 0);
          }
          else
            size = Math.Round(dByte / 1073741824.0, 1);
        }
        else if (Math.Round(dByte / 1048576.0, 1) > 100.0)
          size = Math.Round(dByte / 1048576.0, 0);
        else
          size = Math.Round(dByte / 1048576.0, 1);
      }
      else if (Math.Round(dByte / 1024.0, 1) > 100.0)
        size = Math.Round(dByte / 1024.0, 0);
      else
        size = Math.Round(dByte / 1024.0, 1);
      return size;
    }

    /// <summary>
    /// Numeric form of DiskSpaceFormatConvert_Truncate, used by the M getters. Example:
    /// 3,758,096,384 bytes is 3584 MB, above 1000, so it moves to GB as exactly 3.5 and returns
    /// 3.5.
    /// </summary>
    public static double MDiskSpaceFormatConvert(double dByte)
    {
      double size = 0.0;
      if (Math.Truncate(dByte / 1024.0) > 1000.0)
      {
        if (Math.Truncate(dByte / 1048576.0) > 1000.0)
        {
          if (Math.Truncate(dByte / 1073741824.0) > 1000.0)
          {
            size = Math.Truncate(dByte / 1073741824.0);
          }
          else if (Math.Round(dByte / 1073741824.0, 1) > 100.0)
          {
            size = Math.Truncate(dByte / 1073741824.0);
          }
          else
            size = Math.Truncate(dByte / 1073741824.0 * 10.0) / 10.0;
        }
        else if (Math.Round(dByte / 1048576.0, 1) > 100.0)
          size = Math.Truncate(dByte / 1048576.0);
        else
          size = Math.Truncate(dByte / 1048576.0 * 10.0) / 10.0;
      }
      else if (Math.Round(dByte / 1024.0, 1) > 100.0)
        size = Math.Truncate(dByte / 1024.0);
      else
        size = Math.Truncate(dByte / 1024.0 * 10.0) / 10.0;
      return size;
    }

    /// <summary>
    /// Returns the raw total byte count, converted from the long sources to double without scaling.
    /// It gives 0 when the drive is not ready, the UNC path is rejected or any exception occurs.
    /// </summary>
    public static double GetDiskTotalByte(string path)
    {
      double byteCount = 0.0;
      try
      {
        if (!OnimushaUICommon.DiskInfoManager.IsUNCPath(path))
        {
          DriveInfo driveInfo = new DriveInfo(path);
          if (driveInfo.IsReady)
          {
            byteCount = driveInfo.TotalSize;
          }
        }
        else
        {
          long FreeBytesAvailable = 0L;
          long TotalNumberOfBytes = 0L;
          long TotalNumberOfFreeBytes = 0L;
          if (OnimushaUICommon.DiskInfoManager.PathExists(path))
            OnimushaUICommon.DiskInfoManager.GetDiskFreeSpaceEx(path, out FreeBytesAvailable, out TotalNumberOfBytes, out TotalNumberOfFreeBytes);
          byteCount = TotalNumberOfBytes;
        }
      }
      catch
      {
      }
      return byteCount;
    }

    /// <summary>
    /// Raw counterpart of GetDiskTotalFreeSpace, in bytes, with the same zero results on failure.
    /// </summary>
    public static double GetDiskTotalFreeByte(string path)
    {
      double byteCount = 0.0;
      try
      {
        if (!OnimushaUICommon.DiskInfoManager.IsUNCPath(path))
        {
          DriveInfo driveInfo = new DriveInfo(path);
          if (driveInfo.IsReady)
          {
            byteCount = driveInfo.TotalFreeSpace;
          }
        }
        else
        {
          long FreeBytesAvailable = 0L;
          long TotalNumberOfBytes = 0L;
          long TotalNumberOfFreeBytes = 0L;
          if (OnimushaUICommon.DiskInfoManager.PathExists(path))
            OnimushaUICommon.DiskInfoManager.GetDiskFreeSpaceEx(path, out FreeBytesAvailable, out TotalNumberOfBytes, out TotalNumberOfFreeBytes);
          byteCount = TotalNumberOfFreeBytes;
        }
      }
      catch
      {
      }
      return byteCount;
    }

    /// <summary>
    /// Raw counterpart of GetDiskAvailableFreeSpace, in bytes, with the same zero results on
    /// failure.
    /// </summary>
    public static double GetDiskAvailableFreeByte(string path)
    {
      double byteCount = 0.0;
      try
      {
        if (!OnimushaUICommon.DiskInfoManager.IsUNCPath(path))
        {
          DriveInfo driveInfo = new DriveInfo(path);
          if (driveInfo.IsReady)
          {
            byteCount = driveInfo.AvailableFreeSpace;
          }
        }
        else
        {
          long FreeBytesAvailable = 0L;
          long TotalNumberOfBytes = 0L;
          long TotalNumberOfFreeBytes = 0L;
          if (OnimushaUICommon.DiskInfoManager.PathExists(path))
            OnimushaUICommon.DiskInfoManager.GetDiskFreeSpaceEx(path, out FreeBytesAvailable, out TotalNumberOfBytes, out TotalNumberOfFreeBytes);
          byteCount = FreeBytesAvailable;
        }
      }
      catch
      {
      }
      return byteCount;
    }
  }
}
