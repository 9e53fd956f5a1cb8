/*
 * Converts DisplayItem data with information read from the BIOS, and orders DisplayPathInfo
 * entries. Convert opens a BIOSHandler for each call and picks one of two conversion paths.
 * Machines that support digital display port info get the decoded group map, and the rest get
 * hotkey flags. The result goes to ConversionDelegate2 or ConversionDelegate, so the caller must
 * assign both beforehand. ConvertByMapping copies display names or aliases from a mapping item
 * onto matching entries. The three comparers first group paths by adapter path. They then order by
 * connector weight, by SourceID and weight, or by TargetID alone, and ties on TargetID go in the
 * direction chosen at construction.
 */
namespace Solvimex.Display.Control {
  using System;
  using Solvimex.Display.DataType;
  using Solvimex.BIOS;
  using System.Collections.Generic;
  using System.Runtime.InteropServices;

  internal partial class ItemConversion : IDisposable {
    /// <summary>
    /// The item is passed by ref, so a handler can replace the whole DisplayItem. The two flags
    /// arrive exactly as GetDisplayHotkeyFlag filled them.
    /// </summary>
    public delegate void ConversionDelegateHandler(GPUType gputype, ref Solvimex.Display.DataType.DisplayItem item, uint capableflag, uint hotkeyflag);
    public delegate void ConversionDelegateHandler2(GPUType gputype, ref Solvimex.Display.DataType.DisplayItem item, SortedDictionary<int, DigitalDisplayGroupInfo> groups);

    /// <summary>
    /// Convert invokes the delegate of the chosen path with no null check, so an unassigned one
    /// throws NullReferenceException at that point.
    /// </summary>
    public ConversionDelegateHandler  ConversionDelegate  = null;
    public ConversionDelegateHandler2 ConversionDelegate2 = null;

    public void Convert(GPUType gputype, ref Solvimex.Display.DataType.DisplayItem item) {
      BIOSHandler h = null;
      uint disphotkeyflag = 0;
      uint gpucapableflag = 0;
      // The handler is created before the try, so a failing constructor leaves nothing to dispose.
      h = new BIOSHandler();
      try {
        // 変換にはbiosからhotkey情報を取得した値を利用
        if (h.IsSupportGetDigitalDisplayPortInfo()) {
          // On this path the hotkey flags are never read. The handler sees only the groups decoded
          // from the BIOS port arrays.
          this.ConversionDelegate2(gputype, ref item, h.GetDigitalDisplayPortInfo());
          // Returning here still goes through finally, so the handler is disposed on every path.
          return;
        }
        // Both flags start at 0 and are filled through ref by GetDisplayHotkeyFlag before the
        // delegate sees them.
        gpucapableflag   = 0;
        disphotkeyflag   = 0;
        h.GetDisplayHotkeyFlag(ref gpucapableflag, ref disphotkeyflag);
        this.ConversionDelegate(gputype, ref item, gpucapableflag, disphotkeyflag);
      }
      finally {
        h.Dispose();
      }
    }

    public void ConvertByMapping(ref Solvimex.Display.DataType.DisplayItem item, Solvimex.Display.DataType.DisplayItem map) {
      // With a null item or map, nothing changes. The ref parameter is only read here; the method
      // changes elements in place.
      if (item == null || map == null) return;
      for (int i1 = 0; i1 < item.Count ; i1++) {
        // The whole map is scanned for every item, so the cost is the item count times the map
        // count.
        foreach (DisplayPathInfo di in map) {
          // A mapping entry applies only when connector, target ID and adapter path all match.
          if (
              item[i1].OutputConnector   != di.OutputConnector ||
              item[i1].TargetID          != di.TargetID        ||
              item[i1].AdapterDevicePath != di.AdapterDevicePath
          ) continue;
          // A non-empty display name takes precedence over the alias. If several map entries match
          // the same item, the later one wins.
          if (di.OutputConnectorDisplayName != null &&  di.OutputConnectorDisplayName.Length > 0) {
            item[i1].OutputConnectorDisplayName = di.OutputConnectorDisplayName;
          }
          else if (di.IsUseOutputConnectorAlias) {
            item[i1].OutputConnectorAlias       = di.OutputConnectorAlias;
            // The flag is copied together with the alias, and on this branch it is always true.
            item[i1].IsUseOutputConnectorAlias  = di.IsUseOutputConnectorAlias;
          }
        }
      }
    }

    /// <summary>
    /// BIOSで返却されない値を補正するメソッド
    /// </summary>
    /// <param name="item">補正対象の値オブジェクト</param>
    public static void PreConverter(GPUType gputype, ref Solvimex.Display.DataType.DisplayItem item, uint capableflag, uint hotkeyflag) {
    }
    public static void PreConverter2(GPUType gputype, ref Solvimex.Display.DataType.DisplayItem item, SortedDictionary<int, DigitalDisplayGroupInfo> groups) {
      // SortedDictionary returns its keys in ascending order, so groups are visited by group
      // number and connectors by priority.
      foreach (int gi in groups.Keys) {
        foreach (KeyValuePair<int, DigitalDisplayPortInfo> dgi in groups[gi].Connectors) {
        }
      }
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
      if (disposing) {
        // This runs only when disposing is true, which is how Dispose() calls it.
        this.releaseResources();
      }
    }
    /// <summary>
    /// リソースの破棄
    /// </summary>
    public void Dispose() {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }
  }

  internal class DisplayPathInfoComparer : IComparer<Solvimex.Display.DataType.DisplayPathInfo> {
    /// <summary>
    /// These are the results returned when two paths share a connector weight and x has the smaller
    /// or the larger TargetID. For example, with ascending order, TargetID 2 against 5 gives -1.
    /// </summary>
    int left  = 0;
    int right = 0;
    // ctor
    public DisplayPathInfoComparer([MarshalAs(UnmanagedType.U1)] bool isTargetIdAsc) {
      if (isTargetIdAsc) {
        this.left  = -1;
        this.right =  1;
      } else {
        this.left  =  1;
        this.right = -1;
      }
      return ;
    }
    /// <summary>
    /// Adapter paths are compared with != first. Only paths on the same adapter reach the connector
    /// and TargetID rules.
    /// </summary>
    public virtual int Compare(Solvimex.Display.DataType.DisplayPathInfo x, Solvimex.Display.DataType.DisplayPathInfo y) {
      // Paths on different adapters sort by adapter path, so the paths of one adapter stay
      // together, in the order below.
      if (x.AdapterDevicePath != y.AdapterDevicePath) return string.CompareOrdinal(x.AdapterDevicePath, y.AdapterDevicePath);
      int xv = 0, yv = 0;
      xv = DisplayPathInfoComparer.OutputOrder(x.GetOutputConnector());
      yv = DisplayPathInfoComparer.OutputOrder(y.GetOutputConnector());
      if (xv == yv) {
        if (x.TargetID < y.TargetID) {
          return this.left;
        } else {
          if (x.TargetID > y.TargetID) { return this.right; }
          return 0;
        }
      }
      // A higher weight sorts earlier. For example, INTERNAL (13) comes before HDMI (8).
      int ret = -1;
      // For example, x HDMI (8) against y INTERNAL (13) gives xv <= yv, so ret becomes 1 and x
      // sorts after y. Equal weights never reach here.
      if (xv <= yv) ret = -ret;
      return ret;
    }
    /// <summary>
    /// A higher weight means earlier in the order. Any connector not listed, including Unknown,
    /// gets 0 and sorts last.
    /// </summary>
    public static int OutputOrder(Solvimex.Display.OutputTechnology v) {
      // The weights run from 13 down to 1, one for each listed connector.
      int weight = 0;
      switch (v) {
      case Solvimex.Display.OutputTechnology.INTERNAL            : weight = 13; break;
      case Solvimex.Display.OutputTechnology.LVDS                : weight = 12; break;
      case Solvimex.Display.OutputTechnology.DISPLAYPORT_EXTERNAL: weight = 11; break;
      case Solvimex.Display.OutputTechnology.DISPLAYPORT_EMBEDDED: weight = 10; break;
      case Solvimex.Display.OutputTechnology.DVI                 : weight =  9; break;
      case Solvimex.Display.OutputTechnology.HDMI                : weight =  8; break;
      case Solvimex.Display.OutputTechnology.HD15                : weight =  7; break;
      case Solvimex.Display.OutputTechnology.SDTVDONGLE          : weight =  6; break;
      case Solvimex.Display.OutputTechnology.D_JPN               : weight =  5; break;
      case Solvimex.Display.OutputTechnology.COMPONENT_TV        : weight =  4; break;
      case Solvimex.Display.OutputTechnology.SVIDEO              : weight =  3; break;
      case Solvimex.Display.OutputTechnology.COMPOSITE           : weight =  2; break;
      case Solvimex.Display.OutputTechnology.MIRACAST            : weight =  1; break;
      default: break;
      }
      return weight;
    }
  }

  /// <summary>
  /// 出力端子が内蔵LCDよりもCRT、HDMIとポート種類の若い状態で数値が大きく、
  /// また、同じ種類であれば名前で昇順ソートされる値オブジェクトを比較する
  /// ために用いるIComporerクラス
  /// </summary>
  internal class DisplayPathInfoComparerForClone : IComparer<Solvimex.Display.DataType.DisplayPathInfo> {
    int left  = 0;
    int right = 0;

    public DisplayPathInfoComparerForClone([MarshalAs(UnmanagedType.U1)] bool isTargetIdAsc) {
      if (isTargetIdAsc) {
        this.left  = -1;
        this.right =  1;
      } else {
        this.left  =  1;
        this.right = -1;
      }
      return ;
    }

    /// <summary>
    /// Unlike DisplayPathInfoComparer, a lower SourceID outranks any connector type. For example,
    /// HDMI on source 0 sorts before INTERNAL on source 1.
    /// </summary>
    public virtual int Compare(Solvimex.Display.DataType.DisplayPathInfo x, Solvimex.Display.DataType.DisplayPathInfo y) {
      if (x.AdapterDevicePath != y.AdapterDevicePath) return string.CompareOrdinal(x.AdapterDevicePath, y.AdapterDevicePath);
      int xv = 0, yv = 0;
      // For clone ordering, ascending SourceID comes first, before the connector type is
      // considered.
      if ((xv = (int)x.SourceID) > (yv = (int)y.SourceID)) return  1;
      if (xv < yv) return -1;
      xv = DisplayPathInfoComparer.OutputOrder(x.GetOutputConnector());
      yv = DisplayPathInfoComparer.OutputOrder(y.GetOutputConnector());
      if (xv == yv) {
        if (x.TargetID < y.TargetID) {
          return this.left;
        } else {
          if (x.TargetID > y.TargetID) { return this.right; }
          return 0;
        }
      }
      // Once the weights differ, the internal panel is forced ahead of any other connector.
      if (x.GetOutputConnector() == OutputTechnology.INTERNAL) {
        return  -1;
      }
      if (y.GetOutputConnector() == OutputTechnology.INTERNAL) {
        return  1;
      }
      // For example, x DVI (9) against y HD15 (7) gives xv > yv, so ret stays -1 and x comes
      // first.
      int ret = -1;
      if (xv <= yv) ret = -ret;
      return ret;
    }
  }

  /// <summary>
  /// TargetIDをベースにソートするためのComparer
  /// </summary>
  internal class DisplayPathInfoComparerForTargetID : IComparer<Solvimex.Display.DataType.DisplayPathInfo> {

    int left  = 0;
    int right = 0;

    public DisplayPathInfoComparerForTargetID([MarshalAs(UnmanagedType.U1)] bool isTargetIdAsc) {
      if (isTargetIdAsc) {
        this.left  = -1;
        this.right =  1;
      } else {
        this.left  =  1;
        this.right = -1;
      }
      return ;
    }

    public virtual int Compare(Solvimex.Display.DataType.DisplayPathInfo x, Solvimex.Display.DataType.DisplayPathInfo y) {
      // This grouping by adapter path comes first, exactly as in the other two comparers.
      // Connector type and SourceID are never looked at.
      if (x.AdapterDevicePath != y.AdapterDevicePath) return string.CompareOrdinal(x.AdapterDevicePath, y.AdapterDevicePath);
      // Orders by TargetID alone, ascending or descending as set in the constructor. Equal IDs
      // compare as 0.
      if (x.TargetID < y.TargetID) {
        return this.left;
      } else {
        if (x.TargetID > y.TargetID) { return this.right; }
        return 0;
      }
    }
  }
}
