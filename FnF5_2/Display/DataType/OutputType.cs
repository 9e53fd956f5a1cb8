/*
 * Turns four display enums (output technology, rotation, colour format and topology) into fixed
 * text labels, with one static switch method for each. Any value a switch does not list gets an
 * empty string rather than an exception.
 */
using System;

namespace Solvimex.Display.DataType
{
	public class OutputType
	{
		public static string GetOutputTypeString(OutputTechnology t)
		{
			switch (t)
			{
				// A label is not always the enum member's name: HD15 shows as RGB, and INTERNAL
				// further down shows as LCD.
				case OutputTechnology.HD15:
					return "RGB";

				case OutputTechnology.SVIDEO:
					return "SVIDEO";

				case OutputTechnology.COMPOSITE_VIDEO:
					return "COMPOSITE_VIDEO";

				case OutputTechnology.COMPONENT_VIDEO:
					return "COMPONENT_VIDEO";

				case OutputTechnology.DVI:
					return "DVI";

				case OutputTechnology.HDMI:
					return "HDMI";

				case OutputTechnology.LVDS:
					return "LVDS";

				case OutputTechnology.D_JPN:
					return "D_JPN";

				case OutputTechnology.SDI:
					return "SDI";

				// Both DisplayPort variants share one label, so the text cannot be mapped back to
				// a single value.
				case OutputTechnology.DISPLAYPORT_EXTERNAL:
					return "DisplayPort";

				case OutputTechnology.DISPLAYPORT_EMBEDDED:
					return "DisplayPort";

				case OutputTechnology.UDI_EXTERNAL:
					return "UDI_EXTERNAL";

				case OutputTechnology.UDI_EMBEDDED:
					return "UDI_EMBEDDED";

				case OutputTechnology.INTERNAL:
					return "LCD";

				case OutputTechnology.SDTVDONGLE:
					return "SDTVDONGLE";

				case OutputTechnology.MIRACAST:
					return "MIRACAST";

				// Unknown gets its own label, which stays distinct from the empty string of the
				// default branch.
				case OutputTechnology.Unknown:
					return "UNKNOWN";

				default:
					return "";
			}
		}

		public static string GetRotationString(Rotation r)
		{
			switch (r)
			{
				// The enum member is spelled Idintify, and its label is IDENTITY.
				case Rotation.Idintify:
					return "IDENTITY";

				case Rotation.Rotate90:
					return "ROTATE90";

				case Rotation.Rotate180:
					return "ROTATE180";

				case Rotation.Rotate270:
					return "ROTATE270";

				default:
					return "";
			}
		}
		
		public static string GetColorString(ColorFormat c)
		{
			switch (c)
			{
				case ColorFormat._8bpp:
					return "8bpp";

				case ColorFormat._16bpp:
					return "16bpp";

				case ColorFormat._24bpp:
					return "24bpp";

				case ColorFormat._32bpp:
					return "32bpp";

				case ColorFormat.Unknown:
					return "Unknown";

				default:
					return "";
			}
		}

		public static string GetTopologyString(Topology id)
		{
			switch (id)
			{
				case Topology.Single: return "Single";
				case Topology.External: return "External";
				case Topology.Clone: return "Clone";
				// Extend is the only topology whose label differs from its member name.
				case Topology.Extend: return "Extend Desktop";
				case Topology.Swap12: return "Swap12";
				case Topology.Twin: return "Twin";
				case Topology.Zoom: return "Zoom";

				default:
					return "";
			}
		}
	}
}
