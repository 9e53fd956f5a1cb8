/*
 * Contract of a display store: SetRoot chooses where it lives, items are listed, read, written,
 * renamed and deleted by key, and named key lists are read and written. A flag records whether
 * presets were generated, and every call reports success as a bool.
 */
using System;
using System.Collections.Generic;
using Solvimex.Display.DataType;

namespace Solvimex.Display.Storage
{
    /// <summary>A store of display items, their order lists and the first-run flag.</summary>
    interface IDisplayStorage
    {
        void SetRoot(String root);
        bool ListupItems(ref List<String> items);
        bool ReadItem(String key, ref DisplayItem item);
        bool WriteItem(String key, DisplayItem item);
        bool ReadKeys(String key, ref List<String> orders);
        bool WriteKeys(String key, List<String> orders);
        bool DeleteItem(String key);
        bool RenameItem(String key, String name);
        bool IsGenerated(ref bool b);
        bool SetGenerated(bool b);
        bool ClearItems();
    }
}
