/*
 * Builds the two lists of folders a user can pick from: one entry for each ready drive and one for
 * each subfolder of the user profile folder, each wrapped in a SelectableDirectory. The
 * constructor subscribes to every entry's PropertyChanged. sd_PropertyChanged then re-raises only
 * "SelectedDirectories" changes from this object, so anything bound to SelectedDirectories knows
 * to read it again. SelectedDirectories walks both lists lazily on each enumeration, so it
 * reflects the selection at that moment.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Importer
{
    /// <summary>
    /// Display List of Directory.
    /// </summary>
    class DLANLoadDirectoryData : INotifyPropertyChanged
    {
        // Initialize.
        public DLANLoadDirectoryData()
        {
            _drives = new List<SelectableDirectory>();
            _userfile = new List<SelectableDirectory>();
            DriveInfo[] drives = DriveInfo.GetDrives();

            // UserProfile.
            string userprofile = System.Environment.GetEnvironmentVariable("USERPROFILE");
            // DirectoryInfo throws on a null path, so construction fails when USERPROFILE is not
            // set. GetDirectories also throws if the profile folder cannot be listed.
            DirectoryInfo info = new System.IO.DirectoryInfo(userprofile);
            System.IO.DirectoryInfo[] dirs = info.GetDirectories();


            foreach (DriveInfo d in drives)
            {
                // Drives that are not ready, such as an optical drive with no disc, are left out
                // of Drives.
                if (d.IsReady == true)
                {
                    SelectableDirectory sd = new SelectableDirectory(d);
                    _drives.Add(sd);
                    sd.PropertyChanged += sd_PropertyChanged;
                }
            }

            foreach (DirectoryInfo d in dirs)
            {
                if (d.Exists)
                {
                    SelectableDirectory sd = new SelectableDirectory(d);
                    _userfile.Add(sd);
                    sd.PropertyChanged += sd_PropertyChanged;
                }
            }
        }

        public ReadOnlyCollection<SelectableDirectory> Drives
        {
            get
            {
                // Built once on first access. ReadOnlyCollection wraps the list instead of copying
                // it, and the same instance is returned every time.
                if (_roCache == null)
                {
                    _roCache = new ReadOnlyCollection<SelectableDirectory>(_drives);
                }

                return _roCache;
            }
        }

        public ReadOnlyCollection<SelectableDirectory> UserFile
        {
            get
            {
                if (_userfileRoCache == null)
                {
                    _userfileRoCache = new ReadOnlyCollection<SelectableDirectory>(_userfile);
                }

                return _userfileRoCache;
            }
        }

        // Selected Directory Lsit.
        public IEnumerable<SelectableDirectory> SelectedDirectories
        {
            get
            {
                // Drives first, then the UserFile entries.
                foreach (var sd in _drives.Concat(_userfile))
                {
                    if (sd.IsSelected)
                    {
                        yield return sd;
                    }

                    // After the entry itself, its selected descendants are yielded, so a selected
                    // drive and a selected folder below it both appear.
                    foreach (var subDir in sd.SelectedDirectories)
                    {
                        yield return subDir;
                    }
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void sd_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property changes of an entry are not passed on, and the re-raised event names
            // this object as its sender.
            if (e.PropertyName == "SelectedDirectories")
            {
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("SelectedDirectories"));
                }
            }
        }

        private List<SelectableDirectory> _drives;
        private ReadOnlyCollection<SelectableDirectory> _roCache;

        private List<SelectableDirectory> _userfile;
        private ReadOnlyCollection<SelectableDirectory> _userfileRoCache;
    }
}
