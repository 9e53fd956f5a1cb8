/*
 * One display layout: an ordered list of paths plus the metadata and flags stored with it. The
 * copy constructor and CopyFrom deep-copy by cloning each path and the generator array. Topology
 * is not computed automatically; CalculateTopologyId recomputes it from the current paths. Dispose
 * and Clear both empty the path list only, so the item stays usable afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Solvimex.Display.DataType
{
    /// <summary>
    /// One display layout: its paths, its key and name in the storage, the generator lines that
    /// rebuild it, and the flags the storage keeps with it.
    /// </summary>
    public class DisplayItem : IDisposable, IEnumerable<DisplayPathInfo>
    {
        /// <summary>
        /// Never null. Entries may be null, and CopyFrom keeps them as null.
        /// </summary>
        private List<DisplayPathInfo> paths = new List<DisplayPathInfo>();
        /// <summary>
        /// Name starts empty, while Key and Generator start null.
        /// </summary>
        private string name = "";
        /// <summary>
        /// IsShown defaults to true; every other flag defaults to false.
        /// </summary>
        private bool isShown = true;

        public DisplayItem()
        {
        }

        /// <summary>Deep copy: the paths are cloned.</summary>
        public DisplayItem(DisplayItem other)
        {
            // A null other throws inside CopyFrom.
            CopyFrom(other);
        }

        public string Key { get; set; }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string[] Generator { get; set; }

        public Topology TopologyId { get; set; }

        public bool IsSourceResolution { get; set; }
        public bool IsTargetMonitor { get; set; }
        public bool IsLargeDesktop { get; set; }
        public bool IsUseNativeMethod { get; set; }
        public bool IsShown { get { return isShown; } set { isShown = value; } }
        public bool IsSelectable { get; set; }
        public bool IsSelected { get; set; }
        public bool IsSticky { get; set; }
        public bool IsFavorite { get; set; }

        public int Count
        {
            get { return paths.Count; }
        }

        public DisplayPathInfo this[int index]
        {
            get { return paths[index]; }
            // Like SetAt, this replaces an existing entry only. An index outside 0..Count-1 throws
            // ArgumentOutOfRangeException.
            set { paths[index] = value; }
        }

        public void Add(DisplayPathInfo path)
        {
            paths.Add(path);
        }

        public void SetAt(int index, DisplayPathInfo path)
        {
            paths[index] = path;
        }

        /// <summary>Removes the paths only; the key, the generator and the flags stay.</summary>
        public void Clear()
        {
            paths.Clear();
        }

        public void Sort(IComparer<DisplayPathInfo> comparer)
        {
            paths.Sort(comparer);
        }

        /// <summary>Makes this item a deep copy of the other.</summary>
        public void CopyFrom(DisplayItem other)
        {
            // A fresh list, so the copy never shares its list or its path objects with other.
            paths = new List<DisplayPathInfo>();
            foreach (DisplayPathInfo path in other.paths)
            {
                paths.Add(path == null ? null : path.Clone());
            }
            Key = other.Key;
            name = other.name;
            // The array is copied, while its strings, being immutable, are shared.
            Generator = (other.Generator == null) ? null : (string[])other.Generator.Clone();
            TopologyId = other.TopologyId;
            IsSourceResolution = other.IsSourceResolution;
            IsTargetMonitor = other.IsTargetMonitor;
            IsLargeDesktop = other.IsLargeDesktop;
            IsUseNativeMethod = other.IsUseNativeMethod;
            isShown = other.isShown;
            IsSelectable = other.IsSelectable;
            IsSelected = other.IsSelected;
            IsSticky = other.IsSticky;
            IsFavorite = other.IsFavorite;
        }

        /// <summary>Sets TopologyId from the paths, by the rule of DisplayDevice.CalcTopology.</summary>
        public static void CalculateTopologyId(ref DisplayItem item)
        {
            item.TopologyId = Solvimex.Display.Control.DisplayDevice.CalcTopology(item);
        }

        public void Dispose()
        {
            // Only the list is emptied: the paths themselves are not disposed, and the key and
            // flags stay.
            paths.Clear();
        }

        public IEnumerator<DisplayPathInfo> GetEnumerator()
        {
            // Adding, setting or clearing paths while an enumeration is in progress makes the List
            // enumerator throw InvalidOperationException.
            return paths.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return paths.GetEnumerator();
        }
    }
}
