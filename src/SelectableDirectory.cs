/*
 * Wraps a folder or drive root as a node in a lazily built tree of selectable folders that raises
 * change notifications for data binding. Reading SubDirectories lists the subfolders once and
 * subscribes to each child. A child's selection change then bubbles up through each ancestor,
 * clearing its cached counts. ChildSelection and SelectedDirectories cover only folders already
 * listed, so unlisted branches count as empty.
 */
namespace Importer
{
	using System;
	using System.IO;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Collections.ObjectModel;

	public class SelectableDirectory : INotifyPropertyChanged
	{
		const string IsSelectedPropertyName = "IsSelected";
		const string ChildSelectionPropertyName = "ChildSelection";
		internal const string SelectedDirectoriesPropertyName = "SelectedDirectories";

		DirectoryInfo		_di;	
		Collection<SelectableDirectory> _directories;
		ReadOnlyCollection<SelectableDirectory> _roCache;
		bool				_isSelected;
		bool				_isDrive;
		/// <summary>
		/// int.MinValue marks a count as not yet computed, since any real count is zero or more.
		/// </summary>
		int					_subCountCache = int.MinValue, _subSelectionCountCache = int.MinValue;
		
		public SelectableDirectory(string path)
			:
			this(new DirectoryInfo(path))
		{}

		public SelectableDirectory(DirectoryInfo di)
		{
			_di	 = di;
		}
		public SelectableDirectory(DriveInfo di)
		{
			_di = di.RootDirectory;
			_isDrive = true;
		}

		public ReadOnlyCollection<SelectableDirectory> SubDirectories
		{
			get
			{
				if (_directories == null)
				{
					_directories = new Collection<SelectableDirectory>();
					// If listing is denied partway, children added before the failure stay, and
					// listing is not retried because _directories is already set.
					try
					{
						foreach (DirectoryInfo dir in _di.GetDirectories())
						{
							SelectableDirectory subDir = new SelectableDirectory(dir);
							subDir.PropertyChanged += new PropertyChangedEventHandler(dir_PropertyChanged);
							_directories.Add(subDir);
						}
					}
					catch (UnauthorizedAccessException)
					{
						// ignore directories for which we don't have permissions
					}
					// The listed subfolders now count, so the cached counts here and above are reset.
					OnChildSelectionChanged();
				}
				if (_roCache == null)
				{
					// The wrapper is a read-only view over _directories, built once, so later
					// additions would show through it.
					_roCache = new ReadOnlyCollection<SelectableDirectory>(_directories);
				}
				return _roCache;
			}
		}
		void dir_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case SelectedDirectoriesPropertyName:
				case IsSelectedPropertyName:
					// A child raises SelectedDirectories whenever its own selection or any
					// descendant's changes, or its subfolders are listed, so this passes the change
					// up one level at a time to the root.
					OnChildSelectionChanged();
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// Counts every listed descendant, not only direct children, together with how many of them
		/// are selected. For example, two children, one selected and the other holding three
		/// selected grandchildren, give childCount 5 and selectionCount 4.
		/// </summary>
		void GetChildSelectionCount(out int childCount, out int selectionCount)
		{
			childCount = selectionCount = 0;

			if (_directories != null)
			{
				foreach (SelectableDirectory dir in _directories)
				{
					childCount++;
					if (dir.IsSelected)
					{
						selectionCount++;
					}

					int subChildCount = 0, subSelectionCount = 0;
					dir.GetChildSelectionCount(out subChildCount, out subSelectionCount);
					childCount += subChildCount;
					selectionCount += subSelectionCount;
				}
			}
			else
			{
				childCount = 0;
				selectionCount = 0;
			}
		}

		/// <summary>
		/// Yields depth-first, each child before its own selected descendants, so a selected parent
		/// and its selected children are both returned.
		/// </summary>
		public IEnumerable<SelectableDirectory> SelectedDirectories
		{
			get
			{
				if (_directories != null)
				{
					foreach (SelectableDirectory dir in _directories)
					{
						if (dir.IsSelected)
						{
							yield return dir;
						}
						foreach (SelectableDirectory subDir in dir.SelectedDirectories)
						{
							yield return subDir;
						}
					}
				}
			}
		}

		public string Name
		{
			get
			{
				if (_isDrive)
				{
					string name = _di.Name;
					// A drive root name such as "C:\" loses its trailing backslash, giving "Local
					// Disk (C:)".
					name = name.EndsWith("\\") ? name.Substring(0, name.Length -1) : name;
					return string.Format("Local Disk ({0})", name);
				}
				else
				{
					return _di.Name;
				}
			}
		}

		public string Path
		{
			get
			{
				return _di.FullName;
			}
		}

		public bool IsSelected
		{
			get
			{
				return _isSelected;
			}
			set
			{
				// Assigning the current value raises no events.
				if (_isSelected != value)
				{
					_isSelected = value;
					OnIsSelectedChanged();
				}
			}
		}
		
		public ChildSelection ChildSelection
		{
			get
			{
				int childCount = 0, selectionCount = 0;
				// Both caches must hold real counts to be reused; otherwise the tree is walked
				// again and the result stored.
				if (_subCountCache != int.MinValue && _subSelectionCountCache != int.MinValue)
				{
					childCount = _subCountCache;
					selectionCount = _subSelectionCountCache;
				}
				else
				{
					GetChildSelectionCount(out childCount, out selectionCount);
					_subSelectionCountCache = selectionCount;
					_subCountCache = childCount;
				}

				// With no listed children both counts are 0, and this check comes before the
				// equality test, so None is returned rather than All.
				if (selectionCount == 0)
				{
					return ChildSelection.None;
				}
				if (childCount == selectionCount)
				{
					return ChildSelection.All;
				}
				return ChildSelection.Some;
			}
		}
		public bool IsDrive
		{
			get
			{
				return _isDrive;
			}
		}

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		public override string ToString()
		{
			return _di.FullName;
		}

		protected SelectableDirectory() : this (@"C:\") { }

		
		/// <summary>
		/// This node's own selection is not part of its ChildSelection counts, so its cache is left
		/// alone. Raising SelectedDirectories lets the parent's handler react.
		/// </summary>
		protected void OnIsSelectedChanged()
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(IsSelectedPropertyName));
				this.PropertyChanged(this, new PropertyChangedEventArgs(SelectedDirectoriesPropertyName));
			}
		}

		/// <summary>
		/// The cache is cleared before the events are raised, so any handler that reads
		/// ChildSelection gets fresh counts.
		/// </summary>
		protected void OnChildSelectionChanged()
		{
			_subSelectionCountCache = int.MinValue;
			_subCountCache = int.MinValue;
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(ChildSelectionPropertyName));
				this.PropertyChanged(this, new PropertyChangedEventArgs(SelectedDirectoriesPropertyName));
			}
		}
	}

}
