/*
 * Holds a chain of display back ends, each a subclass that supplies the abstract Call* operations,
 * and sends every public display query or change down that chain. CreateInstance probes the CCD,
 * Intel, NVIDIA, AMD and Legacy classes, keeps the ones whose IsSupported is true, links them
 * through nextInstance in that order and returns the first. Each Chain* method runs its own
 * instance's operation and passes the request to the next instance only when the result is
 * NotSupport or RequireNext. SetTransaction(Start) makes every instance in the chain take a
 * snapshot of its current display and all display paths, and reads are served from copies of that
 * snapshot until Stop. Static helpers derive a topology from a path list and a preferred mode from
 * EDID bytes, and RoundResolution fits source modes to the monitors' preferred modes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Solvimex.Display.WorkAround;
using Solvimex.Display.DataType;

namespace Solvimex.Display.Control
{
    abstract partial class DisplayDevice : IDisplayDevice, IDisposable  // abstract class for storing the common behaviour  of inherited class
    {
        /// <summary>
        /// Set by subclasses. IsSupported returns it, and CreateInstance uses it to decide whether
        /// an instance joins the chain or is disposed.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        protected bool isSupported;

        /// <summary>
        /// Snapshot taken by ChainSetTransaction(Start) on this instance only. While iscachedReady
        /// is true, GetCachedAllDisplayPaths and GetCachedCurrentDisplay copy from these fields
        /// instead of calling the back end.
        /// </summary>
        private DisplayItem cachedAllDisplayItem = null;
        private DisplayItem cachedCurDisplayItem = null;
        private DisplayProcFlag cachedCurFlag = DisplayProcFlag.None;
        [MarshalAs(UnmanagedType.U1)]
        private bool iscachedReady = false;

        /// <summary>
        /// Records the last mode passed to SetTransaction. RefreshTransaction reads it to decide
        /// whether a snapshot is active and needs to be taken again.
        /// </summary>
        protected TransactionMode nowTransactionMode;
        [MarshalAs(UnmanagedType.U1)]
        private bool useGenerator = false;

        /// <summary>
        /// Next back end in the chain, or null at the tail. Chain* methods forward to it,
        /// ChainSetTransaction always reaches it, and Dispose disposes it.
        /// </summary>
        protected DisplayDevice nextInstance = null;

        /// <summary>
        /// Starts as Generic. Subclasses may change it, and GPUName reports it.
        /// </summary>
        protected GPUType gpuType = GPUType.Generic;

        protected int MaxMultiMonitor;

        /// <summary>
        /// Returns the enum member name of gpuType, so it reads "Generic" unless a subclass
        /// assigned another value.
        /// </summary>
        public string GPUName
        {
            get
            {
                return gpuType.ToString();
            }
        }
        /// <summary>
        /// The result depends only on the path count, the connector of a single path, and whether
        /// SourceIDs differ. For example, SourceIDs 0,0 give Clone and SourceIDs 0,1 give Extend.
        /// </summary>
        public static Topology CalcTopology(DisplayItem item)
        {
            Topology tid;
            
            // An empty list is treated as a single internal display.
            if (item.Count < 1)
                return Topology.Single;

            // With one path, an internal or LVDS connector counts as a built-in panel. Any other
            // connector gives Single_External.
            if (item.Count == 1)
            {
                switch (item[0].OutputConnector)
                {
                    case OutputTechnology.INTERNAL:
                    case OutputTechnology.LVDS:
                        return Topology.Single;
                    default:
                        return Topology.Single_External; 
                }
            }

            // With two or more paths, only neighbouring entries are compared. The first change of
            // SourceID means Extend, so SourceIDs 0,0,1 give Extend. Identical SourceIDs
            // throughout give Clone.
            tid = Topology.Clone;
            for (int i = 1; i < item.Count; i++)
            {
                DisplayPathInfo dispath = item[i];
                DisplayPathInfo srcdispath = item[i - 1];
                if (dispath.SourceID != srcdispath.SourceID)
                {
                    tid = Topology.Extend;
                    break;
                }
            }
            return tid;
        }


        /// <summary>
        /// Takes the snapshot again by running Stop and then Start across the chain. It does
        /// nothing while no transaction is active, so it never starts one.
        /// </summary>
        public void RefreshTransaction()
        {
            if (nowTransactionMode == TransactionMode.Start)
            {
                SetTransaction(TransactionMode.Stop);
                SetTransaction(TransactionMode.Start);
            }
        }

        public bool UseGenerator
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return useGenerator;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                
                useGenerator = value;
            }
        }

        public DisplayDevice()
        {
            nextInstance = null;
            isSupported = false;
            cachedAllDisplayItem = null;
            cachedCurDisplayItem = null;
            iscachedReady = false;
            cachedCurFlag = DisplayProcFlag.None;
            gpuType = GPUType.Generic;
            nowTransactionMode = TransactionMode.Stop;
            this.UseGenerator = false;
        }

        /// <summary>
        /// Disposing the next instance makes it dispose its own next instance in turn, so disposing
        /// the head tears down the whole chain.
        /// </summary>
        void DisposeNextInstance()
        {
            if (nextInstance != null)
            {
                nextInstance.Dispose();

                nextInstance = null;
            }
        }

        /// <summary>
        /// Builds the chain in a fixed order: CCD, Intel, NVIDIA, AMD, then Legacy. _last tracks
        /// the tail so that each supported instance is appended after the previous one, and _result
        /// keeps the first supported instance as the head. The method returns null when no class
        /// reports support.
        /// </summary>
        public static DisplayDevice CreateInstance()
        {
            DisplayDevice _result =null;
            DisplayDevice _ccd = null;

            DisplayDevice _last=null;
            DisplayDevice _intel=null;
            DisplayDevice _nvidia=null;
            DisplayDevice _amd=null;
            DisplayDevice _legacy=null;
            
            //allocat adapter class
            _ccd = new Solvimex.Display.Control.CCD.DisplayDeviceCCD();
            // An unsupported probe is disposed at once and never linked. The same pattern repeats
            // for every vendor class below.
            if (!_ccd.IsSupported())
            {
                _ccd.Dispose();
            }
            else
            {
                _result = _ccd;
                _last = _ccd;
            }

            _intel = new Solvimex.Display.Control.Intel.DisplayDeviceIntel();
            if (_intel.IsSupported())
            {
                if (_last != null)
                    _last.SetNextInstance(_intel);
                _last = _intel;
                if (_result == null)
                    _result = _intel;
            }
            else
            {
                _intel.Dispose();
            }

            
            // On XP the NVIDIALEGACY class takes the NVIDIA slot, so one NVIDIA class at most is
            // probed.
            if (WorkAroundFramework.GetNowOS() == OSType.XP)
                _nvidia = new Solvimex.Display.Control.NVIDIALEGACY.DisplayDeviceNVIDIALegacy();
            else
                _nvidia = new Solvimex.Display.Control.NVIDIA.DisplayDeviceNVIDIA();
            if (_nvidia.IsSupported())
            {
                if (_last != null)
                    _last.SetNextInstance(_nvidia);
                _last = _nvidia;
                if (_result == null)
                    _result = _nvidia;
            }
            else
            {
                _nvidia.Dispose();
            }

            
            _amd = new Solvimex.Display.Control.AMD.DisplayDeviceAMD();
            if (_amd.IsSupported())
            {
                if (_last != null)
                    _last.SetNextInstance(_amd);
                _last = _amd;
                if (_result == null)
                    _result = _amd;
            }
            else
            {
                _amd.Dispose();
            }

            
            _legacy = new Solvimex.Display.Control.Legacy.DisplayDeviceLegacy();
            if (_legacy.IsSupported())
            {
                if (_last != null)
                    _last.SetNextInstance(_legacy);
                _last = _legacy;
                if (_result == null)
                    _result = _legacy;

            }
            else
            {
                _legacy.Dispose();
            }

            // Callers receive only the head. Requests reach the other instances through
            // nextInstance.
            return _result;
     
        }

        /// <summary>
        /// Returns a single instance without a chain: the first of Intel, NVIDIA, NVIDIALEGACY and
        /// AMD that reports support. Unlike CreateInstance, it does not try CCD or Legacy, and it
        /// probes both NVIDIA classes on any OS. It returns null when none of them is supported,
        /// and an exception ends the search.
        /// </summary>
        public static DisplayDevice CreateInstanceByRealGPU()
        {
            DisplayDevice _result = null;
            
            try
            {

               _result = new Solvimex.Display.Control.Intel.DisplayDeviceIntel();
                if (_result.IsSupported())
                {
                    // Ok
                }
                else
                {
                    _result.Dispose();

                    _result = new Solvimex.Display.Control.NVIDIA.DisplayDeviceNVIDIA();
                    if (_result.IsSupported())
                    {
                        // Ok
                    }
                    else
                    {
                        _result.Dispose();

                        _result = new Solvimex.Display.Control.NVIDIALEGACY.DisplayDeviceNVIDIALegacy();
                        if (_result.IsSupported())
                        {
                            // Ok
                        }
                        else
                        {
                            _result.Dispose();

                            _result = new Solvimex.Display.Control.AMD.DisplayDeviceAMD();
                            if (_result.IsSupported())
                            {
                                // OK
                            }
                            else
                            {
                                _result.Dispose();

                                _result = null;
                            }

                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return _result;

        }
        /// <summary>
        /// Reads the first detailed timing descriptor of a base EDID block. It returns false,
        /// leaving tm unchanged, when the block is null, shorter than 128 bytes or lacks the
        /// standard fixed header.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool GetPreferedModeFromEDID(byte[] edid, ref TargetModeInfo tm)
        {
            
            if (edid == null) return false;
            if (edid.Length < 128) return false;
                

            // Checks the standard EDID header 00 FF FF FF FF FF FF 00 byte by byte.
            if (edid[0]!=0x00) return false;
            if (edid[1]!=0xFF) return false;
            if (edid[2]!=0xFF) return false;
            if (edid[3]!=0xFF) return false;
            if (edid[4] != 0xFF) return false;
            if (edid[5] != 0xFF) return false;
            if (edid[6] != 0xFF) return false;
            if (edid[7] != 0x00) return false;

            // Offset 54 is the start of the first detailed timing descriptor in the EDID standard.
            int uPos = 54;
            float VFreq;
            // The pixel clock is stored little-endian in units of 10 kHz. For example, bytes
            // 0x02,0x3A at 54 and 55 give 0x3A02 = 14850, which is 148.5 MHz.
            int PixelClock = (edid[uPos + 1] * 256 + edid[uPos]);
            uPos=uPos+2;
            int vm = edid[uPos + 2];
            int hresopre = edid[uPos];
            // The horizontal active width takes its low 8 bits from byte 56 and its top 4 bits
            // from the high nibble of byte 58. For example, 0x80 with a high nibble of 7 gives
            // 0x780 = 1920.
            hresopre |= (vm & 0xF0) << 4;
            
            uPos++;
            int hblanking = edid[uPos];
            // The horizontal blanking takes its low 8 bits from byte 57 and its top 4 bits from
            // the low nibble of byte 58. For example, 0x18 with a low nibble of 1 gives 0x118 =
            // 280.
            hblanking |= (vm & 0x0F) << 8;
            float hFreq = 0;
            // The line rate in kHz is the pixel clock in 10 kHz units times 10, divided by the
            // total line width. For example, 14850*10/(1920+280) = 67.5 kHz. The check against
            // zero keeps the rate at 0 instead of dividing by zero.
            if ((hresopre + hblanking) > 0)
                hFreq = (float)((PixelClock * 10.0) / (float)(hresopre + hblanking));
            
            uPos=uPos+2;
            vm = edid[uPos + 2];
            // The vertical fields use bytes 59 and 60 in the same way, with nibbles from byte 61.
            // For example, 0x38, 0x2D and 0x40 give 1080 active lines and 45 blanking lines.
            int vresopre = edid[uPos];
            vresopre |= (vm & 0xF0) << 4;
            uPos++;
            int vblanking = edid[uPos];
            vblanking |= (vm & 0x0F) << 8;
            VFreq = 0;
            if ((vresopre + vblanking) > 0)
                VFreq = (float)((hFreq *1000.0) / (float)(vresopre + vblanking));

            
            // The rates are stored as thousandths over 1000, so the example gives 67500/1000 and
            // 60000/1000. Active size 1920x1080 and total size 2200x1125 follow from the sums
            // above.
            tm=new TargetModeInfo(
                    PixelClock,
                    new Rational((uint)(hFreq * 1000.0), 1000),
                    new Rational((uint)(VFreq* 1000.0), 1000),
                    new Region2D((uint)hresopre, (uint)vresopre),
                    new Region2D((uint)(hresopre + hblanking), (uint)(vresopre + vblanking)),
                    0,
                    ScanlineOrdering.Unknown);


            return true;
        }
        
        /// <summary>
        /// Applies a display configuration through the chain. NoChange and Unknown topologies
        /// succeed without touching any back end.
        /// </summary>
        public virtual DisplayErrorCode SetCurrentDisplay(DisplayItem item)
        {
            using (DisplayItem _displayItem = new DisplayItem())
            {
                DisplayProcFlag _displayProcFlag = DisplayProcFlag.None;
                DisplayProcFlag _setProcFlag = DisplayProcFlag.None;
                DisplayErrorCode _result = DisplayErrorCode.Fail;

                DisplayItem _item = item;

                // Swap12 is resolved against the live configuration. When the current display is
                // read with a zero result and is Extend, its first two paths are swapped and that
                // swapped layout is applied in place of the request. Otherwise the Swap12 item
                // goes to the chain as it is.
                if (_item.TopologyId == Topology.Swap12)
                {
                    // The swapped layout lives in _displayItem, which the using block disposes on
                    // return, after the chain has applied it.
                    DisplayItem _anotheritem = _displayItem;
                    if (this.ChainGetCurrentDisplay(ref _anotheritem, ref _displayProcFlag) == 0 &&
                        _anotheritem.TopologyId == Topology.Extend)
                    {
                        SwapDisplayPathInfo(ref _anotheritem);
                        _item = _anotheritem;
                    }
                }


                // Everything other than NoChange or Unknown first goes through CEC_Proc and then
                // through the chain. The chain's result is returned, with the flag output
                // discarded.
                switch (_item.TopologyId)
                {
                    case Topology.NoChange:
                    case Topology.Unknown:
                        {
                            _result = DisplayErrorCode.Success;
                            break;
                        }
                    default:
                        {
                            CEC_Proc(_item);

                            _result = this.ChainSetCurrentDisplay(_item, ref _setProcFlag);
                            break;
                        }
                }

                return _result;
            }
        }

        public virtual DisplayErrorCode SetPrimaryResolution(DisplayItem item)
        {
            DisplayErrorCode _result;
            _result = this.ChainSetPrimaryResolution(item);
            return _result;
        }
        /// <summary>
        /// During a transaction this returns a copy of the snapshot. Otherwise it returns a live
        /// read. The chain's error code is discarded, so a failure yields whatever the item holds.
        /// </summary>
        public virtual DisplayItem GetCurrentDisplay()
        {
            DisplayItem _result = new DisplayItem();
            DisplayProcFlag _displayProcFlag = DisplayProcFlag.None;
            this.ChainGetCurrentDisplay(ref _result, ref _displayProcFlag);

            return _result;

        }
        /// <summary>
        /// Collects every path, orders them with the chain's indexing comparer, and then copies the
        /// SourceID of each active path onto matching entries. Inactive paths keep the SourceID the
        /// back end gave them.
        /// </summary>
        public virtual DisplayItem GetAllDisplayPaths()
        {
            DisplayProcFlag _displayProcFlag = DisplayProcFlag.None;
            DisplayItem _result = new DisplayItem();
            
            this.ChainGetAllDisplayPaths(ref _result);


            // Sorting comes before the SourceID merge. The merge matches entries by value, so the
            // order does not affect which entries are updated.
            _result.Sort(GetComparerForIndexing());

            using (DisplayItem _tempDisplayItem = new DisplayItem())
            {

                DisplayItem _dis = _tempDisplayItem;
                // The current display is read through the chain, so during a transaction it also
                // comes from the snapshot and stays consistent with the all-paths copy.
                this.ChainGetCurrentDisplay(ref _dis, ref _displayProcFlag);

                foreach (DisplayPathInfo curPath in _tempDisplayItem)
                {

                    for (int i=0;i< _result.Count; i++)
                    {
                        DisplayPathInfo _item = _result[i];
                        // A path matches on adapter device path and target ID together. For
                        // example, an active path with SourceID 1 on adapter "A", target 3 sets
                        // SourceID 1 on every listed entry for adapter "A", target 3.
                        if ((curPath.AdapterDevicePath == _item.AdapterDevicePath&&
                            curPath.TargetID == _item.TargetID))
                        {
                            // DisplayPathInfo is written back with SetAt after the change, because
                            // _item is a copy taken from the list.
                            _item.SourceID = curPath.SourceID;
                            _result.SetAt(i, _item);

                        }
                    }

                }
            }

            return _result;
        }
        /// <summary>
        /// Keys from every instance that handles the request go into one list, which is returned as
        /// an array. The array is empty if nothing was added.
        /// </summary>
        public virtual string[] GetAvailableDisplays(QueryMultiPath queryMultiPath)
        {
            
            List<string> _list = new List<string>();
            this.ChainGetAvailableDisplays(queryMultiPath, ref _list);
            
            return _list.ToArray();
        }
        /// <summary>
        /// Returns the EDID bytes collected by the chain, or an empty array when no instance
        /// supplies any.
        /// </summary>
        public virtual byte[] GetEDID(DisplayPathInfo path)
        {
            List<byte> _list = new List<byte>();
            this.ChainGetEDID(path, ref _list);

            return _list.ToArray();
        }
        /// <summary>
        /// Returns whatever the handling instance wrote into a new TargetModeInfo. If nothing
        /// writes to it, the caller gets that initial value, and RoundResolution treats a zero
        /// width or height as "no preferred mode".
        /// </summary>
        public virtual TargetModeInfo GetPreferredMode(DisplayPathInfo path)
        {
            TargetModeInfo _result = new TargetModeInfo();
            this.ChainGetPreferredMode(path, ref _result);
            return _result;

        }

        public virtual byte[] ReadI2C(DisplayPathInfo path, uint address, uint subaddress)
        {
            List<byte> _list = new List<byte>();
            this.ChainReadI2C(path, address, subaddress, ref _list);

            return _list.ToArray();
        }
        /// <summary>
        /// The buffer is copied into a list before it is handed down the chain, and a null buffer
        /// throws there.
        /// </summary>
        public virtual DisplayErrorCode WriteI2C(DisplayPathInfo path, uint address, uint subaddress, byte[] buffer)
        {
            List<byte> _list = null;
            _list = new List<byte>(buffer);
            DisplayErrorCode _result = this.ChainWriteI2C(path, address, subaddress, _list);
            return _result;
        }
        public virtual DisplayErrorCode SetGammaRamp(DisplayPathInfo path)
        {
            DisplayErrorCode _result = this.ChainSetGammaRamp(path);
            return _result;

        }
        public virtual DisplayErrorCode GetGammaRamp(ref DisplayPathInfo path)
        {
            DisplayErrorCode _result = this.ChainGetGammaRamp(ref path);
            return _result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsSupported()
        {
            return isSupported;
        }

        /// <summary>
        /// Starts from 2, so 2 is reported if no instance in the chain updates the count.
        /// </summary>
        public virtual int GetSupportedMultiMonitorsCount()
        {
            int _count = 2;
            this.ChainGetSupportedMultiMonitorsCount(ref _count);
            return _count;
        }

        /// <summary>
        /// The flag is trusted only when the chain returns Success. Any other outcome reports
        /// false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsNeedNativeAPI()
        {
            bool _isenable = false;
            if (this.ChainIsNeedNativeAPI(ref _isenable) == DisplayErrorCode.Success)
            {
                return _isenable;
            }
            return false;
        }

        /// <summary>
        /// Falls back to DisplayPathInfoComparer(false) when no instance supplies a comparer.
        /// GetComparerForClone does the same with DisplayPathInfoComparerForClone(false).
        /// </summary>
        public virtual IComparer<DisplayPathInfo> GetComparerForIndexing()
        {
            IComparer<DisplayPathInfo> _comparer = null;
            this.ChainGetComparerForIndexing(ref _comparer);
            if (_comparer == null)
            {
                _comparer = new DisplayPathInfoComparer(false);
            }
            return _comparer;
        }

        public virtual IComparer<DisplayPathInfo> GetComparerForClone()
        {
            IComparer<DisplayPathInfo> _comparer = null;
            this.ChainGetComparerForClone(ref _comparer);
            if (_comparer == null)
            {
                _comparer = new DisplayPathInfoComparerForClone(false);
            }
            return _comparer;
        }

        public virtual DisplayErrorCode GetMonitorPowerState(DisplayPathInfo path, ref PowerState capable, ref PowerState current)
        {
            DisplayErrorCode _result = this.ChainGetMonitorPowerState(path, ref capable, ref current);
            return _result;
        }

        public virtual DisplayErrorCode SetMonitorPowerState(DisplayPathInfo path, PowerState state)
        {
            DisplayErrorCode _result = this.ChainSetMonitorPowerState(path, state);
            return _result;
        }

        public virtual PowerControlFunction GetSupportedPowerControlFunction()
        {
            PowerControlFunction _support = PowerControlFunction.None;
            this.ChainGetSupportedPowerControlFunction(ref _support);
            return _support;
        }

        /// <summary>
        /// The mode is recorded on this instance before the chain runs. The chain's result comes
        /// from its last instance, as ChainSetTransaction shows.
        /// </summary>
        public virtual DisplayErrorCode SetTransaction(TransactionMode mode)
        {
            nowTransactionMode = mode;
            DisplayErrorCode _result = this.ChainSetTransaction(mode);
            return _result;
        }
 

        /// <summary>
        /// Delegation pattern shared by every Chain* method except ChainSetTransaction. Any result
        /// other than NotSupport or RequireNext, including Fail, ends the walk. At the tail,
        /// NotSupport or RequireNext is returned to the caller as it is.
        /// </summary>
        private DisplayErrorCode ChainSetCurrentDisplay(DisplayItem item, ref DisplayProcFlag flag)
        {
            DisplayErrorCode _result = this.CallSetCurrentDisplay(item, ref flag);
            if (_result == DisplayErrorCode.NotSupport || _result == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    _result = nextInstance.ChainSetCurrentDisplay(item, ref flag);
                }
            }

            return _result;
        }
        private DisplayErrorCode ChainSetPrimaryResolution(DisplayItem item)
        {
            DisplayErrorCode _result = this.CallSetPrimaryResolution(item);
            if (_result == DisplayErrorCode.NotSupport || _result == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    _result = nextInstance.ChainSetPrimaryResolution(item);
                }
            }

            return _result;
        }

        /// <summary>
        /// Unlike the set operations, this reads through GetCachedCurrentDisplay, so an instance
        /// with a ready snapshot answers from it without calling its back end.
        /// </summary>
        private DisplayErrorCode ChainGetCurrentDisplay(ref DisplayItem item, ref DisplayProcFlag flag)
        {
            DisplayErrorCode _result = this.GetCachedCurrentDisplay(ref item, ref flag);
            if (_result == DisplayErrorCode.NotSupport || _result == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    _result = nextInstance.ChainGetCurrentDisplay(ref item, ref flag);
                }
            }
            
            return _result;
        }
        /// <summary>
        /// Reads through the snapshot when one is ready on this instance, in the same way as
        /// ChainGetCurrentDisplay.
        /// </summary>
        private DisplayErrorCode ChainGetAllDisplayPaths(ref DisplayItem item)
        {
            DisplayErrorCode _result = this.GetCachedAllDisplayPaths(ref item);
            if (_result == DisplayErrorCode.NotSupport || _result == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    _result = nextInstance.ChainGetAllDisplayPaths(ref item);
                }
            }
            return _result;
        }
        /// <summary>
        /// The same keys list is passed by reference to the next instance.
        /// </summary>
        private DisplayErrorCode ChainGetAvailableDisplays(QueryMultiPath queryMultiPath, ref List<string> keys)
        {
            DisplayErrorCode _result = this.CallGetAvailableDisplays(queryMultiPath, ref keys);
            if (_result == DisplayErrorCode.NotSupport || _result == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    _result = nextInstance.ChainGetAvailableDisplays(queryMultiPath, ref keys);
                }
            }
            return _result;
        }

        private DisplayErrorCode ChainGetEDID(DisplayPathInfo path, ref List<byte> edid)
        {
            DisplayErrorCode _result = this.CallGetEDID(path, ref edid);
            if (_result == DisplayErrorCode.NotSupport || _result == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    _result = nextInstance.ChainGetEDID(path, ref edid);

                }
            }
            return _result;
        }
        /// <summary>
        /// Like the other chains, NotSupport or RequireNext hands the request on to the rest of
        /// the chain.
        /// </summary>
        private DisplayErrorCode ChainGetPreferredMode(DisplayPathInfo path, ref TargetModeInfo mode)
        {
            DisplayErrorCode _result = this.CallGetPreferredMode(path, ref mode);
            if (_result == DisplayErrorCode.NotSupport || _result == DisplayErrorCode.RequireNext)
            {

                if (nextInstance != null)
                {
                    _result = nextInstance.ChainGetPreferredMode(path, ref mode);
                }
            }
            return _result;
        }

        private DisplayErrorCode ChainReadI2C(DisplayPathInfo path, uint address, uint subaddress, ref List<byte> buffer)
        {
            DisplayErrorCode _result = this.CallReadI2C(path, address, subaddress, ref buffer);
            if (_result == DisplayErrorCode.NotSupport || _result == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    _result = nextInstance.ChainReadI2C(path, address, subaddress, ref buffer);

                }
            }
            return _result;
        }
        /// <summary>
        /// The same list instance goes to every instance that is tried.
        /// </summary>
        private DisplayErrorCode ChainWriteI2C(DisplayPathInfo path, uint address, uint subaddress, List<byte> buffer)
        {
            DisplayErrorCode _result = this.CallWriteI2C(path, address, subaddress, buffer);
            if (_result == DisplayErrorCode.NotSupport || _result == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    _result = nextInstance.ChainWriteI2C(path, address, subaddress, buffer);

                }
            }

            return _result;
        }
        private DisplayErrorCode ChainSetGammaRamp(DisplayPathInfo path)
        {
            DisplayErrorCode _result = this.CallSetGammaRamp(path);
            if ((_result == DisplayErrorCode.NotSupport) || (_result == DisplayErrorCode.RequireNext))
            {
                if (this.nextInstance != null)
                {
                    _result = this.nextInstance.ChainSetGammaRamp(path);
                }
            }

            return _result;
        }
        private DisplayErrorCode ChainGetGammaRamp(ref DisplayPathInfo path)
        {
            DisplayErrorCode _result = this.CallGetGammaRamp(ref path);
            if ((_result == DisplayErrorCode.NotSupport) || (_result == DisplayErrorCode.RequireNext))
            {
                if (this.nextInstance != null)
                {
                    _result = this.nextInstance.ChainGetGammaRamp(ref path);
                }
            }

            return _result;
        }
        /// <summary>
        /// The count passed in already holds the caller's default of 2. An instance may overwrite
        /// it before handing the request on.
        /// </summary>
        private DisplayErrorCode ChainGetSupportedMultiMonitorsCount(ref int count)
        {
            DisplayErrorCode _result = this.CallGetSupportedMultiMonitorsCount(ref count);
            if (_result == DisplayErrorCode.NotSupport || _result == DisplayErrorCode.RequireNext)
            {
                if (this.nextInstance != null)
                {
                    _result = this.nextInstance.ChainGetSupportedMultiMonitorsCount(ref count);
                }
            }
            return _result;
        }

        private DisplayErrorCode ChainIsNeedNativeAPI(ref bool isenable)
        {
            DisplayErrorCode _result = this.CallIsNeedNativeAPI(ref isenable);
            if ((_result == DisplayErrorCode.NotSupport) || (_result == DisplayErrorCode.RequireNext))
            {
                if (this.nextInstance != null)
                {
                    _result = this.nextInstance.ChainIsNeedNativeAPI(ref isenable);
                }
            }

            return _result;
        }


        /// <summary>
        /// The comparer stays null if no instance sets it, and the public wrappers then supply a
        /// default.
        /// </summary>
        private DisplayErrorCode ChainGetComparerForIndexing(ref IComparer<DisplayPathInfo> comparer)
        {
            DisplayErrorCode _result = this.CallGetComparerForIndexing(ref comparer);
            if ((_result == DisplayErrorCode.NotSupport) || (_result == DisplayErrorCode.RequireNext))
            {
                if (this.nextInstance != null)
                {
                    _result = this.nextInstance.ChainGetComparerForIndexing(ref comparer);
                }
            }
            return _result;
        }
        private DisplayErrorCode ChainGetComparerForClone(ref IComparer<DisplayPathInfo> comparer)
        {
            DisplayErrorCode _result = this.CallGetComparerForClone(ref comparer);
            if ((_result == DisplayErrorCode.NotSupport) || (_result == DisplayErrorCode.RequireNext))
            {
                if (this.nextInstance != null)
                {
                    _result = this.nextInstance.ChainGetComparerForClone(ref comparer);
                }
            }
            return _result;
        }
        private DisplayErrorCode ChainGetMonitorPowerState(DisplayPathInfo path, ref PowerState capable, ref PowerState current)
        {
            DisplayErrorCode _result = this.CallGetMonitorPowerState(path, ref capable, ref current);
            if ((_result == DisplayErrorCode.NotSupport) || (_result == DisplayErrorCode.RequireNext))
            {
                if (this.nextInstance != null)
                {
                    _result = this.nextInstance.ChainGetMonitorPowerState(path, ref capable, ref current);
                }
            }
            return _result;

        }
        private DisplayErrorCode ChainSetMonitorPowerState(DisplayPathInfo path, PowerState state)
        {
            DisplayErrorCode _result = this.CallSetMonitorPowerState(path, state);
            if ((_result == DisplayErrorCode.NotSupport) || (_result == DisplayErrorCode.RequireNext))
            {
                if (this.nextInstance != null)
                {
                    _result = this.nextInstance.ChainSetMonitorPowerState(path, state);
                }
            }
            return _result;
        }
        private DisplayErrorCode ChainGetSupportedPowerControlFunction(ref PowerControlFunction support)
        {
            DisplayErrorCode _result = this.CallGetSupportedPowerControlFunction(ref support);
            if ((_result == DisplayErrorCode.NotSupport) || (_result == DisplayErrorCode.RequireNext))
            {
                if (this.nextInstance != null)
                {
                    _result = this.nextInstance.ChainGetSupportedPowerControlFunction(ref support);
                }
            }
            return _result;
        }

        /// <summary>
        /// Unlike the other chains, this one runs on every instance regardless of results. Each
        /// instance builds or drops its own snapshot, and the returned code is the last instance's.
        /// A failure early in the chain is therefore hidden when a later instance succeeds.
        /// </summary>
        private DisplayErrorCode ChainSetTransaction(TransactionMode mode)
        {
            DisplayErrorCode _result = DisplayErrorCode.Fail;

            switch (mode)
            {
                case TransactionMode.Start:
                    {
                        // A Start while a snapshot exists first releases the old one, so repeated
                        // Starts do not keep stale data. That inner Stop call also walks the rest
                        // of the chain.
                        if (iscachedReady)
                        {
                            ChainSetTransaction(TransactionMode.Stop);
                        }
                        cachedAllDisplayItem = new DisplayItem();
                        cachedCurDisplayItem = new DisplayItem();
                        // The back end is called directly rather than through the chain or the
                        // cache, because this instance's own data is being captured. The snapshot
                        // is marked ready only when both reads return zero. Otherwise the method
                        // returns Fail and later reads stay live.
                        if (this.CallGetAllDisplayPaths(ref cachedAllDisplayItem) == 0 && this.CallGetCurrentDisplay(ref cachedCurDisplayItem, ref cachedCurFlag) == 0)
                        {
                            iscachedReady = true;
                            _result = DisplayErrorCode.Success;
                        }

                        break;
                    }
                case TransactionMode.Stop:
                    {
                        // Stop clears and disposes both snapshot items and resets the flag. It
                        // succeeds even when no snapshot existed.
                        if (cachedAllDisplayItem != null)
                        {
                            cachedAllDisplayItem.Clear();
                            cachedAllDisplayItem.Dispose();
                            cachedAllDisplayItem = null;
                        }
                        if (cachedCurDisplayItem != null)
                        {
                            cachedCurDisplayItem.Clear();
                            cachedCurDisplayItem.Dispose();
                            cachedCurDisplayItem = null;
                        }

                        iscachedReady = false;
                        cachedCurFlag = DisplayProcFlag.None;


                        _result = DisplayErrorCode.Success;
                        break;
                    }
            }


            // Forwarding happens after this instance's own work, so the head snapshots first and
            // the tail last.
            if (nextInstance != null)
            {
                _result = nextInstance.ChainSetTransaction(mode);
            }

            return _result;
        }



        /// <summary>
        /// Used only by CreateInstance. It replaces any existing link without disposing it.
        /// </summary>
        private DisplayDevice SetNextInstance(DisplayDevice i)
        {
            nextInstance = i;
            return this;
        }


        /// <summary>
        /// Each subclass implements these back-end operations. Returning NotSupport or RequireNext
        /// hands the request to the next instance in the chain.
        /// </summary>
        protected internal abstract DisplayErrorCode CallSetCurrentDisplay(DisplayItem item, ref DisplayProcFlag flag);
        protected abstract DisplayErrorCode CallSetPrimaryResolution(DisplayItem item);
        protected abstract DisplayErrorCode CallGetCurrentDisplay(ref DisplayItem item, ref DisplayProcFlag flag);
        protected abstract DisplayErrorCode CallGetAllDisplayPaths(ref DisplayItem item);
        protected abstract DisplayErrorCode CallGetAvailableDisplays(QueryMultiPath queryMultiPath, ref List<string> keys);

        protected internal abstract DisplayErrorCode CallGetEDID(DisplayPathInfo path, ref List<byte> edid);
        protected abstract DisplayErrorCode CallGetPreferredMode(DisplayPathInfo path, ref TargetModeInfo mode);
        protected abstract DisplayErrorCode CallReadI2C(DisplayPathInfo path, uint address, uint subaddress, ref List<byte> buffer);
        protected abstract DisplayErrorCode CallWriteI2C(DisplayPathInfo path, uint address, uint subaddress, List<byte> buffer);

        protected abstract DisplayErrorCode CallSetGammaRamp(DisplayPathInfo path);
        protected abstract DisplayErrorCode CallGetGammaRamp(ref DisplayPathInfo path);

        protected abstract DisplayErrorCode CallGetSupportedMultiMonitorsCount(ref int count);
        
        protected abstract DisplayErrorCode CallIsNeedNativeAPI(ref bool isenable);
        

        protected abstract DisplayErrorCode CallGetComparerForIndexing(ref IComparer<DisplayPathInfo> comparer);
        protected abstract DisplayErrorCode CallGetComparerForClone(ref IComparer<DisplayPathInfo> comparer);

        protected abstract DisplayErrorCode CallGetMonitorPowerState(DisplayPathInfo path, ref PowerState capable, ref PowerState current);
        protected abstract DisplayErrorCode CallSetMonitorPowerState(DisplayPathInfo path, PowerState state);
        protected abstract DisplayErrorCode CallGetSupportedPowerControlFunction(ref PowerControlFunction support);




        /// <summary>
        /// Builds a path string as signature followed by the decimal index, so "ADP" and 3 give
        /// "ADP3". GetAdapterDevicePath reverses this.
        /// </summary>
        protected string MakeAdapterDevicePath(int i, string signature)
        {
            return signature + i.ToString();
        }
        /// <summary>
        /// Returns -1 when the path does not start with the signature or the remainder is not a
        /// number. For example, "ADP3" with "ADP" gives 3, and "XYZ3" or "ADPx" gives -1.
        /// </summary>
        protected int GetAdapterDevicePath(string path, string signature)
        {
            int _result = -1;
            string _buff = null;

            if (path.StartsWith(signature))
            {
                _buff = path.Remove(0, signature.Length);
                try
                {
                    _result = int.Parse(_buff);

                }
                catch (FormatException)
                {

                    _result = -1;
                }

            }

            return _result;
        }
        /// <summary>
        /// Exchanges which of the first two paths sits at the desktop origin. Lists with fewer than
        /// two paths are left untouched, and paths beyond index 1 are never changed.
        /// </summary>
        protected void SwapDisplayPathInfo(ref DisplayItem item)
        {
            if (item.Count < 2)
            {
                return;
            }

            DisplayPathInfo _pa = default(DisplayPathInfo);
            DisplayPathInfo _pb = default(DisplayPathInfo);
            
            {
                // When path 1 is at (0,0), path 0 is moved to the origin and path 1 placed after
                // it, with the slot order kept. IsSourceResolution is then set to true.
                if (item[1].SourceMode.Position.X == 0 && item[1].SourceMode.Position.Y == 0)
                {
                    _pa = item[0];
                    _pb = item[1];
                    item.IsSourceResolution = true;
                }
                else
                {
                    // Otherwise the two entries change slots and then swap SourceIDs back. Slot 0
                    // keeps the source ID it had, now carrying path 1's target, and
                    // IsSourceResolution is set to false.
                    _pa = item[1];
                    _pb = item[0];

                    uint _temp = _pa.SourceID;
                    _pa.SourceID = _pb.SourceID;
                    _pb.SourceID = _temp;
                    item.IsSourceResolution = false;
                }

                // Only the position changes. Width, height and pixel format of each path are kept.
                SourceModeInfo _modea = new SourceModeInfo(_pa.SourceMode.Width, _pa.SourceMode.Height, _pa.SourceMode.PixelFormat, new PointL(0, 0));
                _pa.SourceMode = _modea;

      
                // The second desktop starts at x equal to the first desktop's width. For example,
                // 1366x768 first and 1920x1080 second gives x = 1366.
                SourceModeInfo _modeb = new SourceModeInfo(_pb.SourceMode.Width, _pb.SourceMode.Height, _pb.SourceMode.PixelFormat, new PointL((int)_pa.SourceMode.Width, 0));
                _pb.SourceMode = _modeb;

                item[0] = _pa;
                item[1] = _pb;

            }

           
        }

        /// <summary>
        /// Adjusts source modes to what the monitors prefer and returns true when it changed sizes.
        /// Each path's preferred mode comes through the chain, and a preferred mode with zero width
        /// or height is replaced by 1024x768 at 60.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        protected bool RoundResolution(ref DisplayItem item)
        {
                        
            bool _isRound = false;
            
            // Non-Clone layouts are fitted path by path. In Extend each path is placed to the
            // right of the previous ones. For example, preferred modes 1920x1080 and 1280x1024
            // give positions (0,0) and (1920,0).
            if (item.TopologyId != Topology.Clone)
            {
                uint width = 0;

                for (int i = 0; i < item.Count; i++)
                {
                    DisplayPathInfo _dpinfo = item[i];
                    TargetModeInfo _mode = GetPreferredMode(_dpinfo);
                    if (_mode.ActiveSize.X == 0 || _mode.ActiveSize.Y == 0)
                    {
                        _mode.ActiveSize = new Region2D(1024, 768);
                        _mode.vSyncFreq = new Rational(60, 1);
                    }
                    // With IsSourceResolution set, a path is clamped to its preferred size only
                    // when its source mode exceeds it in either dimension. A 2560x1440 source on a
                    // 1920x1080 monitor becomes 1920x1080, and a 1280x720 source is left alone.
                    if (item.IsSourceResolution)
                    {
                        if (_dpinfo.SourceMode.Width > _mode.ActiveSize.X || _dpinfo.SourceMode.Height > _mode.ActiveSize.Y)
                        {
                            _dpinfo.SourceMode.Width = _mode.ActiveSize.X;
                            _dpinfo.SourceMode.Height = _mode.ActiveSize.Y;
                            _dpinfo.RefreshRate = _mode.vSyncFreq;
                            _isRound = true;
                        }
                    }
                    else
                    {
                        _dpinfo.SourceMode.Width = _mode.ActiveSize.X;
                        _dpinfo.SourceMode.Height = _mode.ActiveSize.Y;

                        _dpinfo.SourceMode.PixelFormat = ColorFormat._32bpp;
                        _dpinfo.RefreshRate = _mode.vSyncFreq;
                        _isRound = true;
                    }

                    // _isRound is never reset inside the loop. Once one path is adjusted, that
                    // path and every later one are repositioned, while earlier unchanged paths
                    // keep their positions.
                    if (_isRound)
                    {
                        _dpinfo.SourceMode.Position = new PointL((int)width, 0);
                    }
                    // Width accumulates only for Extend. In other non-Clone topologies every
                    // repositioned path is placed at x = 0.
                    if (item.TopologyId == Topology.Extend)
                    {
                        width += _dpinfo.SourceMode.Width;
                    }
                    item.SetAt(i, _dpinfo);
                }

                if (_isRound)
                {
                    item.IsSourceResolution = true;
                }
            }
            else
            {
                // Clone needs at least two paths. A single path returns false unchanged.
                if (item.Count < 2)
                {
                    return false;
                }

                bool _refreshRateChanged = false;
                Rational _vsyncfreq=new Rational();
                uint width = 0;
                uint height = 0;

                // With IsSourceResolution set, path 0's current source size and refresh rate are
                // the reference, and path 0's own preferred mode is not read. Fallback is
                // triggered if any later monitor prefers a smaller width, a smaller height or a
                // lower rounded refresh rate.
                if (item.IsSourceResolution)
                {
                    width = item[0].SourceMode.Width;
                    height = item[0].SourceMode.Height;
                    Rational refreshrate = item[0].RefreshRate;
                    _vsyncfreq = refreshrate;

                    uint minwidth = width;
                    uint minheight = height;
                    Rational minrefreshrate = refreshrate;

                    for (int i = 1; i < item.Count; i++)
                    {
                        DisplayPathInfo _dpinfo = item[i];

                        TargetModeInfo _mode = GetPreferredMode(_dpinfo);
                        if (_mode.ActiveSize.X == 0 || _mode.ActiveSize.Y == 0)
                        {
                            _mode.ActiveSize = new Region2D(1024, 768);
                            _mode.vSyncFreq = new Rational(60, 1);
                        }
                        if (_mode.ActiveSize.X < minwidth)
                        {
                            minwidth = _mode.ActiveSize.X;
                        }
                        if (_mode.ActiveSize.Y < minheight)
                        {
                            minheight = _mode.ActiveSize.Y;

                        }
                        if ((minrefreshrate.RefreshRateRounded) > (_mode.vSyncFreq.RefreshRateRounded))
                        {
                            minrefreshrate = _mode.vSyncFreq;
                        }
                    }

                    // The minimums only decide whether to fall back. They are not applied, since
                    // the fallback below always uses 1024x768.
                    if ((minwidth < width) || (minheight < height) || (minrefreshrate.RefreshRateRounded < refreshrate.RefreshRateRounded))
                    {
                        _isRound = true;
                    }
                }
                else
                {
                    // Without IsSourceResolution, the first path's preferred mode becomes the
                    // common mode. Any later path whose preferred size or rounded refresh rate
                    // differs forces the fallback.
                    width = 0;
                    height = 0;
                    _vsyncfreq = new Rational(0u, 1u);

                    for (int i = 0; i < item.Count; i++)
                    {
                        DisplayPathInfo _dpinfo = item[i];
                        TargetModeInfo _modeInfo = GetPreferredMode(_dpinfo);
                        if (_modeInfo.ActiveSize.X == 0 || _modeInfo.ActiveSize.Y == 0)
                        {
                            _modeInfo.ActiveSize = new Region2D(1024, 768);
                            _modeInfo.vSyncFreq = new Rational(60, 1);
                        }

                        // The first iteration always takes this branch, because the 1024x768
                        // substitution keeps sizes non-zero. _refreshRateChanged is therefore true
                        // whenever this branch runs.
                        if (width == 0 && height == 0)
                        {
                            width = _modeInfo.ActiveSize.X;
                            height = _modeInfo.ActiveSize.Y;
                            _vsyncfreq = _modeInfo.vSyncFreq;
                            _refreshRateChanged = true;

                        }
                        else
                        {
                            // For example, clone displays preferring 1920x1080@60 and 1366x768@60
                            // differ in size, so the loop stops and every path falls back to
                            // 1024x768.
                            if (width != _modeInfo.ActiveSize.X || height != _modeInfo.ActiveSize.Y || _vsyncfreq.RefreshRateRounded != _modeInfo.vSyncFreq.RefreshRateRounded)
                            {
                                _isRound = true;
                                break;
                            }
                        }

                    }


                }

                // The fallback sets every path to 1024x768, 32bpp, 60 Hz. Positions are not
                // touched.
                if (_isRound) 
                {
                    int i;
                    _vsyncfreq = new Rational(60, 1);
                    for ( i = 0; i < item.Count; i++)
                    {
                        DisplayPathInfo _dpinfo = item[i];
                        _dpinfo.SourceMode.Width = 1024;
                        _dpinfo.SourceMode.Height = 768;
                        _dpinfo.SourceMode.PixelFormat = ColorFormat._32bpp;
                        _dpinfo.RefreshRate = _vsyncfreq;

                        item.SetAt(i, _dpinfo);
                        
                    }
                    item.IsSourceResolution = true;
                }
                else 
                {
                    // When all preferred modes agree, they are applied to every path. The method
                    // still returns false here, because only the fallback counts as rounding.
                    if (_refreshRateChanged)
                    {
                        for (int i = 0; i < item.Count; i++)
                        {
                            DisplayPathInfo _dpinfo = item[i];
                            _dpinfo.SourceMode.Width = width;
                            _dpinfo.SourceMode.Height = height;

                            _dpinfo.SourceMode.PixelFormat = ColorFormat._32bpp;
                            _dpinfo.RefreshRate = _vsyncfreq;

                            item.SetAt(i, _dpinfo);
                        }

                        item.IsSourceResolution = true;

                    }
                }
            }

            return _isRound;
        }

        /// <summary>
        /// Unlike CreateInstance, each vendor class is probed independently, and the flags of all
        /// supported ones are combined with OR. For example, a system with Intel and AMD support
        /// gets Unknown | Intel | AMD.
        /// </summary>
        protected static GPUType GetRealGPUType()
        {
            DisplayDevice _result = null;
            GPUType _gputype;

            _gputype = GPUType.Unknown;

            // Each probe instance is disposed right after its check. An exception stops probing,
            // and the flags gathered so far are returned.
            try
            {

                _result = new Solvimex.Display.Control.Intel.DisplayDeviceIntel();
                if (_result.IsSupported())
                {
                    _gputype |= GPUType.Intel;
                }
                _result.Dispose();


                _result = new Solvimex.Display.Control.NVIDIA.DisplayDeviceNVIDIA();
                if (_result.IsSupported())
                {
                    _gputype |= GPUType.nVIDIA;
                }
                _result.Dispose();

                _result = new Solvimex.Display.Control.NVIDIALEGACY.DisplayDeviceNVIDIALegacy();
                if (_result.IsSupported())
                {
                    _gputype |= GPUType.nVIDIALegacy;
                }
                _result.Dispose();

                _result = new Solvimex.Display.Control.AMD.DisplayDeviceAMD();
                if (_result.IsSupported())
                {
                    _gputype |= GPUType.AMD;
                }
                _result.Dispose();


            }
            catch (Exception)
            {
            }
            finally
            {
                if (_result != null)
                {
                    _result.Dispose();
                    _result = null;
                }

            }



            return _gputype;
        }
        
        /// <summary>
        /// A ready snapshot is copied into the caller's item, so the caller can change or dispose
        /// its item without affecting the cache. Without a snapshot, this instance's back end is
        /// called live.
        /// </summary>
        protected DisplayErrorCode GetCachedCurrentDisplay(ref DisplayItem item, ref DisplayProcFlag flag)
        {
            DisplayErrorCode _result;
            if (iscachedReady)
            {
                item.CopyFrom(cachedCurDisplayItem);
                flag = cachedCurFlag;
                _result = DisplayErrorCode.Success;
            }
            else
            {
                _result = this.CallGetCurrentDisplay(ref item, ref flag);
            }
            return _result;
        }
        /// <summary>
        /// Same as GetCachedCurrentDisplay, but for the list of all paths, which has no flag.
        /// </summary>
        protected DisplayErrorCode GetCachedAllDisplayPaths(ref DisplayItem item)
        {
            DisplayErrorCode _result;
            if (iscachedReady)
            {
                item.CopyFrom(cachedAllDisplayItem);
                _result = DisplayErrorCode.Success;
            }
            else
            {
                _result = this.CallGetAllDisplayPaths(ref item);
            }

            return _result;
        }

        /// <summary>
        /// Only the managed chain link is released here. Subclasses can override this to release
        /// their own resources.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                DisposeNextInstance();
            }
        }
        /// <summary>
        /// Disposing the head disposes every linked instance through DisposeNextInstance.
        /// </summary>
        public void Dispose()
        {
           this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    
    }
}
