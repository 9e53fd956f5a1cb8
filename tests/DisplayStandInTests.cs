/*
 * Exercises DisplayDevice against machine descriptions that Machine writes to a temporary file.
 * CreateInstance is expected to return a CCD-based device chained to a legacy one, and path
 * listing mirrors each described target. Layouts applied with SetCurrentDisplay are written to the
 * machine's state file, so a later instance reads them back. Topo builds a request that carries
 * only a topology, and Connectors flattens a layout into "connector:source" pairs for short
 * comparisons. A refused layout must leave the state file as it was.
 */
using System;
using System.Linq;
using System.Reflection;
using Solvimex.Display;
using Solvimex.Display.Control;
using Solvimex.Display.DataType;
using Xunit;

namespace FnF5_2.Tests
{
    public class DisplayStandInTests
    {
        /// <summary>
        /// An adapter line comes first, then one line per target. The assertions read each target
        /// line as: id, connector, availability flag, width, height, refresh rate, manufacturer id
        /// in hex, a second number, and the monitor name. The panel and HDMI monitor are connected;
        /// the DisplayPort target has flag 0, zero ids and an empty name.
        /// </summary>
        internal const string Laptop =
            "adapter \\\\?\\PCI#VEN_8086&DEV_0A16&SUBSYS_00011179#1\n" +
            "target 1 internal 1 1920 1080 60 4C2D 1001 Built-in Panel\n" +
            "target 2 hdmi 1 1280 1024 75 10AC 2002 Office Monitor\n" +
            "target 3 dp 0 2560 1440 60 0 0 \n";

        /// <summary>
        /// There is no internal panel here, so any layout that needs one fails. The two connected
        /// monitors have different native widths, 1920 and 2560.
        /// </summary>
        internal const string TwoExternal =
            "adapter \\\\?\\PCI#VEN_10DE&DEV_1234#1\n" +
            "target 2 hdmi 1 1920 1080 60 10AC 2002 Left\n" +
            "target 3 dp 1 2560 1440 60 10AC 3003 Right\n";

        /// <summary>
        /// The item has no paths, so SetCurrentDisplay must choose the targets from the topology
        /// alone.
        /// </summary>
        static DisplayItem Topo(Topology t)
        {
            DisplayItem item = new DisplayItem();
            item.TopologyId = t;
            return item;
        }

        /// <summary>
        /// Pairs keep the item's path order, so a comparison also checks which connector holds
        /// which source ID.
        /// </summary>
        static string Connectors(DisplayItem item)
        {
            return string.Join(",", item.Select(p => p.OutputConnector + ":" + p.SourceID));
        }

        [Fact]
        public void CreateInstanceChainsCCDThenLegacy()
        {
            using (new Machine(Laptop))
            using (DisplayDevice dev = DisplayDevice.CreateInstance())
            {
                Assert.Equal("Solvimex.Display.Control.CCD.DisplayDeviceCCD", dev.GetType().FullName);
                // The chained device is held in a private field, read here by reflection; the
                // chain must end in the device that reports GPUName "Legacy".
                DisplayDevice next = (DisplayDevice)typeof(DisplayDevice).GetField("nextInstance", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dev);
                Assert.Equal("Legacy", next.GPUName);
            }
        }

        [Fact]
        public void AllPathsAndTheCurrentLayout()
        {
            using (new Machine(Laptop))
            using (DisplayDevice dev = DisplayDevice.CreateInstance())
            {
                DisplayItem all = dev.GetAllDisplayPaths();
                Assert.Equal(3, all.Count);
                DisplayPathInfo hdmi = all.Single(p => p.OutputConnector == OutputTechnology.HDMI);
                Assert.True(hdmi.IsTargetAvailable);
                Assert.Equal("Office Monitor", hdmi.TargetDevice.MonitorFriendlyDeviceName);
                Assert.Equal(0x10ACu, hdmi.TargetDevice.EdidManufactureId);
                // Listing all paths gives the HDMI target no source because, with no state file
                // yet, only the internal panel is active.
                Assert.Equal(DisplayPathInfo.InvalidSourceID, hdmi.SourceID);
                Assert.False(all.Single(p => p.OutputConnector == OutputTechnology.DISPLAYPORT_EXTERNAL).IsTargetAvailable);
                Assert.StartsWith(@"\\?\PCI#VEN_8086", hdmi.AdapterDevicePath);

                // The starting layout is the internal panel alone, at its described 1920 width and
                // 60 Hz.
                DisplayItem cur = dev.GetCurrentDisplay();
                Assert.Equal(Topology.Single, cur.TopologyId);
                Assert.Equal("INTERNAL:0", Connectors(cur));
                Assert.Equal(1920u, cur[0].SourceMode.Width);
                Assert.Equal(60u, cur[0].RefreshRate.RefreshRateRounded);
            }
        }

        [Fact]
        public void LayoutsApplyAndTheNextInstanceSeesThem()
        {
            using (Machine m = new Machine(Laptop))
            {
                using (DisplayDevice dev = DisplayDevice.CreateInstance())
                {
                    Assert.Equal(DisplayErrorCode.Success, dev.SetCurrentDisplay(Topo(Topology.Clone)));
                    DisplayItem clone = dev.GetCurrentDisplay();
                    Assert.Equal(Topology.Clone, clone.TopologyId);
                    Assert.Equal("INTERNAL:0,HDMI:0", Connectors(clone));
                    // In Clone the shared source takes the HDMI monitor's 1280 width, not the
                    // panel's 1920.
                    Assert.Equal(1280u, clone[0].SourceMode.Width);

                    Assert.Equal(DisplayErrorCode.Success, dev.SetCurrentDisplay(Topo(Topology.Single_External)));
                    Assert.Equal("HDMI:0", Connectors(dev.GetCurrentDisplay()));

                    Assert.Equal(DisplayErrorCode.Success, dev.SetCurrentDisplay(Topo(Topology.Extend)));
                    // Swap12 after Extend exchanges the two source IDs, so the panel that held
                    // source 0 ends up with source 1.
                    Assert.Equal(DisplayErrorCode.Success, dev.SetCurrentDisplay(Topo(Topology.Swap12)));
                }
                // The state file is checked only after the first device is disposed. The second
                // instance must read the swapped layout back from it.
                Assert.Contains("topology 4", m.State);
                using (DisplayDevice next = DisplayDevice.CreateInstance())
                {
                    DisplayItem swapped = next.GetCurrentDisplay();
                    Assert.Equal(Topology.Extend, swapped.TopologyId);
                    Assert.Equal("HDMI:0,INTERNAL:1", Connectors(swapped));
                    // Position x 1280 equals the HDMI source width, which places the panel
                    // directly to its right.
                    Assert.Equal(new PointL(1280, 0), swapped[1].SourceMode.Position);
                    Assert.Equal(DisplayErrorCode.Success, next.SetCurrentDisplay(Topo(Topology.Single)));
                    Assert.Equal("INTERNAL:0", Connectors(next.GetCurrentDisplay()));
                }
            }
        }

        [Fact]
        public void TwoExternalMonitorsExtendWithTheirOwnModes()
        {
            using (new Machine(TwoExternal))
            using (DisplayDevice dev = DisplayDevice.CreateInstance())
            {
                // Without a panel, the starting layout is HDMI alone, and Single, which needs the
                // panel, fails.
                Assert.Equal("HDMI:0", Connectors(dev.GetCurrentDisplay()));
                Assert.Equal(DisplayErrorCode.Fail, dev.SetCurrentDisplay(Topo(Topology.Single)));
                Assert.Equal(DisplayErrorCode.Success, dev.SetCurrentDisplay(Topo(Topology.Extend)));
                DisplayItem cur = dev.GetCurrentDisplay();
                Assert.Equal("HDMI:0,DISPLAYPORT_EXTERNAL:1", Connectors(cur));
                // Extend keeps each monitor's own mode, so the DisplayPort source is 2560 wide
                // rather than the HDMI monitor's 1920.
                Assert.Equal(2560u, cur[1].SourceMode.Width);
            }
        }

        [Fact]
        public void ARefusedLayoutLeavesTheStateAsItWas()
        {
            using (Machine m = new Machine(Laptop))
            using (DisplayDevice dev = DisplayDevice.CreateInstance())
            {
                Assert.Equal(DisplayErrorCode.Success, dev.SetCurrentDisplay(Topo(Topology.Clone)));
                // This snapshot is taken after a successful Clone. The following request pairs the
                // panel with the unconnected DisplayPort target, given source 1 by hand, and must
                // fail without changing this text.
                string before = m.State;
                DisplayItem all = dev.GetAllDisplayPaths();
                DisplayItem unconnected = new DisplayItem();
                unconnected.TopologyId = Topology.Extend;
                DisplayPathInfo dp = all.Single(p => p.OutputConnector == OutputTechnology.DISPLAYPORT_EXTERNAL);
                dp.SourceID = 1;
                unconnected.Add(all.Single(p => p.OutputConnector == OutputTechnology.INTERNAL));
                unconnected.Add(dp);
                Assert.Equal(DisplayErrorCode.Fail, dev.SetCurrentDisplay(unconnected));
                Assert.Equal(before, m.State);
            }
            // This machine has a single target and no adapter line. Extend needs a second
            // connected monitor, so it fails, no state file is written, and State reads empty.
            using (Machine m = new Machine("target 1 internal 1 1366 768 60 1 1 Panel\n"))
            using (DisplayDevice dev = DisplayDevice.CreateInstance())
            {
                Assert.Equal(DisplayErrorCode.Fail, dev.SetCurrentDisplay(Topo(Topology.Extend)));
                Assert.Equal("", m.State);
            }
        }

        [Fact]
        public void PreferredModeAndPrimaryResolution()
        {
            using (new Machine(Laptop))
            using (DisplayDevice dev = DisplayDevice.CreateInstance())
            {
                DisplayPathInfo hdmi = dev.GetAllDisplayPaths().Single(p => p.OutputConnector == OutputTechnology.HDMI);
                // The preferred mode is the monitor's described mode, 1280x1024 at 75 Hz.
                TargetModeInfo mode = dev.GetPreferredMode(hdmi);
                Assert.Equal(new Region2D(1280, 1024), mode.ActiveSize);
                Assert.Equal(75u, mode.vSyncFreq.RefreshRateRounded);

                DisplayItem zoom = dev.GetCurrentDisplay();
                // The current layout is edited in place and applied through SetPrimaryResolution;
                // a fresh read must then show 1280x720.
                zoom[0].SourceMode.Width = 1280;
                zoom[0].SourceMode.Height = 720;
                Assert.Equal(DisplayErrorCode.Success, dev.SetPrimaryResolution(zoom));
                DisplayItem cur = dev.GetCurrentDisplay();
                Assert.Equal(1280u, cur[0].SourceMode.Width);
                Assert.Equal(720u, cur[0].SourceMode.Height);
                // A width of 4096, wider than the panel's described 1920, is refused.
                zoom[0].SourceMode.Width = 4096;
                Assert.Equal(DisplayErrorCode.Fail, dev.SetPrimaryResolution(zoom));
            }
        }
    }
}
