using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Solvimex.Display.Control;
using Solvimex.Display.DataType;

namespace Solvimex.Display
{
    /// <summary>
    /// The generator of a display item: lines of a small XML script, one
    /// &lt;Display source="N" device="SPEC" /&gt; a path, optionally with the source mode
    /// (width, height, x, y). SPEC names a connector (LCD, RGB, DVI, HDMI, DISPLAYPORT), ANY,
    /// !X (any but X), a comma list tried in order, or ?:PRIMARY_WHEN_EXTEND:list (the current
    /// primary when the current layout is Extend, else the list). The candidates are the available
    /// targets of the conversion map, each used once.
    /// </summary>
    internal class DisplayScripter : IDisposable
    {
        private const string PrimaryWhenExtend = "?:PRIMARY_WHEN_EXTEND:";

        private DisplayItem conversionMap;
        private DisplayItem current;
        private string[] generator;

        /// <summary>The device is the callers' chain; the picks need only the conversion map and the current layout.</summary>
        public DisplayScripter(DisplayDevice device, DisplayItem conversionMap, DisplayItem current, string[] generator)
        {
            this.conversionMap = conversionMap;
            this.current = current;
            this.generator = generator;
        }

        /// <summary>The name a connector has in the script; "" for the ones it does not name.</summary>
        private static string ConnectorName(OutputTechnology t)
        {
            switch (t)
            {
                case OutputTechnology.INTERNAL:
                case OutputTechnology.LVDS: return "LCD";
                case OutputTechnology.HD15: return "RGB";
                case OutputTechnology.DVI: return "DVI";
                case OutputTechnology.HDMI: return "HDMI";
                case OutputTechnology.DISPLAYPORT_EXTERNAL: return "DISPLAYPORT";
                default: return "";
            }
        }

        private static OutputTechnology ConnectorOf(string name)
        {
            switch (name)
            {
                case "LCD": return OutputTechnology.INTERNAL;
                case "RGB": return OutputTechnology.HD15;
                case "DVI": return OutputTechnology.DVI;
                case "HDMI": return OutputTechnology.HDMI;
                case "DISPLAYPORT": return OutputTechnology.DISPLAYPORT_EXTERNAL;
                default: return OutputTechnology.Unknown;
            }
        }

        /// <summary>The Display elements of a generator.</summary>
        private static XmlNodeList Displays(string[] generator)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(string.Concat(generator));
            return doc.SelectNodes("/Generator/Displays/Display");
        }

        private static uint Number(XmlElement e, string name)
        {
            return uint.Parse(e.GetAttribute(name));
        }

        private static void SetSourceMode(XmlElement e, DisplayPathInfo path)
        {
            if (!e.HasAttribute("width")) return;
            path.SourceMode = new SourceModeInfo(Number(e, "width"), Number(e, "height"), ColorFormat._32bpp,
                new PointL(int.Parse(e.GetAttribute("x")), int.Parse(e.GetAttribute("y"))));
        }

        private bool Matches(string spec, DisplayPathInfo path)
        {
            if (spec == "ANY") return true;
            if (spec.StartsWith("!")) return ConnectorName(path.GetOutputConnector()) != spec.Substring(1);
            return ConnectorName(path.GetOutputConnector()) == spec;
        }

        /// <summary>The index in the conversion map of the first unused available target the spec takes, or -1.</summary>
        private int Pick(string spec, List<int> used)
        {
            if (spec.StartsWith(PrimaryWhenExtend))
            {
                if (current != null && current.TopologyId == Topology.Extend)
                {
                    foreach (DisplayPathInfo cur in current)
                    {
                        if (cur.SourceMode.Position.X != 0 || cur.SourceMode.Position.Y != 0) continue;
                        for (int i = 0; i < conversionMap.Count; i++)
                        {
                            DisplayPathInfo path = conversionMap[i];
                            if (path.IsTargetAvailable && !used.Contains(i) && path.TargetID == cur.TargetID
                                && path.AdapterDevicePath == cur.AdapterDevicePath) return i;
                        }
                    }
                }
                spec = spec.Substring(PrimaryWhenExtend.Length);
            }
            foreach (string one in spec.Split(','))
            {
                for (int i = 0; i < conversionMap.Count; i++)
                {
                    if (conversionMap[i].IsTargetAvailable && !used.Contains(i) && Matches(one.Trim(), conversionMap[i])) return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Replaces the item's paths with the targets the generator picks on this hardware. When
        /// a line finds no target, the item is left without paths.
        /// </summary>
        public void DynamicParser(ref DisplayItem item)
        {
            item.Clear();
            if (conversionMap == null) return;
            List<int> used = new List<int>();
            List<DisplayPathInfo> paths = new List<DisplayPathInfo>();
            foreach (XmlElement e in Displays(generator))
            {
                int index = Pick(e.GetAttribute("device"), used);
                if (index < 0) return;
                used.Add(index);
                DisplayPathInfo path = conversionMap[index].Clone();
                path.SourceID = Number(e, "source");
                SetSourceMode(e, path);
                paths.Add(path);
            }
            foreach (DisplayPathInfo path in paths) item.Add(path);
        }

        /// <summary>
        /// Reads the generator without the hardware: a path a line, with its source and the first
        /// connector its spec names (Unknown for ANY and !X).
        /// </summary>
        public static void StaticParser(ref DisplayItem item)
        {
            item.Clear();
            foreach (XmlElement e in Displays(item.Generator))
            {
                string spec = e.GetAttribute("device");
                if (spec.StartsWith(PrimaryWhenExtend)) spec = spec.Substring(PrimaryWhenExtend.Length);
                DisplayPathInfo path = new DisplayPathInfo();
                path.SourceID = Number(e, "source");
                path.OutputConnector = ConnectorOf(spec.Split(',')[0].Trim());
                SetSourceMode(e, path);
                item.Add(path);
            }
        }

        /// <summary>The generator of the item's paths: each by its connector, with its source mode when the item keeps source resolutions.</summary>
        public static string[] GenerateXML(DisplayItem item)
        {
            List<string> lines = new List<string> { "<?xml version=\"1.0\"?>\n", "<Generator>\n", "<Displays>\n" };
            foreach (DisplayPathInfo path in item)
            {
                string name = ConnectorName(path.GetOutputConnector());
                StringBuilder line = new StringBuilder();
                line.AppendFormat("<Display source=\"{0}\" device=\"{1}\"", path.SourceID, name.Length > 0 ? name : "ANY");
                if (item.IsSourceResolution)
                {
                    line.AppendFormat(" width=\"{0}\" height=\"{1}\" x=\"{2}\" y=\"{3}\"", path.SourceMode.Width,
                        path.SourceMode.Height, path.SourceMode.Position.X, path.SourceMode.Position.Y);
                }
                line.Append(" />\n");
                lines.Add(line.ToString());
            }
            lines.Add("</Displays>\n");
            lines.Add("</Generator>\n");
            return lines.ToArray();
        }

        public void Dispose()
        {
            conversionMap = null;
            current = null;
            generator = null;
        }
    }
}
