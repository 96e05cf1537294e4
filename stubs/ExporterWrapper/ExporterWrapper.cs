// Stand-in for the maker's ExporterWrapper assembly. See README, "Stubs".
// A media file's recorded date (the EXIF date of a photo) and a drive's display name ("Label (E:)").
using System;
using System.Drawing;
using System.IO;
using System.Text;

namespace ExporterWrapper
{
    /// <summary>Reads the recorded date/time of a media file.</summary>
    public class CMaterialAccessorWrapper
    {
        private const int PROPERTY_DATETIME_ORIGINAL = 0x9003;

        /// <summary>The EXIF original date ("yyyy:MM:dd HH:mm:ss") of a photo; "" when the file has none.</summary>
        public string GetRecDataTime(string filePath)
        {
            try
            {
                using (Image image = Image.FromFile(filePath))
                {
                    foreach (int id in image.PropertyIdList)
                    {
                        if (id == PROPERTY_DATETIME_ORIGINAL)
                        {
                            return Encoding.ASCII.GetString(image.GetPropertyItem(id).Value).TrimEnd('\0');
                        }
                    }
                }
            }
            catch (OutOfMemoryException)
            {
                // Not an image GDI+ can read (e.g. a movie file).
            }
            catch (IOException)
            {
            }
            return "";
        }
    }

    /// <summary>Disc drive information.</summary>
    public class CIDiscExporterWrapper
    {
        /// <summary>The drive's name for display: "Label (E:)", the drive type where it has no label.</summary>
        public bool GetDirveDisplayName(sbyte driveLetter, ref string label)
        {
            DriveInfo drive = new DriveInfo(((char)driveLetter).ToString());
            if (!drive.IsReady)
            {
                return false;
            }
            string volume = null;
            try
            {
                volume = drive.VolumeLabel;
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
            label = (string.IsNullOrEmpty(volume) ? drive.DriveType.ToString() : volume) + " (" + drive.Name.TrimEnd('\\') + ")";
            return true;
        }
    }
}
