/*
 * Stores and reads per-module settings in the registry under a key path below Software, ending in
 * Importer or Exporter and then the module's name. Read looks in HKEY_CURRENT_USER first, then
 * HKEY_LOCAL_MACHINE, and returns null when neither holds the value. Each Write overload makes
 * sure the key exists in HKEY_CURRENT_USER through IsRegeditExist and Create. It then opens the
 * path one level at a time with write access, sets the value, and turns any exception into false.
 * The two IsRegeditExist overloads answer different questions: whether a named value is present,
 * and whether a key has any content.
 */
using Microsoft.Win32;
using System;
using System.Windows;

namespace Importer
{
  internal class RegisterEditor
  {
    /// <summary>
    /// The value comes back as a string whatever kind it was stored as, because GetValue's result
    /// goes through ToString. Nothing here catches exceptions, so a failure to open or read the key
    /// after the existence check reaches the caller.
    /// </summary>
    public static string Read(OnimushaType type, OnimushaModule onimushaModule, string name)
    {
      string value = "";
      string subkey = "";
      if (type == OnimushaType.IMPORTER)
        subkey = "Software\\Sony Corporation\\PELVOVAN VP Utilities\\1.0\\Importer\\" + onimushaModule;
      else if (type == OnimushaType.EXPORTER)
        subkey = "Software\\Sony Corporation\\PELVOVAN VP Utilities\\1.0\\Exporter\\" + onimushaModule;
      // IsRegeditExist treats any root text other than "hkml" as HKEY_CURRENT_USER. A current-user
      // setting therefore wins over the machine-wide one when both exist.
      if (RegisterEditor.IsRegeditExist("hkcu", subkey, name))
      {
        RegistryKey currentUser = Registry.CurrentUser;
        value = currentUser.OpenSubKey(subkey, true).GetValue(name).ToString();
        return value;
      }
      // "hkml" selects HKEY_LOCAL_MACHINE, which is opened here without write access.
      if (!RegisterEditor.IsRegeditExist("hkml", subkey, name))
        return null;
      RegistryKey localMachine = Registry.LocalMachine;
      value = localMachine.OpenSubKey(subkey, false).GetValue(name).ToString();
      return value;
    }

    /// <summary>
    /// Stores a string, which SetValue keeps as a text value.
    /// </summary>
    public static bool Write(OnimushaType type, OnimushaModule onimushaModule, string name, string tovalue)
    {
      try
      {
        string subkey = "";
        if (type == OnimushaType.IMPORTER)
          subkey = "Software\\Sony Corporation\\PELVOVAN VP Utilities\\1.0\\Importer\\" + onimushaModule;
        else if (type == OnimushaType.EXPORTER)
          subkey = "Software\\Sony Corporation\\PELVOVAN VP Utilities\\1.0\\Exporter\\" + onimushaModule;
        // IsRegeditExist(string) also reports false for an existing key with no subkeys or values.
        // Calling Create in that case still works, because CreateSubKey opens a key that already
        // exists.
        if (!RegisterEditor.IsRegeditExist(subkey))
          RegisterEditor.Create(subkey);
        RegistryKey currentUser = Registry.CurrentUser;
        // If any level is missing, OpenSubKey returns null and the next call throws, which the
        // catch turns into false. Create's result is ignored above, so a failed create surfaces
        // the same way.
        RegistryKey softwareKey = currentUser.OpenSubKey("Software", true);
        RegistryKey makerKey = softwareKey.OpenSubKey("Sony Corporation", true);
        RegistryKey productKey = makerKey.OpenSubKey("PELVOVAN VP Utilities", true);
        RegistryKey versionKey = productKey.OpenSubKey("1.0", true);
        // The value is set only for the importer and exporter types.
        if (type == OnimushaType.IMPORTER)
        {
          RegistryKey programKey = versionKey.OpenSubKey("Importer", true);
          RegistryKey moduleKey = programKey.OpenSubKey(onimushaModule.ToString(), true);
          moduleKey.SetValue(name, tovalue);
        }
        else if (type == OnimushaType.EXPORTER)
        {
          RegistryKey programKey = versionKey.OpenSubKey("Exporter", true);
          RegistryKey moduleKey = programKey.OpenSubKey(onimushaModule.ToString(), true);
          moduleKey.SetValue(name, tovalue);
        }
        return true;
      }
      catch
      {
        return false;
      }
    }

    /// <summary>
    /// Same steps as the string overload. SetValue stores an int as a 32-bit DWORD, which Read
    /// later returns as its decimal text.
    /// </summary>
    public static bool Write(OnimushaType type, OnimushaModule onimushaModule, string name, int tovalue)
    {
      try
      {
        string subkey = "";
        if (type == OnimushaType.IMPORTER)
          subkey = "Software\\Sony Corporation\\PELVOVAN VP Utilities\\1.0\\Importer\\" + onimushaModule;
        else if (type == OnimushaType.EXPORTER)
          subkey = "Software\\Sony Corporation\\PELVOVAN VP Utilities\\1.0\\Exporter\\" + onimushaModule;
        if (!RegisterEditor.IsRegeditExist(subkey))
          RegisterEditor.Create(subkey);
        RegistryKey currentUser = Registry.CurrentUser;
        RegistryKey softwareKey = currentUser.OpenSubKey("Software", true);
        RegistryKey makerKey = softwareKey.OpenSubKey("Sony Corporation", true);
        RegistryKey productKey = makerKey.OpenSubKey("PELVOVAN VP Utilities", true);
        RegistryKey versionKey = productKey.OpenSubKey("1.0", true);
        if (type == OnimushaType.IMPORTER)
        {
          RegistryKey programKey = versionKey.OpenSubKey("Importer", true);
          RegistryKey moduleKey = programKey.OpenSubKey(onimushaModule.ToString(), true);
          moduleKey.SetValue(name, tovalue);
        }
        else if (type == OnimushaType.EXPORTER)
        {
          RegistryKey programKey = versionKey.OpenSubKey("Exporter", true);
          RegistryKey moduleKey = programKey.OpenSubKey(onimushaModule.ToString(), true);
          moduleKey.SetValue(name, tovalue);
        }
        return true;
      }
      catch
      {
        return false;
      }
    }

    /// <summary>
    /// Same steps again. A double has no registry value kind of its own, so SetValue stores its
    /// string form, and reading it back gives that text.
    /// </summary>
    public static bool Write(OnimushaType type, OnimushaModule onimushaModule, string name, double tovalue)
    {
      try
      {
        string subkey = "";
        if (type == OnimushaType.IMPORTER)
          subkey = "Software\\Sony Corporation\\PELVOVAN VP Utilities\\1.0\\Importer\\" + onimushaModule;
        else if (type == OnimushaType.EXPORTER)
          subkey = "Software\\Sony Corporation\\PELVOVAN VP Utilities\\1.0\\Exporter\\" + onimushaModule;
        if (!RegisterEditor.IsRegeditExist(subkey))
          RegisterEditor.Create(subkey);
        RegistryKey currentUser = Registry.CurrentUser;
        RegistryKey softwareKey = currentUser.OpenSubKey("Software", true);
        RegistryKey makerKey = softwareKey.OpenSubKey("Sony Corporation", true);
        RegistryKey productKey = makerKey.OpenSubKey("PELVOVAN VP Utilities", true);
        RegistryKey versionKey = productKey.OpenSubKey("1.0", true);
        if (type == OnimushaType.IMPORTER)
        {
          RegistryKey programKey = versionKey.OpenSubKey("Importer", true);
          RegistryKey moduleKey = programKey.OpenSubKey(onimushaModule.ToString(), true);
          moduleKey.SetValue(name, tovalue);
        }
        else if (type == OnimushaType.EXPORTER)
        {
          RegistryKey programKey = versionKey.OpenSubKey("Exporter", true);
          RegistryKey moduleKey = programKey.OpenSubKey(onimushaModule.ToString(), true);
          moduleKey.SetValue(name, tovalue);
        }
        return true;
      }
      catch
      {
        return false;
      }
    }

    /// <summary>
    /// Creates the key path under HKEY_CURRENT_USER, including any missing intermediate keys. It
    /// returns false instead of throwing if creation fails.
    /// </summary>
    public static bool Create(string subkey)
    {
      try
      {
        RegistryKey currentUser = Registry.CurrentUser;
        currentUser.CreateSubKey(subkey);
        return true;
      }
      catch
      {
        return false;
      }
    }

    /// <summary>
    /// Checks whether the key at strPath in the chosen hive holds a value named strName,
    /// upper-casing both names so "Volume" matches "VOLUME". A null or empty root, a missing key or
    /// any exception gives false; a null strName throws inside the loop and is caught, giving
    /// false.
    /// </summary>
    public static bool IsRegeditExist(string root, string strPath, string strName)
    {
      bool found = false;
      try
      {
        string[] subKeyNames;
        string[] valueNames;
        RegistryKey hive;
        if (!string.IsNullOrEmpty(root))
        {
          if (root.Equals("hkml"))
            hive = Registry.LocalMachine;
          else
            hive = Registry.CurrentUser;
        }
        else
          return false;
        // The key is opened read-only, since only names are listed.
        RegistryKey key = hive.OpenSubKey(strPath, false);
        if (key != null)
        {
          subKeyNames = key.GetSubKeyNames();
          valueNames = key.GetValueNames();
        }
        else
          return false;
        if (subKeyNames != null)
        {
          if (valueNames != null)
          {
            // A key with neither subkeys nor values cannot hold the name, so the scan is skipped.
            // An empty value list also ends the loop immediately.
            if (subKeyNames.Length > 0 || valueNames.Length > 0)
            {
              foreach (string valueName in valueNames)
              {
                if (valueName.ToUpper().Equals(strName.ToUpper()))
                {
                  found = true;
                  return found;
                }
              }
            }
          }
        }
      }
      catch
      {
        return found;
      }
      return found;
    }

    /// <summary>
    /// Reports whether the current-user key at strPath exists and has at least one subkey or value,
    /// so a freshly created empty key gives false. The key is opened with write access, so a key
    /// the user may only read also gives false through the catch.
    /// </summary>
    public static bool IsRegeditExist(string strPath)
    {
      bool exists = false;
      try
      {
        string[] subKeyNames = null;
        string[] valueNames = null;
        RegistryKey currentUser = Registry.CurrentUser;
        RegistryKey subKey = currentUser.OpenSubKey(strPath, true);
        if (subKey != null)
        {
          subKeyNames = subKey.GetSubKeyNames();
          valueNames = subKey.GetValueNames();
          if (subKeyNames != null && valueNames != null && (subKeyNames.Length > 0 || valueNames.Length > 0))
            exists = true;
        }
      }
      catch
      {
        exists = false;
      }
      return exists;
    }
  }
}
