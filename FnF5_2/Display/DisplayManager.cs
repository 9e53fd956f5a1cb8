/// @file DisplayManager.cs
/// @brief Display Manager 클래스

using System;
using System.Text;
using System.Collections.Generic;

using Solvimex.Display.Control;
using Solvimex.Display.Storage.RegistryKeyDB;
using Solvimex.Display.DataType;
using Solvimex.Display.WorkAround;

namespace Solvimex.Display
{
    /// System Use Register Display Manager
    public partial class DisplayManager : IDisposable
    {
        /// RegeditStorage 전역변수
        private StorageRegistryKey storage = null;
        /// <summary>
        /// Holds discovery-adjusted copies of items, written only by GetAvailableDisplayKeys.
        /// GetDisplayItem reads this store before the main storage, so a cached copy hides the
        /// stored one until the cache is cleared. It is cleared at the start of each
        /// GetAvailableDisplayKeys call and in RestoreDefault, and DeleteDisplayItem removes keys
        /// from it as well as from storage.
        /// </summary>
        private StorageRegistryKey storagecache = null;
        /// <summary>
        /// Keeps one record per connector-and-topology combination, written by RestoreDisplayState
        /// so a later restore to the same combination can reuse its modes. It may be null, and
        /// RestoreDisplayState skips that whole step when it is.
        /// </summary>
        private StorageRegistryKey storageauto = null;
        /// <summary>
        /// Holds the single "Current" baseline that ZoomResolution cycles around. Every successful
        /// display change made through this class, other than a zoom, empties it through
        /// ClearStorageZoom, so the baseline survives only across consecutive zoom steps.
        /// </summary>
        private StorageRegistryKey storagezoom = null;
        /// <summary>
        /// Every hardware query and every mode change in this class goes through this device
        /// object.
        /// </summary>
        private DisplayDevice displayDevice = null;
        /// <summary>
        /// User-visible order of item keys. Each method that changes it writes the whole list back
        /// under DisplayConfigOrderValue. SyncDatabase reloads it from storage. The Configuration
        /// and AddFavorite keys are never added to it.
        /// </summary>
        private List<string> OrderKeys = null;
        /// <summary>
        /// Converts raw path data for a generic GPU and maps items onto conversionMap before they
        /// are returned or stored.
        /// </summary>
        private ItemConversion commonConConversion = null;
        /// <summary>
        /// Converted snapshot of all display paths, used to expand generator scripts and to map
        /// items. GetAvailableDisplayKeys and SaveCurrentDisplayState dispose the old one and
        /// rebuild it. SetDisplayState builds it only when it is still null, and GetDisplayItem may
        /// pass it on while it is still null.
        /// </summary>
        private DisplayItem conversionMap = null;

        /// <summary>
        /// When false, MakeGeneralMapping does not create the Extend and Swap12 entries, and
        /// GetAvailableDisplayKeys hides any such entries it finds in storage.
        /// </summary>
        private bool IsSupportMM = true;    // Multi Monitor 지원 여부

        // int index 0 ~ target count-1
        private DisplayItem GetDisplayMultiPath(int index)
        {
            DisplayItem retval = null;

            // Used as the per-index callback for displayDevice.GetAvailableDisplays. An
            // out-of-range index yields null here, while the public GetDisplayItem(int) returns an
            // empty item instead.
            if (index >= 0 && index < this.OrderKeys.Count)
            {
                // Goes through GetDisplayItem, so the device is handed the cached,
                // discovery-adjusted copy when one exists.
                retval = this.GetDisplayItem(this.OrderKeys[index]);
            }
            else
            {
                retval = null;
            }

            return retval;
        }


        /// General ampping에 대한 초기화 
        private void MakeGeneralMapping()
        {
            // A single variable is reused by each block below. Each block's finally disposes it
            // before the next block assigns a new instance.
            DisplayItem item = null;

            try
            {
                // The built-in Internal, Clone, External, Extend and Swap12 entries are appended
                // to the end of OrderKeys in that order. Any user entries already in the list keep
                // their positions ahead of them.
                item = new DisplayItem();
                item.Key = Signature.DisplayConfigDeviceInternalKey;
                // Deleting first removes any older entry with this key from both stores and from
                // OrderKeys, so the Add below leaves exactly one occurrence of the key. The call
                // also rewrites the stored order.
                this.DeleteDisplayItem(item.Key);
                item.Name = "";
                item.IsSourceResolution = false;
                item.IsTargetMonitor = false;
                item.TopologyId = Topology.Single;
                item.IsSticky = true;
                item.IsFavorite = false;
                // These script lines are stored as written and expanded later by DisplayScripter
                // against the paths and the current display. The entry itself holds no concrete
                // paths until that expansion.
                item.Generator = new string[] {
                    "<?xml version=\"1.0\"?>\n",
                    "<Generator>\n",
                    "<Displays>\n",
                    "<Display source=\"0\" device=\"LCD\" />\n",
                    "</Displays>\n",
                    "</Generator>\n"
                };
                // The key joins OrderKeys only when the storage write reports success, so a failed
                // write leaves the entry out of the visible order.
                if (this.storage.WriteItem(item.Key, item))
                {
                    this.OrderKeys.Add(item.Key);
                }
            }
            finally
            {
                // No block catches exceptions. An exception in any block disposes the item here
                // and then leaves the method, so the blocks after it and the final order write are
                // skipped.
                if (item != null)
                {
                    item.Dispose();
                }
            }

            try
            {
                item = new DisplayItem();
                item.Key = Signature.DisplayConfigDeviceCloneKey;
                this.DeleteDisplayItem(item.Key);
                item.Name = "";
                item.IsSourceResolution = false;
                item.IsTargetMonitor = false;
                item.TopologyId = Topology.Clone;
                item.IsSelectable = true;
                item.IsSticky = true;
                item.IsFavorite = false;
                item.Generator = new string[] {
                    "<?xml version=\"1.0\"?>\n",
                    "<Generator>\n",
                    "<Displays>\n",
                    "<Display source=\"0\" device=\"LCD,ANY\" />\n",
                    "<Display source=\"0\" device=\"!LCD\" />\n",
                    "</Displays>\n",
                    "</Generator>\n"
                };
                if (this.storage.WriteItem(item.Key, item))
                {
                    this.OrderKeys.Add(item.Key);
                }
            }
            finally
            {
                if (item != null)
                {
                    item.Dispose();
                }
            }

            try
            {
                item = new DisplayItem();
                item.Key = Signature.DisplayConfigDeviceExternalKey;
                this.DeleteDisplayItem(item.Key);
                item.Name = "";
                item.IsSourceResolution = false;
                item.IsTargetMonitor = false;
                item.TopologyId = Topology.Single_External;
                item.IsSelectable = true;
                item.IsSticky = true;
                item.IsFavorite = false;
                item.Generator = new string[] {
                    "<?xml version=\"1.0\"?>\n",
                    "<Generator>\n",
                    "<Displays>\n",
                    "<Display source=\"0\" device=\"!LCD\" />\n",
                    "</Displays>\n",
                    "</Generator>\n"
                };
                if (this.storage.WriteItem(item.Key, item))
                {
                    this.OrderKeys.Add(item.Key);
                }
            }
            finally
            {
                if (item != null)
                {
                    item.Dispose();
                }
            }

            // Extend and Swap12 need two outputs, so they are created only when multi-monitor
            // support is enabled.
            if (this.IsSupportMM)
            {
                try
                {
                    item = new DisplayItem();
                    item.Key = Signature.DisplayConfigDeviceExtendKey;
                    this.DeleteDisplayItem(item.Key);
                    item.Name = "";
                    item.IsSourceResolution = false;
                    item.IsTargetMonitor = false;
                    item.TopologyId = Topology.Extend;
                    item.IsSelectable = true;
                    item.IsSticky = true;
                    item.IsFavorite = false;
                    item.Generator = new string[] {
                        "<?xml version=\"1.0\"?>\n",
                        "<Generator>\n",
                        "<Displays>\n",
                        "<Display source=\"0\" device=\"?:PRIMARY_WHEN_EXTEND:LCD,DISPLAYPORT,DVI,HDMI,RGB\" />\n",
                        "<Display source=\"1\" device=\"ANY\" />\n",
                        "</Displays>\n",
                        "</Generator>\n"
                    };
                    if (this.storage.WriteItem(item.Key, item))
                    {
                        this.OrderKeys.Add(item.Key);
                    }
                }
                finally
                {
                    if (item != null)
                    {
                        item.Dispose();
                    }
                }

                try
                {
                    item = new DisplayItem();
                    item.Key = Signature.DisplayConfigDeviceSwitchKey;
                    this.DeleteDisplayItem(item.Key);
                    item.Name = "";
                    item.IsSourceResolution = false;
                    item.IsTargetMonitor = false;
                    item.IsSticky = true;
                    item.IsFavorite = false;
                    // Swap12 gets no generator script. GetAvailableDisplayKeys decides its
                    // visibility each time from whether the current display is a two-path Extend.
                    item.TopologyId = Topology.Swap12;
                    if (this.storage.WriteItem(item.Key, item))
                    {
                        this.OrderKeys.Add(item.Key);
                    }
                }
                finally
                {
                    if (item != null)
                    {
                        item.Dispose();
                    }
                }
            }

            try
            {
                item = new DisplayItem();
                // The Configuration entry is not deleted first and never enters OrderKeys.
                // GetAvailableDisplayKeys appends it to the result on its own when its IsShown
                // flag is set.
                item.Key = Signature.DisplayConfigDeviceConfKey;
                item.Name = "";
                item.IsSourceResolution = false;
                item.IsTargetMonitor = false;
                item.IsSticky = true;
                item.IsFavorite = false;
                item.TopologyId = Topology.Configuration;
                this.storage.WriteItem(item.Key, item);
            }
            finally
            {
                if (item != null)
                {
                    item.Dispose();
                }
            }

            try
            {
                item = new DisplayItem();
                item.Key = Signature.DisplayConfigDeviceSaveKey;
				item.Name = "";
                item.IsSourceResolution = false;
                item.IsTargetMonitor = false;
                item.IsSticky = true;
                // The AddFavorite entry starts visible only when WorkAroundFramework reports XP.
                // On other systems it starts hidden until SetFavoriteItem or SetDisplayItemShow
                // changes it.
                if(WorkAroundFramework.GetNowOS() == OSType.XP )
                {
                    item.IsShown = true;
                }
                else
                {
                    item.IsShown = false;
                }
                item.IsFavorite = false;
                item.TopologyId = Topology.AddFavorite;
                this.storage.WriteItem(item.Key, item);

                // This is the only write of the order that the blocks above accumulated, so every
                // Add above reaches storage here at once.
                this.storage.WriteKeys(Signature.DisplayConfigOrderValue, this.OrderKeys);
            }
            finally
            {
                if (item != null)
                {
                    item.Dispose();
                }
            }
        }

        /// 같은지 결과 여부
        /// @param item1   - 비교할 DisplayItem 1
        /// @param item2   - 비교할 DisplayItem 2  
        /// @param isnamechk - 이름 체크 여부
        /// @return 체크결과 여부
        private bool IsSameDisplayItem(DisplayItem item1, DisplayItem item2, bool isnamechk)
        {
            // Combines the structural comparison with an exact name comparison. Two null names
            // count as equal, and a null name against a non-null name gives false.
            bool retval = false;

            if (this.IsSameDisplayItem(item1, item2) == true)
            {
                if (item1.Name != null && item2.Name != null && item1.Name == item2.Name)
                {
                    retval = true;
                }
                else if (item1.Name == null && item2.Name == null)
                {
                    retval = true;
                }
            }

            return retval;
        }

        /// 같은지 결과 여부
        /// @param item1   - 비교할 DisplayItem 1 
        /// @param item2   - 비교할 DisplayItem 2  
        /// @return 체크결과 여부
        private bool IsSameDisplayItem(DisplayItem item1, DisplayItem item2)
        {
            // Argument order matters here. The optional SourceMode and TargetDevice checks are
            // switched on by item2's flags only, so a stored item passed as item2 decides how
            // strict the match is.
            bool retval = false;

            // A different topology or a different path count returns false without looking at the
            // individual paths.
            if (item1.TopologyId != item2.TopologyId)
            {

            }
            else if (item1.Count != item2.Count)
            {

            }
            else
            {
                int cnt = 0;

                // Counts every (i, j) pair that agrees on TargetID and SourceID, plus SourceMode
                // and TargetDevice when item2 asks for them. For example, two paths that each find
                // exactly one partner give cnt = 2, which equals Count, so the result is true.
                for (int i = 0; i < item1.Count; i++)
                {
                    for (int j = 0; j < item2.Count; j++)
                    {
                        if (item1[i].TargetID != item2[j].TargetID)
                        {
                            continue;
                        }
                        if (item1[i].SourceID != item2[j].SourceID)
                        {
                            continue;
                        }
                        if (item2.IsSourceResolution == true)
                        {
                            if (item1[i].SourceMode != item2[j].SourceMode)
                            {
                                continue;
                            }
                        }
                        if (item2.IsTargetMonitor == true)
                        {
                            if (item1[i].TargetDevice != item2[j].TargetDevice)
                            {
                                continue;
                            }
                        }

                        cnt++;
                    }
                }

                // The result is true only when the number of matching pairs equals item1's path
                // count.
                if (cnt != item1.Count)
                {

                }
                else
                {
                    retval = true;
                }
            }

            return retval;
        }

        /// 현재 상태에 해당하는 키값 검색
        /// @param keys            - 검색할 키값들
        /// @param curitem         - 현재 정보
        /// @return 키값
        private string GetCurrentKey(string[] keys, DisplayItem curitem)
        {
            string retval = null;
            // Starts as the Internal key. An empty current display, or an exception from
            // GetDisplayItem, therefore returns the Internal key or whatever curkey held when the
            // exception was thrown.
            string curkey = Signature.DisplayConfigDeviceInternalKey;

            bool iscr = false;
            string maybekey = null;
            DisplayItem tempitem = null;
            string tempkey = null;

            try
            {
                if (curitem.Count > 0)
                {
                    iscr = false;

                    // Keys are tried in the given order. For example, with keys [A, B], where A is
                    // a selectable Clone entry and B matches the current Clone state exactly,
                    // maybekey becomes A and the result is B. If B did not match, the result would
                    // fall back to A.
                    foreach (string key in keys)
                    {
                        tempkey = key;

                        tempitem = this.GetDisplayItem(tempkey);

                        // Records only the first selectable entry whose topology equals the
                        // current one. It is used as the answer when no entry matches exactly.
                        if (curitem.TopologyId == tempitem.TopologyId && maybekey == null && tempitem.IsSelectable == true)
                        {
                            maybekey = tempkey;
                        }

                        // The current item is passed first, so the stored entry's own flags decide
                        // whether resolution and monitor identity must also match.
                        if (this.IsSameDisplayItem(curitem, tempitem) == false)
                        {
                            continue;
                        }

                        iscr = true;

                        curkey = tempkey;

                        break;
                    }

                    if (iscr == false && maybekey != null)
                    {
                        curkey = maybekey;
                    }
                }
            }
            catch (Exception e)
            {

            }
            finally
            {

            }

            retval = curkey;

            return retval;
        }

        /// 저장된 예외 정보 초기화
        private void ClearStorageZoom()
        {
            // The zoom store may be null. In that case there is no baseline to reset and the
            // method does nothing.
            if (this.storagezoom == null)
            {
                return;
            }

            this.storagezoom.ClearItems();
        }

        /// 전체 키값
        /// @return 전체 키값
        public string[] GetAllDisplayKeys()
        {
            // Returns a copy of the order, so changing the array does not change OrderKeys.
            return this.OrderKeys.ToArray();
        }

        /// 가능한 키값들(재발견)
        /// @param curkey          - 발견시 반환되는 현재 키값(OUT).
        /// @param isRecursiveAll  - 내부 상태변경을 무시하고 전처리 수행여부
        /// @return 가능한 키값들
        public string[] GetAvailableDisplayKeys(ref string curkey, bool isRecursiveAll)
        {
            DisplayItem item = null;
            string tempkey = null;
            List<string> sources = new List<string>();

            DisplayScripter ds = null;
            List<string> availables = null;
            DisplayItem allitem = null;
            int externalCount = 0;
            bool isFindInternal = false;
            DataType.DisplayItem curitem = null;
            string maybekey = null;

            // Clearing the cache first means every item is re-evaluated against the current
            // hardware. Items skipped in the loop below then fall back to their stored copies in
            // GetDisplayItem.
            this.storagecache.ClearItems();

            string[] retval;
            try
            {
                // Both snapshots are taken once and used for every item, so all items are judged
                // against the same hardware state.
                allitem = this.displayDevice.GetAllDisplayPaths();

                curitem = this.displayDevice.GetCurrentDisplay();

                externalCount = 0;
                isFindInternal = false;

                // conversionmap 생성
                for (int i = 0; i < allitem.Count; i++)
                {
                    if (true == allitem[i].IsTargetAvailable)
                    {
                        if (OutputTechnology.INTERNAL != allitem[i].OutputConnector)
                        {
                            externalCount++;
                        }
                        else
                        {
                            isFindInternal = true;
                        }
                    }

                }

                if (null != this.conversionMap)
                {
                    this.conversionMap.Dispose();
                    this.conversionMap = null;
                }

                // The map is rebuilt from this call's path snapshot, and the previous instance is
                // disposed first, so scripts and later mappings use the current hardware.
                this.conversionMap = new DisplayItem(allitem);
                this.commonConConversion.Convert(GPUType.Generic, ref this.conversionMap, 0, 0);

                availables = new List<string>();

                foreach (string key in this.OrderKeys)
                {

                    bool _ischange = false;

                    tempkey = key;

                    // The using block disposes each item on every path out of the iteration,
                    // including the continue statements.
                    using (item = new DisplayItem())
                    {

                        // Reads from the main storage, not the cache. Every evaluation therefore
                        // starts from the saved definition, and adjustments made in earlier calls
                        // do not build up.
                        this.storage.ReadItem(tempkey, ref item);

                        // With isRecursiveAll set, hidden items are forced visible. Only the
                        // cached copy changes, so the stored IsShown flag stays as it is.
                        if (isRecursiveAll == true)
                        {
                            item.IsShown = true;
                            _ischange = true;
                        }
                        else if (item.IsShown == false)
                        {
                            // Hidden items are neither adjusted nor cached, so GetDisplayItem
                            // still returns their stored copy.
                            continue; // K770 Spec#7.6.2.1.1, K800 Spec#7.7.2.1.1
                        }

                        // 조건: MM 이 지원되지 않고, 저장된 값이 Extend 또는 MM인 경우                    
                        if (false == this.IsSupportMM && (item.TopologyId == Topology.Extend || item.TopologyId == Topology.Swap12))
                        {
                            // The hidden state is written to the cache only, so GetDisplayItem
                            // reports these entries as hidden while the stored entries remain as
                            // they are.
                            item.IsShown = false;
                            this.storagecache.WriteItem(item.Key, item);
                            continue;
                        }

                        // With fewer than two external targets, every selectable item is marked
                        // not selectable. GetCurrentKey then no longer uses these items as the
                        // same-topology fallback.
                        if (externalCount<2)
                        {
                            if (true == item.IsSelectable)
                            {
                                item.IsSelectable = false;
                                _ischange = true;
                            }
                        }
                        else if(false==isFindInternal && externalCount == 2)
                        {
                            if(Topology.Single_External == item.TopologyId)
                            {
                                if(true==item.IsSelectable)
                                {
                                    item.Clear();
                                    item.Generator= null;
                                    _ischange = true;
                                }
                            }
                            else if(true == item.IsSelectable)
                            {
                                item.IsSelectable = false;
                                _ischange = true;
                            }
                        }
                        else
                        {
                            // In every remaining hardware case, a selectable item loses its paths
                            // and its script. Because Generator becomes null, the script expansion
                            // below is skipped for it.
                            if(true==item.IsSelectable)
                            {
                                item.Clear();
                                item.Generator = null;
                                _ischange = true;
                            }
                        }

                        // Generator만 남은 Item을 처리하는 방법
                        if (item.Generator != null && item.Generator.Length > 0)
                        {

                            using (ds = new DisplayScripter(this.displayDevice, this.conversionMap, curitem, item.Generator))
                            {

                                ds.DynamicParser(ref item);
                                _ischange = true;
                            }
                        }

                        // for Swap
                        if (item.TopologyId == Topology.Swap12)
                        {
                            // Swap12 is offered only while the current display is an Extend with
                            // exactly two paths. Otherwise it is hidden in the cache.
                            if (curitem.TopologyId == Topology.Extend && curitem.Count == 2)
                            {
                                item.IsShown = true;
                                _ischange = true;
                            }
                            else
                            {
                                item.IsShown = false;
                                _ischange = true;
                            }
                        }

                        // save value 
                        if (_ischange == false)
                        {
                            continue;
                        }

                        storagecache.WriteItem(item.Key, item);

                    } // destroy item

                } // foreach

                // The device decides which keys are available now. It reads items by index through
                // GetDisplayMultiPath, so it sees the cached adjustments made above.
                availables.AddRange(displayDevice.GetAvailableDisplays(GetDisplayMultiPath));

                // Only the keys the device reported are searched, so curkey names an entry valid
                // for the current hardware or falls back to the Internal key.
                curkey = GetCurrentKey(availables.ToArray(), curitem);

                // use available
                foreach (string key in this.OrderKeys)
                {
                    tempkey = key;

                    foreach (string source in availables)
                    {
                        maybekey = source;

                        if (maybekey == tempkey)
                        {
                            sources.Add(maybekey);
                            break;
                        }

                    }
                }

                DataType.DisplayItem confionditem = null;

                // One item object receives both reads. Each read fills it in turn, and it is
                // disposed once at the end.
                using (confionditem = new DataType.DisplayItem())
                {
                    if (this.storage.ReadItem(Signature.DisplayConfigDeviceConfKey, ref confionditem))
                    {
                        if (confionditem.IsShown == true)
                        {
                            sources.Add(Signature.DisplayConfigDeviceConfKey);
                        }
                    }

                    if (this.storage.ReadItem(Signature.DisplayConfigDeviceSaveKey, ref confionditem))
                    {
                        if (confionditem.IsShown == true)
                        {
                            sources.Add(Signature.DisplayConfigDeviceSaveKey);
                        }
                    }
                }

                // If curkey is not among the available keys, it moves to the first returned key.
                // When nothing is available at all, the Configuration key becomes both curkey and
                // the only result.
                if (availables.Contains(curkey))
                {
                    // nothing to do
                }
                else if (sources.Count > 0)
                {
                    curkey = sources[0];
                }
                else
                {
                    curkey = Signature.DisplayConfigDeviceConfKey;
                    sources.Add(curkey);
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {

            }

            // After an exception, the result holds whatever keys were collected up to that point,
            // and curkey keeps its last assigned value.
            retval = sources.ToArray();
            return retval;

        }

        /// (하드웨어)상태가 변하진 않지만 최초 상태 체크용 (저장소 내용을 변경하지 않음)
        /// @param curkey  - ini은 null이며 검색되면 현재키값으로 갱신(OUT).
        /// @see GetAvailableDisplayKeys(ref string curkey, bool isRecursiveAll)
        /// @return 키값 여부
        public string[] GetAvailableDisplayKeys(ref string curkey)
        {
            return this.GetAvailableDisplayKeys(ref curkey, false);
        }

        /// 현재상태 저장
        /// @param name   - 이름
        /// @param flag   - 플래그
        /// @return 저장 성공여부
        public bool SaveCurrentDisplayState(string name, DisplaySaveFlag flag)
        {
            DisplayItem item = null;

            bool retval = false;
            try
            {
                // A current display with no paths is not saved, and the method returns false.
                item = this.displayDevice.GetCurrentDisplay();

                if (item.Count > 0)
                {
                    // Each save gets a fresh GUID key, so saving the same state twice creates two
                    // separate entries.
                    item.Key = Guid.NewGuid().ToString();
                    item.Name = name;
                    // Each flag bit is tested on its own. For example, SaveResolution combined
                    // with AddToFavorite gives IsSourceResolution true, IsTargetMonitor false and
                    // IsFavorite true.
                    item.IsSourceResolution = (flag & DisplaySaveFlag.SaveResolution) == DisplaySaveFlag.SaveResolution ? true : false;
                    item.IsTargetMonitor = (flag & DisplaySaveFlag.IdentifyMonitor) == DisplaySaveFlag.IdentifyMonitor ? true : false;
                    item.IsFavorite = (flag & DisplaySaveFlag.AddToFavorite) == DisplaySaveFlag.AddToFavorite ? true : false;

                    // In generator mode the snapshot is mapped onto a freshly built conversion map
                    // and turned into XML script lines. Its concrete paths are then cleared, so
                    // the stored entry holds only the script.
                    if (this.displayDevice.UseGenerator)
                    {
                        if (null != this.conversionMap)
                        {
                            this.conversionMap.Dispose();
                            this.conversionMap = null;
                        }
                        this.conversionMap = new DisplayItem(this.displayDevice.GetAllDisplayPaths());
                        this.commonConConversion.Convert(GPUType.Generic, ref this.conversionMap, 0, 0);
                        this.commonConConversion.ConvertByMapping(ref item, this.conversionMap);

                        item.Generator = DisplayScripter.GenerateXML(item);
                        item.Clear();
                    }

                    this.storage.WriteItem(item.Key, item);

                    // New saves go to the front of the order, and the whole order is written back
                    // right away.
                    this.OrderKeys.Insert(0, item.Key);
                    this.storage.WriteKeys(Signature.DisplayConfigOrderValue, this.OrderKeys);

                    retval = true;
                }
            }
            catch (Exception e)
            {

            }
            finally
            {

            }

            // Any exception leaves the result false. In that case the order write may or may not
            // have happened, depending on where the exception was thrown.
            return retval;
        }

        /// 상태 복구
        /// @param key   - 복구할 아이템의 키
        /// @return 상태 복구 여부
        public bool RestoreDisplayState(string key)
        {
            bool retval = false;
            DisplayItem curitem = null;
            DisplayItem restoreitem = null;
            DisplayItem request = null;

            try
            {
                // The item is read cache-first, so a discovery-adjusted copy is what gets applied.
                restoreitem = this.GetDisplayItem(key);

                curitem = this.displayDevice.GetCurrentDisplay();

                // If the hardware already matches, the method returns true without calling
                // SetCurrentDisplay or clearing the zoom baseline.
                if (this.IsSameDisplayItem(curitem, restoreitem))
                {
                    retval = true;
                }
                else
                {
                    if (this.storageauto != null)
                    {
                        // Builds the auto-record key by joining each path's connector name and
                        // appending the topology name. For example, connectors "A" and "B" in
                        // Extend give "ABExtend".
                        StringBuilder result = new StringBuilder();
                        foreach (DisplayPathInfo path in curitem)
                        {
                            result.Append(path.OutputConnectorName);
                        }

                        result.Append(curitem.TopologyId.ToString());

                        // The current configuration is stored under that key with its name and
                        // flags cleared. A later restore to the same combination can then reuse
                        // its modes.
                        curitem.Key = result.ToString();
                        curitem.Name = string.Empty;
                        curitem.IsSourceResolution = false;
                        curitem.IsTargetMonitor = false;

                        this.storageauto.WriteItem(curitem.Key, curitem);

                        // Only an item saved without resolution borrows modes from the auto-record
                        // of its own connector-and-topology combination.
                        if (restoreitem.IsSourceResolution == false)
                        {
                            StringBuilder autoresult = new StringBuilder();


                            foreach (DisplayPathInfo path in restoreitem)
                            {
                                autoresult.Append(path.OutputConnectorName);
                            }

                            autoresult.Append(restoreitem.TopologyId.ToString());

                            // The read reuses curitem as its target. The modes are then copied
                            // index by index, which requires the same path count and assumes the
                            // paths come in the same order.
                            if (this.storageauto.ReadItem(autoresult.ToString(), ref curitem) == true && restoreitem.Count == curitem.Count)
                            {
                                for (int i = 0; i < restoreitem.Count; i++)
                                {
                                    DisplayPathInfo temp = restoreitem[i];

                                    temp.SourceMode = curitem[i].SourceMode;
                                    temp.TargetMode = curitem[i].TargetMode;
                                    temp.RefreshRate = curitem[i].RefreshRate;
                                    temp.Scaling = curitem[i].Scaling;
                                    temp.ScanLineOrdering = curitem[i].ScanLineOrdering;

                                    restoreitem.SetAt(i, temp);
                                }
                                // Marking the item as carrying resolution makes SetCurrentDisplay
                                // receive the borrowed modes along with the layout.
                                restoreitem.IsSourceResolution = true;
                            }
                        }
                    }

                    DisplayErrorCode errorCode = this.displayDevice.SetCurrentDisplay(restoreitem);

                    if (errorCode == DisplayErrorCode.OK)
                    {

                    }
                    else
                    {
                        // A failed apply is raised as an exception, and the catch below turns it
                        // into false. The zoom baseline is then left untouched.
                        throw new Exception("Fail Error");
                    }

                    this.ClearStorageZoom();
                    retval = true;
                }
            }
            catch (Exception e)
            {

            }
            finally
            {

            }

            return retval;
        }

        /// 상태변경
        /// @param item      - 변경할 상태정보
        /// @param isstore   - 저장유무
        /// @param flag      - 플래그
        /// @return 상태변경 여부
        public bool SetDisplayState(DisplayItem item, bool isstore, DisplaySaveFlag flag)
        {
            DisplayErrorCode retval = DisplayErrorCode.Fail;

            DisplayScripter ds = null;
            DisplayItem curitem = null;
            DisplayItem olditem = null;
            string olditemkey = null;
            try
            {
                //우선 condition key가 있으면 컴버팅을 한다.
                if (item.Generator != null && item.Generator.Length > 0)
                {
                    curitem = this.displayDevice.GetCurrentDisplay();

                    if (this.conversionMap == null)
                    {
                        this.conversionMap = this.displayDevice.GetAllDisplayPaths();
                        this.commonConConversion.Convert(GPUType.Generic, ref this.conversionMap, 0, 0);
                    }

                    using (ds = new DisplayScripter(this.displayDevice, this.conversionMap, curitem, item.Generator))
                    {
                        ds.DynamicParser(ref item);
                    }
                }

                // The display is applied before anything is stored. A later storing step therefore
                // cannot undo a change that has already been made.
                retval = this.displayDevice.SetCurrentDisplay(item);

                if (retval == DisplayErrorCode.OK)
                {
                    this.ClearStorageZoom();
                }

                if (retval == DisplayErrorCode.OK)
                {
                    if (isstore == true)
                    {
                        // After a refresh, the hardware state is read again. The entry is stored
                        // only if the applied state actually matches what was requested.
                        this.displayDevice.RefreshTransaction();

                        curitem = this.displayDevice.GetCurrentDisplay();

                        if (this.IsSameDisplayItem(curitem, item))
                        {
                            // Finds the existing entry for the new state among all ordered keys.
                            // If none matches, the Internal key is used.
                            olditemkey = this.GetCurrentKey(this.GetAllDisplayKeys(), curitem);

                            olditem = this.GetDisplayItem(olditemkey);

                            // An existing entry with the same layout but a different name does not
                            // prevent a new save. Only a match on both structure and name reuses
                            // the existing entry.
                            if (this.IsSameDisplayItem(olditem, item, true) == false)
                            {
                                // The new entry follows the same rules as SaveCurrentDisplayState:
                                // a GUID key, flags taken from the bits, optional XML script form,
                                // and first place in the order.
                                item.Key = Guid.NewGuid().ToString();
                                item.IsSourceResolution = (flag & DisplaySaveFlag.SaveResolution) == DisplaySaveFlag.SaveResolution ? true : false;
                                item.IsTargetMonitor = (flag & DisplaySaveFlag.IdentifyMonitor) == DisplaySaveFlag.IdentifyMonitor ? true : false;
                                item.IsFavorite = (flag & DisplaySaveFlag.AddToFavorite) == DisplaySaveFlag.AddToFavorite ? true : false;

                                if (this.displayDevice.UseGenerator)
                                {
                                    item.Generator = DisplayScripter.GenerateXML(item);
                                    item.Clear();
                                }

                                this.storage.WriteItem(item.Key, item);

                                this.OrderKeys.Insert(0, item.Key);
                                this.storage.WriteKeys(Signature.DisplayConfigOrderValue, this.OrderKeys);
                            }
                            else
                            {
                                // A matching entry that was hidden is made visible again instead
                                // of being duplicated.
                                if (olditem.IsShown == false)
                                {
                                    olditem.IsShown = true;
                                    this.storage.WriteItem(olditem.Key, olditem);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                retval = DisplayErrorCode.Fail;
            }
            finally
            {

            }

            // Returns true only for an OK apply. When isstore is false, success depends on
            // SetCurrentDisplay alone.
            return DisplayErrorCode.OK == retval ? true : false;
        }

        /// 현재 상태의 XML
        /// @return 현재 상태를 표현하는 XML
        public string[] GetXMLByCurrentDisplayState()
        {
            DisplayItem item = null;

            item = this.displayDevice.GetCurrentDisplay();
            // The snapshot is flagged as carrying resolution before the XML is generated. Nothing
            // is stored or added to the order.
            item.IsSourceResolution = true;
            item.Generator = DisplayScripter.GenerateXML(item);

            return item.Generator;
        }

        /// 이름 변경
        /// @param key   - 변경할 아이템의 키
        /// @param name  - 새 이름
        /// @return 변경 성공여부
        public bool RenameDisplayItem(string key, string name)
        {
            bool retval = false;

            // Only keys in OrderKeys can be renamed, so the Configuration and AddFavorite entries
            // are refused here.
            if (this.OrderKeys.Contains(key) == false)
            {
                retval = false;
            }
            else
            {
                retval = this.storage.RenameItem(key, name);
            }

            return retval;
        }

        /// 아이템 삭제
        /// @param key   - 삭제할 아이템의 키
        public void DeleteDisplayItem(string key)
        {
            // The key is removed from both stores, so a stale cached copy cannot outlive the
            // stored entry.
            this.storage.DeleteItem(key);
            this.storagecache.DeleteItem(key);

            // Walking backwards lets RemoveAt delete every occurrence without shifting entries
            // that have not been checked yet.
            for (int i = this.OrderKeys.Count - 1; i >= 0; i--)
            {
                if (this.OrderKeys[i] == key)
                {
                    this.OrderKeys.RemoveAt(i);
                }
            }

            this.storage.WriteKeys(Signature.DisplayConfigOrderValue, this.OrderKeys);
        }

        /// 모든 경로 정보
        /// @return 모든 경로 정보
        public DisplayItem GetDisplayAllPathInfos()
        {
            DisplayItem retval = null;

            try
            {
                // Returns the converted path list. If any exception occurs, it returns null.
                retval = this.displayDevice.GetAllDisplayPaths();
                this.commonConConversion.Convert(GPUType.Generic, ref retval, 0, 0);
            }
            catch (Exception e)
            {

            }
            finally
            {

            }

            return retval;
        }

        /// 순서에 해당하는 아이템
        /// @param i   - 순서
        /// @return 아이템 (범위 밖이면 빈 아이템)
        public DisplayItem GetDisplayItem(int i)
        {
            DisplayItem retval = null;

            // Out-of-range indexes give an empty item rather than null, unlike
            // GetDisplayMultiPath.
            if (i >= 0 && i < this.OrderKeys.Count)
            {
                retval = this.GetDisplayItem(this.OrderKeys[i]);
            }
            else
            {
                retval = new DisplayItem();
            }

            return retval;
        }

        /// 키에 해당하는 아이템 (캐시 우선)
        /// @param key   - 아이템의 키
        /// @return 아이템
        public DisplayItem GetDisplayItem(string key)
        {
            DisplayItem retval = null;

            retval = new DisplayItem();
            // The cache wins over storage. After discovery, callers see the adjusted form, such as
            // expanded paths or hidden state, rather than the saved definition.
            if (this.storagecache.ReadItem(key, ref retval) == false)
            {
                this.storage.ReadItem(key, ref retval);
            }

            this.commonConConversion.ConvertByMapping(ref retval, this.conversionMap);

            return retval;
        }

        /// 순서에 해당하는 아이템 정보
        /// @param i   - 순서
        /// @return 아이템 정보 (범위 밖이면 빈 아이템)
        public DisplayItem GetDisplayItemInfo(int i)
        {
            DisplayItem retval = null;

            if (i >= 0 && i < this.OrderKeys.Count)
            {
                retval = this.GetDisplayItemInfo(this.OrderKeys[i]);
            }
            else
            {
                retval = new DisplayItem();
            }

            return retval;
        }

        /// 키에 해당하는 아이템 정보 (저장소 기준)
        /// @param key   - 아이템의 키
        /// @return 아이템 정보
        public DisplayItem GetDisplayItemInfo(string key)
        {
            DisplayItem retval = null;

            retval = new DisplayItem();
            // Reads the main storage only, so this returns the saved definition and ignores
            // discovery adjustments.
            this.storage.ReadItem(key, ref retval);

            if (retval.Generator != null && retval.Generator.Length > 0)
            {
                // Script-only entries are expanded with StaticParser, which is given only the item
                // and no device or current state.
                DisplayScripter.StaticParser(ref retval);
            }

            this.commonConConversion.ConvertByMapping(ref retval, this.conversionMap);

            return retval;
        }

        /// 두 키의 순서 교환
        /// @param key1   - 키 1
        /// @param key2   - 키 2
        /// @return 교환 성공여부
        public bool SwapOrderOfKeys(string key1, string key2)
        {
            int index1 = -1;
            int index2 = -1;

            // The scan stops once both keys are found. For example, swapping A and C in [A, B, C]
            // gives [C, B, A]. If either key is missing, nothing changes and the result is false.
            for (int i = 0; i < this.OrderKeys.Count; i++)
            {
                if (this.OrderKeys[i] == key1)
                {
                    index1 = i;
                }
                if (this.OrderKeys[i] == key2)
                {
                    index2 = i;
                }
                if (index1 >= 0 && index2 >= 0)
                {
                    break;
                }
            }

            if (index1 < 0 || index2 < 0)
            {
                return false;
            }

            this.OrderKeys[index1] = key2;
            this.OrderKeys[index2] = key1;
            this.storage.WriteKeys(Signature.DisplayConfigOrderValue, this.OrderKeys);

            return true;
        }

        /// 키를 다른 키 앞으로 이동
        /// @param key         - 이동할 키
        /// @param beforekey   - 기준 키 (null이면 맨 뒤)
        /// @return 이동 성공여부
        public bool MoveOrderBeforeOfKey(string key, string beforekey)
        {
            // A null key, or a key equal to the reference key, is refused before the order is
            // touched.
            if (key == null || key == beforekey)
            {
                return false;
            }

            bool isremoved = false;

            // Only the first occurrence is removed. The reference key is then searched for in the
            // shortened list.
            for (int i = 0; i < this.OrderKeys.Count; i++)
            {
                if (this.OrderKeys[i] == key)
                {
                    this.OrderKeys.RemoveAt(i);
                    isremoved = true;
                    break;
                }
            }

            if (isremoved == false)
            {
                return false;
            }

            if (beforekey != null)
            {
                // Inserts at the reference key's current index. For example, moving D before B in
                // [A, B, C, D] first gives [A, B, C] and then [A, D, B, C].
                for (int i = 0; i < this.OrderKeys.Count; i++)
                {
                    if (this.OrderKeys[i] == beforekey)
                    {
                        this.OrderKeys.Insert(i, key);
                        this.storage.WriteKeys(Signature.DisplayConfigOrderValue, this.OrderKeys);
                        return true;
                    }
                }
            }

            // A null reference key, or one not found in the list, puts the key at the end. The
            // result is still true.
            this.OrderKeys.Add(key);
            this.storage.WriteKeys(Signature.DisplayConfigOrderValue, this.OrderKeys);

            return true;
        }

        /// 키를 지정 순서로 이동
        /// @param key     - 이동할 키
        /// @param index   - 이동할 순서
        /// @return 이동 성공여부
        public bool MoveOrder(string key, int index)
        {
            // The index refers to the order before removal. For example, MoveOrder(A, 2) on [A, B,
            // C, D] moves A before C and gives [B, A, C, D], so A ends at index 1. A negative
            // index makes the indexer below throw ArgumentOutOfRangeException.
            if (index >= this.OrderKeys.Count)
            {
                return false;
            }

            return this.MoveOrderBeforeOfKey(key, this.OrderKeys[index]);
        }

        /// 아이템 표시 여부 설정
        /// @param key      - 아이템의 키
        /// @param isshow   - 표시 여부
        public void SetDisplayItemShow(string key, bool isshow)
        {
            DisplayItem item = new DisplayItem();

            try
            {
                // A key missing from storage is left alone. Only the stored item changes, and a
                // cached copy keeps its old IsShown value until the next discovery clears the
                // cache.
                if (this.storage.ReadItem(key, ref item) == false)
                {
                    return;
                }

                item.IsShown = isshow;
                this.storage.WriteItem(key, item);
            }
            finally
            {
                item.Dispose();
            }
        }

        /// Extend에서 사용 가능한 커넥터 수
        /// @return 커넥터 수
        public int GetUsableNumOfConnectorsInExtend()
        {
            return this.displayDevice.GetSupportedMultiMonitorsCount();
        }

        /// 기본값 복구
        public void RestoreDefault()
        {
            // The cache is cleared first so no adjusted built-in copy outlives the rebuild. User
            // entries stay in storage and in the order, and the built-ins move to its end.
            this.storagecache.ClearItems();
            this.MakeGeneralMapping();
        }

        /// Panic 상태 설정 (우선순위: 내부, DisplayPort, DVI, RGB, HDMI)
        public void SetCurrentForPanic()
        {
            DisplayItem allitem = null;
            int internalindex = -1;
            int rgbindex = -1;
            int dpindex = -1;
            int dviindex = -1;
            int hdmiindex = -1;

            allitem = this.displayDevice.GetAllDisplayPaths();

            // Keeps the first available path index for each connector class. Internal and LVDS
            // count as the internal class, and HD15 counts as RGB.
            for (int i = 0; i < allitem.Count; i++)
            {
                DisplayPathInfo path = allitem[i];

                if (path.IsTargetAvailable == false)
                {
                    continue;
                }

                switch (path.GetOutputConnector())
                {
                    case OutputTechnology.INTERNAL:
                    case OutputTechnology.LVDS:
                        if (internalindex < 0)
                        {
                            internalindex = i;
                        }
                        break;
                    case OutputTechnology.HD15:
                        if (rgbindex < 0)
                        {
                            rgbindex = i;
                        }
                        break;
                    case OutputTechnology.DISPLAYPORT_EXTERNAL:
                    case OutputTechnology.DISPLAYPORT_EMBEDDED:
                        if (dpindex < 0)
                        {
                            dpindex = i;
                        }
                        break;
                    case OutputTechnology.DVI:
                        if (dviindex < 0)
                        {
                            dviindex = i;
                        }
                        break;
                    case OutputTechnology.HDMI:
                        if (hdmiindex < 0)
                        {
                            hdmiindex = i;
                        }
                        break;
                }
            }

            int target = -1;

            // Priority is internal, then DisplayPort, then DVI, then RGB, then HDMI. For example,
            // with HDMI at index 0 and DVI at index 1 both available, index 1 is used.
            if (internalindex >= 0)
            {
                target = internalindex;
            }
            else if (dpindex >= 0)
            {
                target = dpindex;
            }
            else if (dviindex >= 0)
            {
                target = dviindex;
            }
            else if (rgbindex >= 0)
            {
                target = rgbindex;
            }
            else if (hdmiindex >= 0)
            {
                target = hdmiindex;
            }

            // With no available path of any listed connector type, the method leaves the display
            // as it is.
            if (target < 0)
            {
                return;
            }

            DisplayItem item = null;

            using (item = new DisplayItem())
            {
                item.Key = "Panic";
                item.Name = "";
                item.IsSourceResolution = false;
                item.IsTargetMonitor = false;
                item.IsSticky = false;

                DisplayPathInfo panicpath = allitem[target];
                // The chosen path is placed on source 0 and becomes the item's only path. Its
                // topology is then computed from that single path before it is applied.
                panicpath.SourceID = 0;
                item.Add(panicpath);

                DisplayItem topologyitem = item;
                DisplayItem.CalculateTopologyId(ref topologyitem);

                // The zoom baseline is reset only when the panic layout was actually applied.
                if (this.displayDevice.SetCurrentDisplay(item) == DisplayErrorCode.OK)
                {
                    this.ClearStorageZoom();
                }
            }
        }

        /// 저장소와 순서 동기화
        public void SyncDatabase()
        {
            // Drops the in-memory order and reloads it from storage, so unsaved in-memory changes
            // are lost.
            this.OrderKeys.Clear();
            this.storage.ReadKeys(Signature.DisplayConfigOrderValue, ref this.OrderKeys);
        }

        /// Resolution Zoom
        /// @return Zoom 여부
        public bool ZoomResolution()
        {
            bool retval = false;
            DisplayItem curitem = null;
            DisplayItem zoomitem = null;

            List<Region2D> zoomlist = null;
            try
            {
                curitem = this.displayDevice.GetCurrentDisplay();
                // An empty display or a rotated primary path returns true without changing
                // anything, so callers treat these cases as handled.
                if (curitem.Count < 1)
                {
                    return true;
                }

                if (curitem[0].Rotation != default(Rotation) && curitem[0].Rotation != Rotation.Rotate0)
                {
                    return true;
                }

                TargetModeInfo dmi = this.displayDevice.GetPreferredMode(curitem[0]);
                // If the device reports no preferred size, 1024x768 at 60 Hz is used as both the
                // preferred mode and the baseline.
                if (dmi.ActiveSize.X == 0 || dmi.ActiveSize.Y == 0)
                {
                    dmi.ActiveSize = new Region2D(1024, 768);
                    dmi.vSyncFreq = new Solvimex.Display.DataType.Rational(60, 1);
                }

                Region2D sizeactivecheck = dmi.ActiveSize;
                Rational refreshratecheck = dmi.vSyncFreq;

                curitem.IsSourceResolution = false;
                curitem.IsTargetMonitor = false;

                // The internal panel outside Clone keeps the preferred mode as its baseline and
                // does not use the stored baseline.
                if (curitem[0].OutputConnector == OutputTechnology.INTERNAL && curitem.TopologyId != Topology.Clone) //2016-01-13, 내부는 Clone이 아닌경우 제외 해야 한다.
                {

                }
                else
                {
                    using (zoomitem = new DisplayItem())
                    {
                        DisplayItem zoomitemload = zoomitem;

                        // Without a stored baseline, the current mode becomes both the stored and
                        // the working baseline.
                        if (this.storagezoom.ReadItem("Current", ref zoomitemload) == false)
                        {
                            this.storagezoom.WriteItem("Current", curitem);
                            sizeactivecheck = new Region2D(curitem[0].SourceMode.Width, curitem[0].SourceMode.Height);
                            refreshratecheck = curitem[0].RefreshRate;
                        }
                        else if (this.IsSameDisplayItem(zoomitem, curitem) == true)
                        {
                            sizeactivecheck = new Region2D(zoomitem[0].SourceMode.Width, zoomitem[0].SourceMode.Height);
                            refreshratecheck = zoomitem[0].RefreshRate;

                            // If the current mode is larger than the baseline in both width and
                            // height, the resolution was raised outside zooming, so the current
                            // mode becomes the new baseline.
                            if ((sizeactivecheck.X < curitem[0].SourceMode.Width) && (sizeactivecheck.Y < curitem[0].SourceMode.Height))
                            {
                                this.storagezoom.WriteItem("Current", curitem);
                                sizeactivecheck = new Region2D(curitem[0].SourceMode.Width, curitem[0].SourceMode.Height);
                                refreshratecheck = curitem[0].RefreshRate;
                            }
                        }
                        else
                        {
                            // A different layout replaces the stored baseline with the current
                            // state.
                            this.storagezoom.WriteItem("Current", curitem);
                            sizeactivecheck = new Region2D(curitem[0].SourceMode.Width, curitem[0].SourceMode.Height);
                            refreshratecheck = curitem[0].RefreshRate;
                        }
                    }
                }

                Region2D sizecurcheck = new Region2D(curitem[0].SourceMode.Width, curitem[0].SourceMode.Height);

                zoomlist = new List<Region2D>();
                Dictionary<Region2D, Rational> refreshrates = new Dictionary<Region2D, Rational>();
                // The baseline is left out when it equals 800x600 or 1024x768. Those sizes may be
                // added below, and Dictionary.Add throws on a duplicate key.
                if (sizeactivecheck.X != 800 || sizeactivecheck.Y != 600) // PanelSize
                {
                    if (sizeactivecheck.X != 1024 || sizeactivecheck.Y != 768)
                    {
                        zoomlist.Add(sizeactivecheck);
                        refreshrates.Add(sizeactivecheck, refreshratecheck);
                    }
                    else
                    {//2015-11-17, added, BTO-T32155
                        //nothing to do
                    }
                }

                // The fixed sizes are offered only when the preferred mode is at least that large.
                // For example, a 1920x1080 preferred mode with the same baseline gives three
                // entries: 1920x1080, 1024x768 and 800x600.
                if (dmi.ActiveSize.X >= 1024 && dmi.ActiveSize.Y >= 768)
                {
                    zoomlist.Add(new Region2D(1024, 768));
                    refreshrates.Add(new Region2D(1024, 768), dmi.vSyncFreq);
                }
                if (dmi.ActiveSize.X >= 800 && dmi.ActiveSize.Y >= 600)
                {
                    zoomlist.Add(new Region2D(800, 600));
                    refreshrates.Add(new Region2D(800, 600), dmi.vSyncFreq);
                }

                if (zoomlist.Count <= 0)
                {
                    return true;
                }

                // Sort followed by Reverse puts the list in descending order under Region2D's own
                // comparison.
                zoomlist.Sort();
                zoomlist.Reverse();


                int next = 0;
                // Picks the entry after the current size. With list [S0, S1, S2] and current S1
                // the next size is S2, and with current S2 it wraps to S0. A current size not in
                // the list also gives S0.
                for (int i = 0; i < zoomlist.Count; i++)
                {
                    if (zoomlist[i] != sizecurcheck)
                    {
                        continue;
                    }

                    next = i + 1;
                    break;
                }

                if (next >= zoomlist.Count)
                {
                    next = 0;
                }

                Region2D sizenext = zoomlist[next];

                // A single-entry list, or a wrap that lands on the current size, returns true
                // without applying anything.
                if (sizecurcheck == sizenext)
                {
                    return true;
                }

                DisplayPathInfo dpi = curitem[0];

                dpi.Scaling = ScalingType.Preferred;

                // After XP, the internal panel at a size other than its preferred one is
                // stretched. Everything else uses preferred scaling.
                if (WorkAroundFramework.GetNowOS() > Solvimex.Display.WorkAround.OSType.XP)
                {
                    if (curitem[0].OutputConnector == OutputTechnology.INTERNAL)
                    {
                        if (zoomlist[next] != dmi.ActiveSize)
                        {
                            dpi.Scaling = ScalingType.Stretched;
                        }
                    }

                }

                dpi.SourceMode.Width = zoomlist[next].X;
                dpi.SourceMode.Height = zoomlist[next].Y;
                // The refresh rate is looked up by the chosen size. Each size therefore gets the
                // rate it was added with: the baseline's own rate or the preferred vSyncFreq.
                dpi.RefreshRate = refreshrates[zoomlist[next]];

                curitem.IsSourceResolution = true;
                curitem.SetAt(0, dpi);
                // Applied through SetPrimaryResolution, which does not clear the zoom baseline, so
                // the next call continues the same cycle.
                retval = this.displayDevice.SetPrimaryResolution(curitem) == DisplayErrorCode.OK ? true : false;
            }
            catch (Exception e)
            {

            }
            finally
            {

            }

            return retval;
        }


        /// 즐겨찾기 상태 받아오기
        /// @return Favorite 상태
        public bool GetFavoriteItem()
        {
            bool result = false;
            DisplayItem displayitem = new DisplayItem();
            try
            {
                // Returns true only when the AddFavorite entry exists in storage and is marked as
                // shown.
                if (storage.ReadItem(Signature.DisplayConfigDeviceSaveKey, ref displayitem))
                {
                    if (displayitem.IsShown == true)
                    {
                        result = true;
                    }
                }
            }
            finally
            {
                displayitem.Dispose();
            }

            return result;
        }

        /// 즐겨찾기 상태 설정
        /// @param isShow - 설정할 여부
        public void SetFavoriteItem(bool isShow)
        {
            DisplayItem displayitem = new DisplayItem();

            try
            {
                bool isreaded = this.storage.ReadItem(Signature.DisplayConfigDeviceSaveKey, ref displayitem);
                if (isShow == true)
                {
                    // If showing is requested and the entry is missing, a full AddFavorite entry
                    // is built first. This one has IsFavorite true, unlike the one
                    // MakeGeneralMapping creates.
                    if (isreaded == false)
                    {
                        displayitem.Key = Signature.DisplayConfigDeviceSaveKey;
                        displayitem.Name = "";
                        displayitem.IsSourceResolution = false;
                        displayitem.IsTargetMonitor = false;
                        displayitem.IsSticky = true;
                        displayitem.IsShown = true;
                        displayitem.IsFavorite = true;
                        displayitem.TopologyId = Topology.AddFavorite;
                    }

                    displayitem.IsShown = true;
                }
                else
                {
                    displayitem.IsShown = false;
                }
                this.storage.WriteItem(displayitem.Key, displayitem);
            }
            finally
            {
                displayitem.Dispose();
            }
        }

        /// Clone 용 경로정보 비교자
        /// @return 경로정보 비교자
        public IComparer<DisplayPathInfo> GetDisplayPathInfoComparerForClone()
        {
            return this.displayDevice.GetComparerForClone();
        }

        /// Transaction Mode 설정
        /// Transaction Mode가 Auto가 아닌경우 Control의 UpdateStorage함수를 이용해 수동 갱신
        /// @param mode - Transaction 모드값
        /// @see Solvimex.Display.Control.DisplayDevice::UpdateStorage
        public bool SetTransaction(TransactionMode mode)
        {
            // A null display device returns false without attempting the change.
            return this.displayDevice != null && this.displayDevice.SetTransaction(mode) == DisplayErrorCode.OK ? true : false;
        }

        /// 리소스 해제
        /// @param disposing - 관리 리소스 해제 여부
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Resources are released only on explicit disposal. The base Dispose below then
                // suppresses finalization.
                this.ReleaseResources();
            }
        }

        /// 리소스 해제
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

}
