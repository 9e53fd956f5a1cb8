/*
 * Tests DisplayDevice through TestDevice, a backend whose Call* overrides return a settable code,
 * record applied items and hand back a chosen preferred mode. Devices are linked into a chain with
 * Then, and the chain test shows which result codes pass a call on to the next device and that
 * disposal runs down the chain. Other tests cover protected helpers exposed by TestDevice, EDID
 * parsing from a hand-built 128-byte block, the connector comparer, the per-GPU connector
 * workarounds and the registry value that switches one off. NewPath, Edid and Digital are the
 * shared builders.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using Solvimex.Display;
using Solvimex.Display.Control;
using Solvimex.Display.DataType;
using Xunit;

namespace FnF5_2.Tests
{
    /// <summary>A backend of the tests: answers with its set codes and preferred mode, and records what reaches it.</summary>
    internal class TestDevice : DisplayDevice
    {
        /// <summary>
        /// Returned by every Call* override except CallGetPreferredMode; it defaults to NotSupport,
        /// so an untouched device hands calls on along the chain.
        /// </summary>
        public DisplayErrorCode Answer = DisplayErrorCode.NotSupport;
        /// <summary>
        /// Handed back by CallGetPreferredMode, which always reports Success, so RoundResolution
        /// sees this mode for every path.
        /// </summary>
        public TargetModeInfo Preferred = new TargetModeInfo();
        /// <summary>
        /// Each item passed to CallSetCurrentDisplay, in call order; the chain test counts these to
        /// see which devices were reached.
        /// </summary>
        public List<DisplayItem> Applied = new List<DisplayItem>();
        /// <summary>
        /// Set in Dispose(bool), so a test can see that disposing the head also disposed a later
        /// device.
        /// </summary>
        public bool Disposed;

        /// <summary>
        /// Stores next in the protected nextInstance and returns this, so a chain is built from the
        /// last device back to the head.
        /// </summary>
        public TestDevice Then(TestDevice next) { nextInstance = next; return this; }
        /// <summary>
        /// Round and Swap only expose the protected RoundResolution and SwapDisplayPathInfo to the
        /// tests.
        /// </summary>
        public bool Round(ref DisplayItem item) { return RoundResolution(ref item); }
        public void Swap(ref DisplayItem item) { SwapDisplayPathInfo(ref item); }

        protected internal override DisplayErrorCode CallSetCurrentDisplay(DisplayItem item, ref DisplayProcFlag flag) { Applied.Add(item); return Answer; }
        protected override DisplayErrorCode CallSetPrimaryResolution(DisplayItem item) { return Answer; }
        protected override DisplayErrorCode CallGetCurrentDisplay(ref DisplayItem item, ref DisplayProcFlag flag) { return Answer; }
        protected override DisplayErrorCode CallGetAllDisplayPaths(ref DisplayItem item) { return Answer; }
        protected override DisplayErrorCode CallGetAvailableDisplays(QueryMultiPath queryMultiPath, ref List<string> keys) { return Answer; }
        protected internal override DisplayErrorCode CallGetEDID(DisplayPathInfo path, ref List<byte> edid) { return Answer; }
        protected override DisplayErrorCode CallGetPreferredMode(DisplayPathInfo path, ref TargetModeInfo mode) { mode = Preferred; return DisplayErrorCode.Success; }
        protected override DisplayErrorCode CallReadI2C(DisplayPathInfo path, uint address, uint subaddress, ref List<byte> buffer) { return Answer; }
        protected override DisplayErrorCode CallWriteI2C(DisplayPathInfo path, uint address, uint subaddress, List<byte> buffer) { return Answer; }
        protected override DisplayErrorCode CallSetGammaRamp(DisplayPathInfo path) { return Answer; }
        protected override DisplayErrorCode CallGetGammaRamp(ref DisplayPathInfo path) { return Answer; }
        protected override DisplayErrorCode CallGetSupportedMultiMonitorsCount(ref int count) { return Answer; }
        protected override DisplayErrorCode CallIsNeedNativeAPI(ref bool isenable) { return Answer; }
        protected override DisplayErrorCode CallGetComparerForIndexing(ref IComparer<DisplayPathInfo> comparer) { return Answer; }
        protected override DisplayErrorCode CallGetComparerForClone(ref IComparer<DisplayPathInfo> comparer) { return Answer; }
        protected override DisplayErrorCode CallGetMonitorPowerState(DisplayPathInfo path, ref PowerState capable, ref PowerState current) { return Answer; }
        protected override DisplayErrorCode CallSetMonitorPowerState(DisplayPathInfo path, PowerState state) { return Answer; }
        protected override DisplayErrorCode CallGetSupportedPowerControlFunction(ref PowerControlFunction support) { return Answer; }
        /// <summary>
        /// Records disposal, then lets the base class do its own cleanup.
        /// </summary>
        protected override void Dispose(bool disposing) { Disposed = true; base.Dispose(disposing); }
    }

    public class DeviceTests
    {
        /// <summary>
        /// Builds an available path at the origin with a 32bpp source mode of the given size,
        /// 1920x1080 unless stated.
        /// </summary>
        internal static DisplayPathInfo NewPath(OutputTechnology t, uint source, uint target, uint width = 1920, uint height = 1080)
        {
            DisplayPathInfo p = new DisplayPathInfo();
            p.OutputConnector = t;
            p.SourceID = source;
            p.TargetID = target;
            p.IsTargetAvailable = true;
            p.SourceMode = new SourceModeInfo(width, height, ColorFormat._32bpp, new PointL(0, 0));
            return p;
        }

        /// <summary>
        /// Builds a 128-byte EDID block: bytes 0-7 are the fixed header, 8-9 the manufacturer ID,
        /// 10-11 the product code, 54 onward the first detailed timing and 72 onward a descriptor
        /// holding the monitor name.
        /// </summary>
        internal static byte[] Edid(int width, int height, int hblank, int vblank, int clock10k)
        {
            byte[] e = new byte[128];
            // Bytes 0 and 7 stay zero and 1-6 are 0xFF, the standard header; the bad case breaks
            // it by setting byte 7.
            e[1] = e[2] = e[3] = e[4] = e[5] = e[6] = 0xFF;
            e[8] = 0x4C; e[9] = 0x2D; e[10] = 0x34; e[11] = 0x12;
            // Pixel clock in 10 kHz units, low byte first: 14850 means 148.5 MHz.
            e[54] = (byte)clock10k; e[55] = (byte)(clock10k >> 8);
            // Sizes and blanking are 12 bits: low bytes go in 56 and 57, high nibbles share byte
            // 58, so 1920 = 0x780 and 280 = 0x118 give 0x80, 0x18 and 0x71.
            e[56] = (byte)width; e[57] = (byte)hblank; e[58] = (byte)((width >> 8) << 4 | hblank >> 8);
            e[59] = (byte)height; e[60] = (byte)vblank; e[61] = (byte)((height >> 8) << 4 | vblank >> 8);
            byte[] name = System.Text.Encoding.ASCII.GetBytes("Panel A\n");
            // 0xFC tags the descriptor at byte 72 as the monitor name; the text starts at byte 77
            // and ends in a newline, which ParseEDID drops.
            e[75] = 0xFC;
            Array.Copy(name, 0, e, 77, name.Length);
            return e;
        }

        [Fact]
        public void NoVendorLibraryAndNoAdapterDescriptionGiveNothing()
        {
            // With no vendor library, CreateInstanceByRealGPU gives null, while CreateInstance
            // still returns a device whose queries give empty items.
            Assert.Null(DisplayDevice.CreateInstanceByRealGPU());
            using (DisplayDevice dev = DisplayDevice.CreateInstance())
            {
                Assert.Equal(0, dev.GetCurrentDisplay().Count);
                Assert.Equal(0, dev.GetAllDisplayPaths().Count);
            }
        }

        [Fact]
        public void ChainPassesOnNotSupportAndRequireNextOnly()
        {
            // Chain head, then middle, then last: NotSupport and RequireNext hand the call on,
            // Success ends it at last.
            TestDevice last = new TestDevice { Answer = DisplayErrorCode.Success };
            TestDevice middle = new TestDevice { Answer = DisplayErrorCode.RequireNext }.Then(last);
            TestDevice head = new TestDevice { Answer = DisplayErrorCode.NotSupport }.Then(middle);
            DisplayItem item = new DisplayItem();
            item.TopologyId = Topology.Single;
            Assert.Equal(DisplayErrorCode.Success, head.SetCurrentDisplay(item));
            Assert.Single(last.Applied);

            // Fail stops the chain at middle: the result is Fail and last receives nothing new.
            middle.Answer = DisplayErrorCode.Fail;
            Assert.Equal(DisplayErrorCode.Fail, head.SetCurrentDisplay(item));
            Assert.Single(last.Applied);

            // With TopologyId NoChange, SetCurrentDisplay returns Success without calling even the
            // head's CallSetCurrentDisplay, so head.Applied keeps only the two items from the
            // earlier calls.
            item.TopologyId = Topology.NoChange;
            Assert.Equal(DisplayErrorCode.Success, head.SetCurrentDisplay(item));
            Assert.Equal(2, head.Applied.Count);

            // Disposing the head reaches last through middle.
            head.Dispose();
            Assert.True(last.Disposed);
        }

        [Fact]
        public void SwapPutsTheSecondDesktopFirst()
        {
            // A 1366x768 INTERNAL panel at source 0 and the origin, and a 1920x1080 HDMI path at
            // source 1 placed right of it at x = 1366.
            DisplayItem item = new DisplayItem();
            item.Add(NewPath(OutputTechnology.INTERNAL, 0, 1, 1366, 768));
            DisplayPathInfo right = NewPath(OutputTechnology.HDMI, 1, 2);
            right.SourceMode.Position = new PointL(1366, 0);
            item.Add(right);
            // After the swap the HDMI path is first with source 0 at the origin, and the panel
            // takes source 1 at x = 1920, the new first desktop's width.
            new TestDevice().Swap(ref item);
            Assert.Equal(OutputTechnology.HDMI, item[0].OutputConnector);
            Assert.Equal(0u, item[0].SourceID);
            Assert.Equal(new PointL(0, 0), item[0].SourceMode.Position);
            Assert.Equal(1u, item[1].SourceID);
            Assert.Equal(new PointL(1920, 0), item[1].SourceMode.Position);
        }

        [Fact]
        public void RoundResolutionFitsModesToThePreferredOnes()
        {
            TestDevice dev = new TestDevice();
            // Every path gets 1280x1024 at 60 Hz as its preferred mode, since CallGetPreferredMode
            // ignores the path it is given.
            dev.Preferred = new TargetModeInfo(0, new Rational(), new Rational(60, 1), new Region2D(1280, 1024), new Region2D(), 0, ScanlineOrdering.Unknown);

            DisplayItem extend = new DisplayItem();
            extend.TopologyId = Topology.Extend;
            extend.Add(NewPath(OutputTechnology.INTERNAL, 0, 1));
            extend.Add(NewPath(OutputTechnology.HDMI, 1, 2));
            // Extend: the first path becomes 1280 wide, the second moves to x = 1280 so the
            // desktops stay side by side, and IsSourceResolution is set on the item.
            Assert.True(dev.Round(ref extend));
            Assert.Equal(1280u, extend[0].SourceMode.Width);
            Assert.Equal(new PointL(1280, 0), extend[1].SourceMode.Position);
            Assert.True(extend.IsSourceResolution);

            DisplayItem clone = new DisplayItem();
            clone.TopologyId = Topology.Clone;
            clone.IsSourceResolution = true;
            clone.Add(NewPath(OutputTechnology.INTERNAL, 0, 1));
            clone.Add(NewPath(OutputTechnology.HDMI, 0, 2));
            // Clone: both paths share source 0, and the assertions expect width 1024 on the second
            // and height 768 on the first.
            Assert.True(dev.Round(ref clone));
            Assert.Equal(1024u, clone[1].SourceMode.Width);
            Assert.Equal(768u, clone[0].SourceMode.Height);
        }

        [Fact]
        public void PreferredModeFromEDID()
        {
            TargetModeInfo tm = null;
            // 1920+280 and 1080+45 give a 2200x1125 total, and 148,500,000 / (2200*1125) = 60 Hz.
            Assert.True(DisplayDevice.GetPreferedModeFromEDID(Edid(1920, 1080, 280, 45, 14850), ref tm));
            Assert.Equal(new Region2D(1920, 1080), tm.ActiveSize);
            Assert.Equal(new Region2D(2200, 1125), tm.TotalSize);
            Assert.Equal(60u, tm.vSyncFreq.RefreshRateRounded);

            byte[] bad = Edid(1920, 1080, 280, 45, 14850);
            // A changed header byte makes the parser reject the block and leave the ref argument
            // as it was.
            bad[7] = 1;
            TargetModeInfo untouched = null;
            Assert.False(DisplayDevice.GetPreferedModeFromEDID(bad, ref untouched));
            Assert.Null(untouched);
            // A block shorter than 128 bytes is rejected.
            Assert.False(DisplayDevice.GetPreferedModeFromEDID(new byte[100], ref untouched));

            TargetDeviceName name = new TargetDeviceName();
            Assert.True(DisplayDevice.ParseEDID(Edid(1920, 1080, 280, 45, 14850), ref name));
            // The manufacturer ID reads bytes 8 and 9 high byte first (0x4C, 0x2D), while the
            // product code reads bytes 10 and 11 low byte first (0x34, 0x12 give 0x1234).
            Assert.Equal(0x4C2Du, name.EdidManufactureId);
            Assert.Equal(0x1234u, name.EdidProductCodeId);
            Assert.Equal("Panel A", name.MonitorFriendlyDeviceName);
        }

        [Fact]
        public void IndexingOrderKeepsEachAdapterInConnectorOrder()
        {
            DisplayItem item = new DisplayItem();
            // Adapters alternate A, B, A, B, A and each target ID equals the index, so the joined
            // result shows both the grouping and the order inside each group.
            OutputTechnology[] connectors = { OutputTechnology.HDMI, OutputTechnology.INTERNAL, OutputTechnology.DVI, OutputTechnology.HDMI, OutputTechnology.INTERNAL };
            for (int i = 0; i < connectors.Length; i++)
            {
                DisplayPathInfo p = NewPath(connectors[i], 0, (uint)i);
                p.AdapterDevicePath = (i % 2 == 0) ? "A" : "B";
                item.Add(p);
            }
            item.Sort(new DisplayPathInfoComparer(false));
            // Paths group by adapter, and within each group INTERNAL comes before DVI and DVI
            // before HDMI: A4, A2, A0, then B1, B3.
            Assert.Equal("A4,A2,A0,B1,B3", string.Join(",", System.Linq.Enumerable.Select(item, p => p.AdapterDevicePath + p.TargetID)));
        }

        static DisplayItem Digital(params OutputTechnology[] connectors)
        {
            DisplayItem item = new DisplayItem();
            // All paths use source 0 with target IDs 0x100, 0x200 and so on, so each is a separate
            // port unless a test makes two targets equal.
            for (int i = 0; i < connectors.Length; i++) item.Add(NewPath(connectors[i], 0, (uint)(0x100 * (i + 1))));
            return item;
        }

        [Fact]
        public void WorkaroundsRewriteConnectorsForTheirGPUOnly()
        {
            // Intel folder: the flags expect a DisplayPort, the driver reports a DVI.
            DisplayItem intel = Digital(OutputTechnology.DVI);
            // With GPUType.Intel and DVIxDpChange, the DVI port reports DISPLAYPORT_EXTERNAL
            // through GetOutputConnector; with another GPU type no alias is set.
            Solvimex.Display.Control.Intel.WA_0006_Misrecognize_dp_as_dvi.Converter(GPUType.Intel, ref intel, 0, (uint)HotKey.DVIxDpChange);
            Assert.Equal(OutputTechnology.DISPLAYPORT_EXTERNAL, intel[0].GetOutputConnector());
            DisplayItem other = Digital(OutputTechnology.DVI);
            Solvimex.Display.Control.Intel.WA_0006_Misrecognize_dp_as_dvi.Converter(GPUType.AMD, ref other, 0, (uint)HotKey.DVIxDpChange);
            Assert.False(other[0].IsUseOutputConnectorAlias);

            // AMD folder, through the AMD backend's conversion: the hotkey pairs label the digital ports.
            DisplayItem amd = Digital(OutputTechnology.DVI, OutputTechnology.HDMI);
            // The third argument is the capable set and the fourth the active one; with these,
            // both the DVI and the HDMI port report HDMI.
            uint capable = (uint)(HotKey.DVIxDpChange | HotKey.HDMIxDPChange | HotKey.DPxHDMIChange);
            ItemConversion.ForAMD.Convert(GPUType.AMD, ref amd, capable, (uint)(HotKey.HDMIxDPChange | HotKey.DPxHDMIChange));
            Assert.Equal(OutputTechnology.HDMI, amd[0].GetOutputConnector());
            Assert.Equal(OutputTechnology.HDMI, amd[1].GetOutputConnector());
            DisplayItem notAmd = Digital(OutputTechnology.DVI, OutputTechnology.HDMI);
            // For a GPU type other than AMD the conversion changes nothing.
            ItemConversion.ForAMD.Convert(GPUType.Intel, ref notAmd, capable, (uint)HotKey.HDMIxDPChange);
            Assert.Equal(OutputTechnology.DVI, notAmd[0].GetOutputConnector());
            // One target reached from two sources is one port.
            DisplayItem twoSources = Digital(OutputTechnology.DVI, OutputTechnology.DVI);
            // The second path takes the first one's target ID with its own source, and it gets the
            // same HDMI label.
            twoSources[1].TargetID = twoSources[0].TargetID;
            twoSources[1].SourceID = 1;
            ItemConversion.ForAMD.Convert(GPUType.AMD, ref twoSources, capable, (uint)HotKey.HDMIxDPChange);
            Assert.Equal(OutputTechnology.HDMI, twoSources[1].GetOutputConnector());

            // CCD folder, Intel: with DVIMode alone the HDMI port is the DVI one.
            DisplayItem dviMode = Digital(OutputTechnology.HDMI);
            Solvimex.Display.Control.CCD.WA_0003_Intel_Misrecognize_dp_as_dvi.Converter(GPUType.Intel, ref dviMode, 0, (uint)HotKey.DVIMode);
            Assert.Equal(OutputTechnology.DVI, dviMode[0].GetOutputConnector());

            // CCD folder: a DisplayPort of the listed Intel adapters is the dock's VGA port.
            DisplayItem ccd = Digital(OutputTechnology.DISPLAYPORT_EXTERNAL);
            ccd[0].AdapterDevicePath = @"\\?\PCI#VEN_8086&DEV_0A16&SUBSYS_00061179&REV_0B#3";
            // Both flag arguments are 0, so this conversion needs no hotkey flags; GPU type,
            // connector and adapter path select it.
            Solvimex.Display.Control.CCD.WA_0005_Convert_dport_as_vga_onAT.Converter(GPUType.Intel, ref ccd, 0, 0);
            Assert.Equal(OutputTechnology.HD15, ccd[0].GetOutputConnector());
        }

        [Fact]
        public void AWorkaroundIsSwitchedOffByItsRegistryValue()
        {
            // The value name is the GPU type and the workaround number as eight hex digits each,
            // joined by a colon; 6 matches WA_0006.
            string name = string.Format("{0:X8}:{1:X8}", (uint)GPUType.Intel, 6);
            using (RegistryKey wa = Registry.CurrentUser.CreateSubKey(@"Software\Solvimex\DisplayConfig\WA"))
            {
                // A value of 0 switches that workaround off for the current user, so the converter
                // below leaves the DVI port without an alias.
                wa.SetValue(name, 0);
            }
            try
            {
                DisplayItem intel = Digital(OutputTechnology.DVI);
                Solvimex.Display.Control.Intel.WA_0006_Misrecognize_dp_as_dvi.Converter(GPUType.Intel, ref intel, 0, (uint)HotKey.DVIxDpChange);
                Assert.False(intel[0].IsUseOutputConnectorAlias);
            }
            finally
            {
                // The whole WA key is removed afterwards so later tests run with the workaround on
                // again.
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\Solvimex\DisplayConfig\WA");
            }
        }
    }
}
