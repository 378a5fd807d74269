namespace TorvaZa.ConnectedComponentsWorkbench.CCWUtilities
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Win32;

    /// <summary>
    /// Most-recently-used list of strings kept under a current-user registry key, newest first, at most
    /// maxItems long.
    /// </summary>
    public class MruList
    {
        private readonly string regKeyPath;
        private readonly int maxItems;
        private readonly List<string> items = new List<string>();

        public MruList(string regKeyPath, int maxItems)
        {
            this.regKeyPath = regKeyPath;
            this.maxItems = maxItems;
        }

        public int Count
        {
            get { return items.Count; }
        }

        public string this[int index]
        {
            get { return items[index]; }
        }

        /// <summary>Puts the item first; an equal item (ignoring case) already in the list moves there.</summary>
        public void Add(string item)
        {
            // Removing first keeps the list free of case-insensitive duplicates, and the new
            // spelling replaces the old one.
            Remove(item);
            items.Insert(0, item);
            // maxItems must not be negative, or RemoveRange throws. With 0, the list stays empty.
            if (items.Count > maxItems)
            {
                items.RemoveRange(maxItems, items.Count - maxItems);
            }
        }

        public bool Remove(string item)
        {
            int index = items.FindIndex(i => string.Equals(i, item, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
            {
                return false;
            }
            items.RemoveAt(index);
            return true;
        }

        public void LoadFromRegistry()
        {
            items.Clear();
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(regKeyPath, false))
            {
                // Reads values File1 up to File{maxItems}. A missing or empty value is skipped and
                // later ones move up; an absent key leaves the list empty.
                for (int i = 0; key != null && i < maxItems; i++)
                {
                    string value = key.GetValue("File" + (i + 1)) as string;
                    if (!string.IsNullOrEmpty(value))
                    {
                        items.Add(value);
                    }
                }
            }
        }

        public void SaveToRegistry()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(regKeyPath))
            {
                for (int i = 0; i < maxItems; i++)
                {
                    if (i < items.Count)
                    {
                        key.SetValue("File" + (i + 1), items[i]);
                    }
                    else
                    {
                        // Slots past the current count are deleted so a shorter list leaves no old
                        // entries behind.
                        key.DeleteValue("File" + (i + 1), false);
                    }
                }
            }
        }
    }
}
