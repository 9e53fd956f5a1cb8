/*
 * Exercises DisplayManager, which keeps named layouts under a per-user registry root and applies
 * them through DisplayDevice. Each test starts with that root deleted, so the manager writes its
 * preset keys again. Results are checked through Live, which reads the applied layout from a new
 * device. The tests cover the presets offered for each set of monitors, restoring them,
 * generator-driven and saved states, editing and reordering items, the panic reset, zoom, and
 * connectors recorded as seen across instances.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using Solvimex.Display;
using Solvimex.Display.Control;
using Solvimex.Display.DataType;
using Xunit;

namespace FnF5_2.Tests
{
    public class ManagerTests : IDisposable
    {
        /// <summary>
        /// This is where DisplayManager keeps its items. Deleting it before and after each test
        /// makes every test a first run that writes the five presets again.
        /// </summary>
        const string Root = @"Software\SOLVIMEX\DisplayConfig";

        public ManagerTests() { Registry.CurrentUser.DeleteSubKeyTree(Root, false); }
        public void Dispose() { Registry.CurrentUser.DeleteSubKeyTree(Root, false); }

        /// <summary>
        /// Reads the applied layout through a new device and formats it as
        /// "Topology:connector/source" pairs in path order.
        /// </summary>
        internal static string Live()
        {
            using (DisplayDevice dev = DisplayDevice.CreateInstance())
            {
                DisplayItem cur = dev.GetCurrentDisplay();
                return cur.TopologyId + ":" + string.Join(",", cur.Select(p => p.OutputConnector + "/" + p.SourceID));
            }
        }

        /// <summary>
        /// The current key comes back through the ref argument, which starts as null.
        /// </summary>
        static string[] Keys(DisplayManager m, out string cur)
        {
            cur = null;
            return m.GetAvailableDisplayKeys(ref cur);
        }

        [Fact]
        public void FirstRunWritesThePresetsAndOffersWhatTheMonitorsAllow()
        {
            using (new Machine(DisplayStandInTests.Laptop))
            using (DisplayManager m = new DisplayManager())
            {
                // The full list holds all five presets. The available list has "conf" where
                // "switch" would be, and "switch" shows up there once Extend has been restored.
                Assert.Equal(new[] { "internal", "clone", "external", "extend", "switch" }, m.GetAllDisplayKeys());
                string cur;
                Assert.Equal(new[] { "internal", "clone", "external", "extend", "conf" }, Keys(m, out cur));
                Assert.Equal("internal", cur);
            }
            // With the HDMI target unconnected, only the panel preset and "conf" remain.
            using (new Machine("target 1 internal 1 1366 768 60 1 1 Panel\ntarget 2 hdmi 0 1920 1080 60 0 0 \n"))
            using (DisplayManager m = new DisplayManager())
            {
                string cur;
                Assert.Equal(new[] { "internal", "conf" }, Keys(m, out cur));
            }
            // Two connected externals, DisplayPort and VGA, still yield the same four layouts, and
            // restoring "extend" makes it the reported current key.
            using (new Machine("target 1 internal 1 1366 768 60 4C2D 1001 Panel\ntarget 4 dp 1 2560 1440 60 10AC 3003 DPMon\ntarget 5 hd15 1 1024 768 60 22F0 4004 VGA\n"))
            using (DisplayManager m = new DisplayManager())
            {
                string cur;
                Assert.Equal(new[] { "internal", "clone", "external", "extend", "conf" }, Keys(m, out cur));
                Assert.True(m.RestoreDisplayState("extend"));
                Keys(m, out cur);
                Assert.Equal("extend", cur);
            }
        }

        [Fact]
        public void RestoreSwitchesToEachPreset()
        {
            using (new Machine(DisplayStandInTests.Laptop))
            using (DisplayManager m = new DisplayManager())
            {
                string cur;
                Keys(m, out cur);
                Assert.True(m.RestoreDisplayState("clone"));
                Assert.Equal("Clone:INTERNAL/0,HDMI/0", Live());
                Assert.True(m.RestoreDisplayState("external"));
                Assert.Equal("Single_External:HDMI/0", Live());
                Assert.True(m.RestoreDisplayState("extend"));
                // Extend gives the panel source 0 and HDMI source 1. "switch" then swaps them, and
                // "internal" returns to the panel alone.
                Assert.Equal("Extend:INTERNAL/0,HDMI/1", Live());
                Assert.Contains("switch", Keys(m, out cur));
                Assert.Equal("extend", cur);
                Assert.True(m.RestoreDisplayState("switch"));
                Assert.Equal("Extend:HDMI/0,INTERNAL/1", Live());
                Assert.True(m.RestoreDisplayState("internal"));
                Assert.Equal("Single:INTERNAL/0", Live());
            }
        }
    
        /// <summary>
        /// Wraps the given Display elements in the Generator and Displays tags around them.
        /// </summary>
        static DisplayItem Generated(Topology t, params string[] displays)
        {
            DisplayItem item = new DisplayItem();
            item.TopologyId = t;
            item.Generator = new[] { "<Generator><Displays>" }.Concat(displays).Concat(new[] { "</Displays></Generator>" }).ToArray();
            return item;
        }

        [Fact]
        public void SetDisplayStateFromAGeneratorAndStoresIt()
        {
            using (new Machine(DisplayStandInTests.TwoExternal))
            using (DisplayManager m = new DisplayManager())
            {
                // On this machine "!DISPLAYPORT" resolves to the HDMI monitor, so DisplayPort
                // takes source 0 and HDMI takes source 1.
                DisplayItem item = Generated(Topology.Extend, "<Display source=\"0\" device=\"DISPLAYPORT\" />", "<Display source=\"1\" device=\"!DISPLAYPORT\" />");
                Assert.True(m.SetDisplayState(item, true, DisplaySaveFlag.SaveResolution));
                Assert.Equal("Extend:DISPLAYPORT_EXTERNAL/0,HDMI/1", Live());
                // The stored item is placed first and gets a generated 36-character key instead of
                // a preset name. Five presets plus this item make six keys.
                string saved = m.GetAllDisplayKeys()[0];
                Assert.Equal(36, saved.Length);
                Assert.True(m.GetDisplayItem(saved).IsSourceResolution);
                Assert.Equal(6, m.GetAllDisplayKeys().Length);
            }
        }

        [Fact]
        public void ASavedStateComesBackAndItsXmlReadsBackToTheSameLayout()
        {
            using (new Machine(DisplayStandInTests.Laptop))
            {
                string key;
                using (DisplayManager m = new DisplayManager())
                {
                    m.RestoreDisplayState("extend");
                    // The item is saved with both flags, so it keeps its name, the favorite mark
                    // and the resolution. Its second path sits at x 1920, the panel's width.
                    Assert.True(m.SaveCurrentDisplayState("Desk", DisplaySaveFlag.SaveResolution | DisplaySaveFlag.AddToFavorite));
                    key = m.GetAllDisplayKeys()[0];
                    DisplayItem saved = m.GetDisplayItem(key);
                    Assert.Equal("Desk", saved.Name);
                    Assert.True(saved.IsFavorite);
                    Assert.Equal(2, saved.Count);
                    Assert.Equal(new PointL(1920, 0), saved[1].SourceMode.Position);

                    DisplayItem xml = Generated(Topology.Extend);
                    // The XML of the current Extend layout replaces the empty generator, and it
                    // carries width attributes.
                    xml.Generator = m.GetXMLByCurrentDisplayState();
                    Assert.Contains("width=\"1920\"", string.Concat(xml.Generator));
                    m.RestoreDisplayState("internal");
                    // The item is not stored and no flags are set; the XML alone rebuilds Extend
                    // starting from the panel-only layout.
                    Assert.True(m.SetDisplayState(xml, false, 0));
                    Assert.Equal("Extend:INTERNAL/0,HDMI/1", Live());
                    m.RestoreDisplayState("internal");
                }
                // A new manager reads the saved key from the registry and, after restoring it,
                // reports that key as current.
                using (DisplayManager again = new DisplayManager())
                {
                    Assert.True(again.RestoreDisplayState(key));
                    Assert.Equal("Extend:INTERNAL/0,HDMI/1", Live());
                    string cur;
                    Keys(again, out cur);
                    Assert.Equal(key, cur);
                }
            }
        }

        [Fact]
        public void ItemsAreRenamedDeletedHiddenAndReordered()
        {
            using (new Machine(DisplayStandInTests.Laptop))
            using (DisplayManager m = new DisplayManager())
            {
                Assert.True(m.RenameDisplayItem("clone", "Twin"));
                Assert.False(m.RenameDisplayItem("nothing", "x"));
                // Items are found by key or by position. Index 1 is "clone", with two paths, and
                // an index past the end yields an empty item.
                Assert.Equal("Twin", m.GetDisplayItemInfo("clone").Name);
                Assert.Equal(2, m.GetDisplayItemInfo(1).Count);
                Assert.Equal(0, m.GetDisplayItem(99).Count);

                m.SetDisplayItemShow("external", false);
                string cur;
                // A hidden item is left out of the available list unless the extra true argument
                // asks for hidden ones too.
                Assert.DoesNotContain("external", Keys(m, out cur));
                Assert.Contains("external", m.GetAvailableDisplayKeys(ref cur, true));

                Assert.True(m.SwapOrderOfKeys("internal", "extend"));
                // Swapping exchanges just the two named positions. MoveOrderBeforeOfKey then lifts
                // "switch" to just before "clone", and MoveOrder puts "internal" at index 0.
                Assert.Equal(new[] { "extend", "clone", "external", "internal", "switch" }, m.GetAllDisplayKeys());
                Assert.True(m.MoveOrderBeforeOfKey("switch", "clone"));
                Assert.Equal(new[] { "extend", "switch", "clone", "external", "internal" }, m.GetAllDisplayKeys());
                Assert.True(m.MoveOrder("internal", 0));
                Assert.Equal("internal", m.GetAllDisplayKeys()[0]);

                m.DeleteDisplayItem("clone");
                Assert.DoesNotContain("clone", m.GetAllDisplayKeys());
                // After the deletion and a sync, RestoreDefault brings the deleted preset back.
                m.SyncDatabase();
                m.RestoreDefault();
                Assert.Contains("clone", m.GetAllDisplayKeys());

                m.SetFavoriteItem(true);
                Assert.True(m.GetFavoriteItem());
                m.SetFavoriteItem(false);
                Assert.False(m.GetFavoriteItem());

                // The count is two, the panel and HDMI, because the DisplayPort target is
                // unconnected.
                Assert.Equal(2, m.GetUsableNumOfConnectorsInExtend());
                m.SetTransaction(TransactionMode.Start);
                Assert.True(m.SetTransaction(TransactionMode.Stop));
            }
        }

        [Fact]
        public void AllPathsPanicAndZoom()
        {
            using (new Machine(DisplayStandInTests.Laptop))
            using (DisplayManager m = new DisplayManager())
            {
                Assert.Equal(3, m.GetDisplayAllPathInfos().Count);
                m.RestoreDisplayState("external");
                // The panic reset goes from HDMI alone back to the panel alone.
                m.SetCurrentForPanic();
                Assert.Equal("Single:INTERNAL/0", Live());

                // Each zoom step lowers the panel's width, from 1920 to 1024 to 800, and the third
                // step returns it to 1920.
                Assert.True(m.ZoomResolution());
                Assert.Equal(1024u, CurrentWidth());
                Assert.True(m.ZoomResolution());
                Assert.Equal(800u, CurrentWidth());
                Assert.True(m.ZoomResolution());
                Assert.Equal(1920u, CurrentWidth());
            }
        }

        static uint CurrentWidth()
        {
            using (DisplayDevice dev = DisplayDevice.CreateInstance())
            {
                return dev.GetCurrentDisplay()[0].SourceMode.Width;
            }
        }

        [Fact]
        public void AConnectorIsNewOnceAlsoForTheNextProcess()
        {
            using (new Machine(DisplayStandInTests.Laptop))
            {
                using (DisplayManager m = new DisplayManager())
                {
                    // There are two paths, the connected targets. The second is not recorded as
                    // seen until SaveDisplahPathInfo stores it.
                    DisplayItem available = m.GetAvailableDisplays();
                    Assert.Equal(2, available.Count);
                    Assert.False(m.IsSavedDisplayPathInfo(available[1]));
                    Assert.True(m.SaveDisplahPathInfo(available[1]));
                    Assert.True(m.IsSavedDisplayPathInfo(available[1]));
                }
                // A second manager still sees that path as saved, so the record outlives the first
                // instance, while the other path stays unsaved.
                using (DisplayManager next = new DisplayManager())
                {
                    DisplayItem available = next.GetAvailableDisplays();
                    Assert.True(next.IsSavedDisplayPathInfo(available[1]));
                    Assert.False(next.IsSavedDisplayPathInfo(available[0]));
                }
            }
        }
    }
}
