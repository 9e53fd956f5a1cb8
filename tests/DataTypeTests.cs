/*
 * Exercises the display data types through xUnit: XML round trips of a full display path and of
 * colour settings, value equality and deep cloning, gamma ramps and 3D lookup tables, the text
 * helpers for enums, Region2D ordering and hashing, and DisplayItem copying and topology
 * calculation. FullPath builds one path with every nested part filled in, and both the round-trip
 * test and the DisplayItem copy test reuse it. Most checks use the overloaded == and != operators,
 * so they test the types' own value equality as well as the data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Solvimex.Display;
using Solvimex.Display.Color;
using Solvimex.Display.Color.DataType;
using Solvimex.Display.DataType;
using Xunit;

namespace FnF5_2.Tests
{
    public class DataTypeTests
    {
        /// <summary>
        /// Builds a DisplayPathInfo whose source mode, target mode (colours, gamma table and 3D
        /// table) and device name are all set, so a round trip or a copy has something to lose at
        /// every level. It is internal static so other tests can share it.
        /// </summary>
        internal static DisplayPathInfo FullPath()
        {
            GammaData red = new GammaData(new ColorData(2.2, ColorData.FromColorParam(ColorParam.Gamma)));
            // The second constructor argument becomes Colors.Red, as the round trip's assertion on
            // the red gamma of 2.2 shows.
            ColorsData colors = new ColorsData(new GammaData(), red, new GammaData(), new GammaData());
            TargetModeInfo target = new TargetModeInfo(148500000, new Rational(67500, 1), new Rational(60000, 1001),
                new Region2D(1920, 1080), new Region2D(2200, 1125), 7, ScanlineOrdering.Progressive);
            target.Colors = colors;
            target.GammaTable.Red = new ushort[] { 0, 1000, 65535 };
            target.IsUseGammaTable = true;
            target.Gamma3DTable.MakeLUT(2, 4);
            target.Gamma3DTable.SetValue(1, 0, 1, 9, 8, 7);
            // The source sits at x = -1920, left of the origin, so a negative coordinate also
            // passes through serialization.
            SourceModeInfo source = new SourceModeInfo(1920, 1080, ColorFormat._32bpp, new PointL(-1920, 0), new PointL(1, 2));
            TargetDeviceName device = new TargetDeviceName(OutputTechnology.HDMI, 0x10AC, 0x4321, "Monitor A", @"\\?\DISPLAY#A");
            // The two connector arguments differ, DVI and then HDMI; the assertions below show
            // OutputConnector keeps the first while GetOutputConnector reports the second.
            return new DisplayPathInfo(1, 0x1100, true, @"\\?\PCI#ADAPTER", OutputTechnology.DVI, OutputTechnology.HDMI, true,
                "My screen", Rotation.Rotate90, ScalingType.Stretched, ScanlineOrdering.Progressive, new Rational(60, 1),
                source, target, device);
        }

        [Fact]
        public void DisplayPathInfoSurvivesXmlRoundTrip()
        {
            DisplayPathInfo path = FullPath();
            // XmlSerializer needs public read/write members and parameterless constructors, so
            // this round trip also checks that every nested type meets that contract.
            XmlSerializer sz = new XmlSerializer(typeof(DisplayPathInfo));
            StringWriter sw = new StringWriter();
            sz.Serialize(sw, path);
            DisplayPathInfo back = (DisplayPathInfo)sz.Deserialize(new StringReader(sw.ToString()));

            Assert.Equal(path.SourceID, back.SourceID);
            Assert.Equal(path.TargetID, back.TargetID);
            Assert.True(back.IsTargetAvailable);
            Assert.Equal(path.AdapterDevicePath, back.AdapterDevicePath);
            Assert.Equal(OutputTechnology.DVI, back.OutputConnector);
            Assert.Equal(OutputTechnology.HDMI, back.GetOutputConnector());
            Assert.Equal("My screen", back.OutputConnectorName);
            Assert.Equal(Rotation.Rotate90, back.Rotation);
            Assert.Equal(ScalingType.Stretched, back.Scaling);
            // The overloaded == compares values, so these checks hold even though back is a
            // separate object graph built by the deserializer.
            Assert.True(path.RefreshRate == back.RefreshRate);
            Assert.True(path.SourceMode == back.SourceMode);
            Assert.Equal(path.SourceMode.Height, back.SourceMode.Height);
            Assert.True(path.TargetMode == back.TargetMode);
            Assert.Equal(2.2, back.TargetMode.Colors.Red.Gamma.Value);
            Assert.Equal(new ushort[] { 0, 1000, 65535 }, back.TargetMode.GammaTable.Red);
            Assert.True(path.TargetDevice == back.TargetDevice);
            Assert.Equal(@"\\?\DISPLAY#A", back.TargetDevice.MonitorDevicePath);
            Assert.Equal(OutputTechnology.HDMI, back.TargetDevice.OutputType);

            // Changing the deserialized copy must make == false without touching path, which shows
            // that equality covers Height and IsUseGamma3DTable and that back shares no objects
            // with path.
            back.SourceMode.Height = 1200;
            Assert.False(path.SourceMode == back.SourceMode);
            back.TargetMode.IsUseGamma3DTable = !path.TargetMode.IsUseGamma3DTable;
            Assert.False(path.TargetMode == back.TargetMode);
        }

        [Fact]
        public void AnEmptyElementIsReadPast()
        {
            // The first Read lands on <r> and the second on the empty <PointL />; each Deserialize
            // must consume its own self-closing element so the next one starts at the right node.
            XmlReader r = XmlReader.Create(new StringReader("<r><PointL /><Luid /><Next /></r>"));
            r.Read();
            r.Read();
            new XmlSerializer(typeof(PointL)).Deserialize(r);
            new XmlSerializer(typeof(Luid)).Deserialize(r);
            // Ending on Next shows neither deserializer stopped short of its element or skipped
            // past the following one.
            Assert.Equal("Next", r.Name);
        }

        /// <summary>
        /// Minimal ValueSerializable subclass with a nested data field and a plain string, enough
        /// to see that SaveToXMLFile and LoadFromXMLFile carry both.
        /// </summary>
        public class Saved : ValueSerializable<Saved>
        {
            public ColorsData Colors = new ColorsData(new GammaData(ColorData.FromColorParam(ColorParam.Gamma)));
            public string Note;
        }

        [Fact]
        public void ValueSerializableSavesAndLoadsAFile()
        {
            // GetTempFileName creates an empty file that SaveToXMLFile overwrites; the finally
            // block deletes it even when an assertion fails.
            string file = Path.GetTempFileName();
            try
            {
                Saved s = new Saved { Note = "kept" };
                s.Colors.Blue.Contrast.Value = 70;
                s.SaveToXMLFile(file);
                Saved back = Saved.LoadFromXMLFile(file);
                Assert.Equal("kept", back.Note);
                Assert.True(s.Colors == back.Colors);
                Assert.Equal(70, back.Colors.Blue.Contrast.Value);
            }
            finally
            {
                File.Delete(file);
            }
            // Once the file is gone, LoadFromXMLFile returns null instead of throwing.
            Assert.Null(Saved.LoadFromXMLFile(file));
        }

        [Fact]
        public void ColorsDataSyncCloneEqualityAndXml()
        {
            // Built from one GammaData, every channel starts equal, which IsSyncAllColors reports;
            // changing one channel's gamma clears it.
            ColorsData c = new ColorsData(new GammaData(ColorData.FromColorParam(ColorParam.Gamma)));
            Assert.True(c.IsSyncAllColors);
            c.Green.Gamma.Value = 1.8;
            Assert.False(c.IsSyncAllColors);

            // Clone is deep: changing the copy's green gamma leaves the original at 1.8 and breaks
            // equality.
            ColorsData copy = c.Clone();
            Assert.True(copy == c);
            copy.Green.Gamma.Value = 2.0;
            Assert.Equal(1.8, c.Green.Gamma.Value);
            Assert.True(copy != c);

            // SyncWhiteToRGB makes the channels equal again, but they stay independent values:
            // setting Red to 3.0 afterwards leaves Blue at 1.0.
            c.SyncWhiteToRGB();
            Assert.True(c.IsSyncAllColors);
            c.Red.Gamma.Value = 3.0;
            Assert.Equal(1.0, c.Blue.Gamma.Value);

            // After Hue is recorded in CapsColorParam, the indexer reaches the Hue value; both the
            // value 120 and CapsColorParam must survive XML.
            c.SetCapsColorParam(ColorParam.Hue);
            c[ColorParam.Hue].Value = 120;
            XmlSerializer sz = new XmlSerializer(typeof(ColorsData));
            StringWriter sw = new StringWriter();
            sz.Serialize(sw, c);
            ColorsData back = (ColorsData)sz.Deserialize(new StringReader(sw.ToString()));
            Assert.True(back == c);
            Assert.Equal(120, back.Hue.Value);
            Assert.Equal(ColorParam.Hue, back.CapsColorParam);

            // ResetToDefault restores gamma 1.0 and hue 0, whatever was set before.
            c.ResetToDefault();
            Assert.Equal(1.0, c.Red.Gamma.Value);
            Assert.Equal(0, c.Hue.Value);
        }

        [Fact]
        public void GammaArraysHoldTheirValues()
        {
            // GammaArray compares by contents and Clone copies the channel arrays, so writing
            // b.Red[1] leaves a.Red[1] at 2.
            GammaArray a = new GammaArray();
            a.Red = new ushort[] { 1, 2 };
            GammaArray b = a.Clone();
            Assert.True(a == b);
            b.Red[1] = 3;
            Assert.Equal(2, a.Red[1]);
            Assert.True(a != b);

            // 17 points per axis with 4 bytes each: 17*17*17*4 = 19652 entries.
            GammaArray3D lut = new GammaArray3D(17, 4);
            Assert.Equal(17 * 17 * 17 * 4, lut.LUT.Length);
            // The third coordinate is the outermost and the first varies fastest: (3*289 + 2*17 +
            // 1)*4 = 902*4 = 3608.
            Assert.Equal(3608, lut.GetIndex(1, 2, 3));
            lut.SetValue(1, 2, 3, 10, 20, 30);
            // 17 is one past the last index, 16; this write has no effect, and the read below
            // returns 0 for red.
            lut.SetValue(17, 16, 16, 1, 1, 1);
            byte r, g, bl;
            lut.GetValue(1, 2, 3, out r, out g, out bl);
            Assert.Equal(new byte[] { 10, 20, 30 }, new[] { r, g, bl });
            lut.GetValue(17, 16, 16, out r, out g, out bl);
            Assert.Equal(0, r);
        }

        [Fact]
        public void GammaRampGivesBackItsParameters()
        {
            // A 1024-entry ramp from gamma 2.2 with default brightness and contrast;
            // CalcFromGammaRamp must recover those values, gamma checked to one decimal place.
            ushort[] ramp = GammaRampUInt16.GetGammaRamp(new ColorData(2.2, ColorData.FromColorParam(ColorParam.Gamma)),
                ColorData.FromColorParam(ColorParam.Brightness),
                ColorData.FromColorParam(ColorParam.Contrast), 1024);
            double gamma, brightness, contrast;
            Assert.True(GammaRampUInt16.CalcFromGammaRamp(ramp, 100, 50, out gamma, out brightness, out contrast));
            Assert.Equal(2.2, gamma, 1);
            Assert.Equal(0, brightness);
            Assert.Equal(50, contrast);
            // An empty ramp gives false instead of throwing.
            Assert.False(GammaRampUInt16.CalcFromGammaRamp(new ushort[0], 100, 50, out gamma, out brightness, out contrast));

            ushort[] linear = GammaRampUInt16.GetGammaRamp(ColorData.FromColorParam(ColorParam.Gamma),
                ColorData.FromColorParam(ColorParam.Brightness), ColorData.FromColorParam(ColorParam.Contrast), 1024);
            // Default gamma, brightness and contrast give a straight line from 0 to 65535, with
            // entry 512 of 1023 at 32800.
            Assert.Equal(new ushort[] { 0, 32800, 65535 }, new[] { linear[0], linear[512], linear[1023] });

            ushort[] darker = GammaRampUInt16.GetGammaRamp(new ColorData(2.2, ColorData.FromColorParam(ColorParam.Gamma)),
                new ColorData(-10, ColorData.FromColorParam(ColorParam.Brightness)), ColorData.FromColorParam(ColorParam.Contrast), 1024);
            // A negative brightness is recovered with its sign.
            Assert.True(GammaRampUInt16.CalcFromGammaRamp(darker, 100, 50, out gamma, out brightness, out contrast));
            Assert.Equal(-10, brightness);
        }

        [Fact]
        public void OutputTypeTexts()
        {
            // Several enum values share display texts: HD15 reads as RGB, INTERNAL as LCD, and an
            // embedded DisplayPort as plain DisplayPort.
            Assert.Equal("RGB", OutputType.GetOutputTypeString(OutputTechnology.HD15));
            Assert.Equal("LCD", OutputType.GetOutputTypeString(OutputTechnology.INTERNAL));
            Assert.Equal("DisplayPort", OutputType.GetOutputTypeString(OutputTechnology.DISPLAYPORT_EMBEDDED));
            Assert.Equal("UNKNOWN", OutputType.GetOutputTypeString(OutputTechnology.Unknown));
            Assert.Equal("IDENTITY", OutputType.GetRotationString(Rotation.Idintify));
            Assert.Equal("32bpp", OutputType.GetColorString(ColorFormat._32bpp));
            Assert.Equal("Extend Desktop", OutputType.GetTopologyString(Topology.Extend));
            // NoChange maps to an empty text.
            Assert.Equal("", OutputType.GetTopologyString(Topology.NoChange));
        }

        [Fact]
        public void Region2DOrdersLargestFirstAndKeysADictionary()
        {
            // Sorting ascending and then reversing puts the largest first; the two 1920-wide sizes
            // show that equal widths fall back to height.
            List<Region2D> sizes = new List<Region2D> { new Region2D(1024, 768), new Region2D(1920, 1080), new Region2D(1920, 1200), new Region2D(800, 600) };
            sizes.Sort();
            sizes.Reverse();
            Assert.Equal(new[] { new Region2D(1920, 1200), new Region2D(1920, 1080), new Region2D(1024, 768), new Region2D(800, 600) }, sizes);
            Assert.True(new Region2D(800, 600) < new Region2D(1024, 768));

            // Region2D works as a dictionary key: a separately built equal instance finds the
            // entry, and adding an equal key again throws ArgumentException, as it does for any
            // duplicate key.
            Dictionary<Region2D, Rational> rates = new Dictionary<Region2D, Rational>();
            rates.Add(new Region2D(1024, 768), new Rational(60, 1));
            Assert.True(rates[new Region2D(1024, 768)] == new Rational(60, 1));
            Assert.Throws<ArgumentException>(() => rates.Add(new Region2D(1024, 768), new Rational(75, 1)));
        }

        /// <summary>
        /// Minimal path with only connector and source set, which is all the topology cases below
        /// vary.
        /// </summary>
        static DisplayPathInfo NewPath(OutputTechnology t, uint source)
        {
            DisplayPathInfo p = new DisplayPathInfo();
            p.OutputConnector = t;
            p.SourceID = source;
            return p;
        }

        [Fact]
        public void DisplayItemCopiesDeepAndKeepsItsGenerator()
        {
            // Generator holds XML text; the copy constructor must give the copy its own array
            // rather than share this one.
            DisplayItem item = new DisplayItem();
            item.Key = "k";
            item.Generator = new[] { "<Display source=\"0\" device=\"LCD\" />" };
            item.Add(FullPath());
            DisplayItem copy = new DisplayItem(item);
            // Editing the copy's path and Generator leaves item unchanged, proving both are deep
            // copies, while Key is carried over and IsShown is true on the copy.
            copy[0].SourceMode.Width = 800;
            copy.Generator[0] = "changed";
            Assert.Equal(1920u, item[0].SourceMode.Width);
            Assert.Equal("<Display source=\"0\" device=\"LCD\" />", item.Generator[0]);
            Assert.Equal("k", copy.Key);
            Assert.True(copy.IsShown);

            // Clear removes only the paths; Generator keeps its one entry.
            item.Clear();
            Assert.Equal(0, item.Count);
            Assert.Single(item.Generator);
        }

        /// <summary>
        /// No paths or a single one give Single, except that a lone connector 5 gives
        /// Single_External; two paths give Clone when they share a source and Extend when the
        /// sources differ.
        /// </summary>
        [Theory]
        [InlineData(new int[0], new uint[0], Topology.Single)]
        [InlineData(new[] { int.MinValue }, new uint[] { 0 }, Topology.Single)]
        [InlineData(new[] { 5 }, new uint[] { 0 }, Topology.Single_External)]
        [InlineData(new[] { int.MinValue, 5 }, new uint[] { 0, 0 }, Topology.Clone)]
        [InlineData(new[] { int.MinValue, 5 }, new uint[] { 0, 1 }, Topology.Extend)]
        public void CalculateTopologyId(int[] connectors, uint[] sources, Topology expected)
        {
            DisplayItem item = new DisplayItem();
            for (int i = 0; i < connectors.Length; i++) item.Add(NewPath((OutputTechnology)connectors[i], sources[i]));
            // CalculateTopologyId takes the item by ref and writes its TopologyId.
            DisplayItem.CalculateTopologyId(ref item);
            Assert.Equal(expected, item.TopologyId);
        }
    }
}
