/*
 * Tests how DisplayScripter turns Display specs into target and source choices and round-trips
 * layouts through XML. Also tests how StorageRegistryKey writes and reads an item with its paths,
 * and which differences DisplayManager's private IsSameDisplayItem notices. Parse runs
 * DynamicParser over a fixed four-target map against a chosen current layout, so each case shows
 * which targets a list of specs picks.
 */
using System;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using Solvimex.Display;
using Solvimex.Display.DataType;
using Solvimex.Display.Storage.RegistryKeyDB;
using Xunit;

namespace FnF5_2.Tests
{
    public class RuleTests
    {
        /// <summary>
        /// Targets 1 to 4 are the panel, HDMI, DisplayPort and DVI, all without a source.
        /// DisplayPort is marked unavailable, so rules must skip it.
        /// </summary>
        static DisplayItem Map()
        {
            DisplayItem map = new DisplayItem();
            map.Add(DeviceTests.NewPath(OutputTechnology.INTERNAL, DisplayPathInfo.InvalidSourceID, 1));
            map.Add(DeviceTests.NewPath(OutputTechnology.HDMI, DisplayPathInfo.InvalidSourceID, 2));
            DisplayPathInfo dp = DeviceTests.NewPath(OutputTechnology.DISPLAYPORT_EXTERNAL, DisplayPathInfo.InvalidSourceID, 3);
            dp.IsTargetAvailable = false;
            map.Add(dp);
            map.Add(DeviceTests.NewPath(OutputTechnology.DVI, DisplayPathInfo.InvalidSourceID, 4));
            return map;
        }

        /// <summary>
        /// Each spec becomes one Display element whose source is its index. The result lists the
        /// chosen "target/source" pairs in order.
        /// </summary>
        static string Parse(DisplayItem current, params string[] specs)
        {
            string[] generator = new[] { "<Generator><Displays>" }
                .Concat(specs.Select((s, i) => "<Display source=\"" + i + "\" device=\"" + s + "\" />"))
                .Concat(new[] { "</Displays></Generator>" }).ToArray();
            DisplayItem item = new DisplayItem();
            using (DisplayScripter ds = new DisplayScripter(null, Map(), current, generator))
            {
                ds.DynamicParser(ref item);
            }
            return string.Join(",", item.Select(p => p.TargetID + "/" + p.SourceID));
        }

        [Fact]
        public void GeneratorSpecsPickAvailableTargetsOnce()
        {
            DisplayItem single = new DisplayItem();
            // The first spec takes the panel; "!LCD" then takes HDMI, the first available target
            // in the map that is not the panel.
            Assert.Equal("1/0,2/1", Parse(single, "LCD", "!LCD"));
            // ANY takes each available target once, skipping DisplayPort 3 because it is
            // unavailable.
            Assert.Equal("1/0,2/1,4/2", Parse(single, "ANY", "ANY", "ANY"));
            // The device list falls through to DVI because DisplayPort is unavailable.
            Assert.Equal("4/0", Parse(single, "DISPLAYPORT,DVI"));
            // No RGB target exists, and one unmatched spec leaves the whole result empty.
            Assert.Equal("", Parse(single, "LCD", "RGB"));
            // Outside Extend, the conditional spec takes the first device in its list, the panel.
            Assert.Equal("1/0", Parse(single, "?:PRIMARY_WHEN_EXTEND:LCD,HDMI"));

            DisplayItem extend = new DisplayItem();
            extend.TopologyId = Topology.Extend;
            DisplayPathInfo primary = DeviceTests.NewPath(OutputTechnology.HDMI, 0, 2);
            DisplayPathInfo second = DeviceTests.NewPath(OutputTechnology.INTERNAL, 1, 1);
            second.SourceMode.Position = new PointL(1920, 0);
            extend.Add(second);
            extend.Add(primary);
            // In this Extend layout the HDMI path holds source 0 and the panel sits at x 1920. The
            // same spec therefore picks HDMI for source 0, and ANY gives the panel source 1.
            Assert.Equal("2/0,1/1", Parse(extend, "?:PRIMARY_WHEN_EXTEND:LCD,HDMI", "ANY"));
        }

        [Fact]
        public void GeneratedXmlReadsBack()
        {
            DisplayItem item = new DisplayItem();
            item.IsSourceResolution = true;
            item.Add(DeviceTests.NewPath(OutputTechnology.HDMI, 0, 2, 1280, 1024));
            DisplayPathInfo lcd = DeviceTests.NewPath(OutputTechnology.INTERNAL, 1, 1);
            lcd.SourceMode.Position = new PointL(1280, 0);
            item.Add(lcd);
            DisplayItem back = new DisplayItem();
            // GenerateXML writes the item, and StaticParser rebuilds paths from it with no target
            // map, keeping connector order, source IDs, width and position.
            back.Generator = DisplayScripter.GenerateXML(item);
            DisplayScripter.StaticParser(ref back);
            Assert.Equal(new[] { OutputTechnology.HDMI, OutputTechnology.INTERNAL }, back.Select(p => p.OutputConnector).ToArray());
            Assert.Equal(new uint[] { 0, 1 }, back.Select(p => p.SourceID).ToArray());
            Assert.Equal(1280u, back[0].SourceMode.Width);
            Assert.Equal(new PointL(1280, 0), back[1].SourceMode.Position);

            item.IsSourceResolution = false;
            // Without IsSourceResolution, no width attribute is written.
            Assert.DoesNotContain("width", string.Concat(DisplayScripter.GenerateXML(item)));
        }

        [Fact]
        public void StorageKeepsAnItemWithItsPaths()
        {
            // A separate root is used, and the finally block deletes it even when an assertion
            // fails.
            const string root = @"Software\SOLVIMEX\DisplayConfigTest";
            try
            {
                StorageRegistryKey s = new StorageRegistryKey();
                s.SetRoot(root);
                DisplayItem item = new DisplayItem();
                item.Name = "Desk";
                item.TopologyId = Topology.Extend;
                item.IsFavorite = true;
                item.Generator = new[] { "a", "b" };
                DisplayPathInfo path = DataTypeTests.FullPath();
                // A TargetID with the top bit set and a PixelRate above 32 bits check that
                // unsigned and 64-bit values come back without loss.
                path.TargetID = 0x80000001;
                path.TargetMode.PixelRate = 0x1_0000_0001;
                item.Add(path);
                Assert.True(s.WriteItem("k", item));

                DisplayItem back = new DisplayItem();
                Assert.True(s.ReadItem("k", ref back));
                Assert.Equal("Desk", back.Name);
                Assert.Equal(Topology.Extend, back.TopologyId);
                Assert.True(back.IsFavorite);
                // IsShown was never set, yet it reads back true.
                Assert.True(back.IsShown);
                Assert.Equal(new[] { "a", "b" }, back.Generator);
                DisplayPathInfo p = back[0];
                Assert.Equal(0x80000001u, p.TargetID);
                Assert.Equal(0x1_0000_0001L, p.TargetMode.PixelRate);
                Assert.Equal(OutputTechnology.HDMI, p.GetOutputConnector());
                Assert.Equal("My screen", p.OutputConnectorDisplayName);
                Assert.True(p.SourceMode == path.SourceMode);
                Assert.Equal(path.TargetMode.vSyncFreq, p.TargetMode.vSyncFreq);
                Assert.True(p.TargetDevice == path.TargetDevice);

                // Renaming and deletion go by key, and reading a deleted key fails.
                Assert.True(s.RenameItem("k", "Office"));
                Assert.True(s.DeleteItem("k"));
                Assert.False(s.ReadItem("k", ref back));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(root, false);
            }
        }

        [Fact]
        public void SameItemComparesTopologyTargetsSourcesAndWhatTheFlagsAsk()
        {
            using (new Machine(DisplayStandInTests.Laptop))
            using (DisplayManager m = new DisplayManager())
            {
                // IsSameDisplayItem is private, so it is found by reflection using its two-item
                // signature.
                MethodInfo same = typeof(DisplayManager).GetMethod("IsSameDisplayItem", BindingFlags.NonPublic | BindingFlags.Instance, null,
                    new[] { typeof(DisplayItem), typeof(DisplayItem) }, null);
                Func<DisplayItem, DisplayItem, bool> isSame = (a, b) => (bool)same.Invoke(m, new object[] { a, b });
                DisplayItem a1 = new DisplayItem();
                a1.TopologyId = Topology.Clone;
                a1.Add(DeviceTests.NewPath(OutputTechnology.INTERNAL, 0, 1));
                a1.Add(DeviceTests.NewPath(OutputTechnology.HDMI, 0, 2));
                // The copy's second path differs in source width and monitor product code but
                // still matches while neither IsSourceResolution nor IsTargetMonitor is set.
                // Setting either flag on one item, or changing the topology or a source ID, breaks
                // the match.
                DisplayItem b1 = new DisplayItem(a1);
                b1[1].SourceMode.Width = 800;
                b1[1].TargetDevice.EdidProductCodeId = 9;
                Assert.True(isSame(a1, b1));
                b1.IsSourceResolution = true;
                Assert.False(isSame(a1, b1));
                b1.IsSourceResolution = false;
                b1.IsTargetMonitor = true;
                Assert.False(isSame(a1, b1));
                b1.IsTargetMonitor = false;
                b1.TopologyId = Topology.Extend;
                Assert.False(isSame(a1, b1));
                b1.TopologyId = Topology.Clone;
                b1[1].SourceID = 1;
                Assert.False(isSame(a1, b1));
            }
        }
    }
}
