/*
 * Builds the manager's four registry-backed stores, its device chain and its item conversion, and
 * loads the saved key order. On the first construction it creates the preset mappings and sets the
 * generated flag, so later constructions skip that step. It also lists the paths whose targets are
 * connected now. It remembers connector-and-monitor combinations as string keys under one value of
 * the main store, and reads them back fresh on every query.
 */
using System;
using System.Collections.Generic;
using Solvimex.Display.Control;
using Solvimex.Display.DataType;
using Solvimex.Display.Storage.RegistryKeyDB;

namespace Solvimex.Display
{
    public partial class DisplayManager
    {
        /// Connectors that have been seen, kept beside the items.
        private const string KnownConnectorsValue = "Connectors";

        /// 생성자: storages, the device chain and the conversion; on the first run, the presets.
        public DisplayManager()
        {
            // Each store gets its own root; the order list, the generated flag and the known
            // connectors all live in the main store.
            this.storage = NewStorage(Signature.DisplayConfigRootKey);
            this.storagecache = NewStorage(Signature.DisplayConfigCacheRootKey);
            this.storageauto = NewStorage(Signature.DisplayConfigAutoSaveRootKey);
            this.storagezoom = NewStorage(Signature.DisplayConfigZoomRootKey);
            this.displayDevice = DisplayDevice.CreateInstance();
            this.commonConConversion = new ItemConversion();

            this.OrderKeys = new List<string>();
            // The list is created first because ReadKeys fills it by ref.
            this.storage.ReadKeys(Signature.DisplayConfigOrderValue, ref this.OrderKeys);

            bool generated = false;
            this.storage.IsGenerated(ref generated);
            if (generated == false)
            {
                // The presets are made before the flag is written, so if MakeGeneralMapping
                // throws, the flag stays unset and the next construction tries again.
                this.MakeGeneralMapping();
                this.storage.SetGenerated(true);
            }
        }

        private static StorageRegistryKey NewStorage(string root)
        {
            StorageRegistryKey s = new StorageRegistryKey();
            s.SetRoot(root);
            return s;
        }

        /// 리소스 해제
        private void ReleaseResources()
        {
            // Each field is set to null after disposal, so a second call finds nothing left to
            // dispose.
            if (this.displayDevice != null)
            {
                this.displayDevice.Dispose();
                this.displayDevice = null;
            }
            if (this.conversionMap != null)
            {
                this.conversionMap.Dispose();
                this.conversionMap = null;
            }
            if (this.commonConConversion != null)
            {
                this.commonConConversion.Dispose();
                this.commonConConversion = null;
            }
        }

        /// 현재 사용 가능한 경로: the paths whose targets are connected now.
        public DisplayItem GetAvailableDisplays()
        {
            DisplayItem all = this.GetDisplayAllPathInfos();
            DisplayItem retval = new DisplayItem();
            foreach (DisplayPathInfo path in all)
            {
                if (path.IsTargetAvailable)
                {
                    retval.Add(path);
                }
            }
            return retval;
        }

        private static string ConnectorKey(DisplayPathInfo path)
        {
            // Example: adapter path P, target 4, an HDMI connector, maker 0x4C2D and product 0xA1B
            // give "P|4|HDMI|4C2D|A1B"; the same port with another monitor gives a different key.
            return string.Format("{0}|{1}|{2}|{3:X}|{4:X}", path.AdapterDevicePath, path.TargetID, path.OutputConnector,
                path.TargetDevice.EdidManufactureId, path.TargetDevice.EdidProductCodeId);
        }

        private List<string> KnownConnectors()
        {
            List<string> known = new List<string>();
            this.storage.ReadKeys(KnownConnectorsValue, ref known);
            return known;
        }

        /// 저장된 커넥터 여부: whether this connector with this monitor has been remembered.
        public bool IsSavedDisplayPathInfo(DisplayPathInfo path)
        {
            return this.KnownConnectors().Contains(ConnectorKey(path));
        }

        /// 커넥터 저장: remembers the connector with its monitor.
        public bool SaveDisplahPathInfo(DisplayPathInfo path)
        {
            List<string> known = this.KnownConnectors();
            // The duplicate test keeps each key once; the list is written back even when nothing
            // was added, and the method returns that write's result.
            if (!known.Contains(ConnectorKey(path)))
            {
                known.Add(ConnectorKey(path));
            }
            return this.storage.WriteKeys(KnownConnectorsValue, known);
        }
    }
}
