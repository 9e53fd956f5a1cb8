/*
 * Sets connector aliases on up to two digital paths of one adapter family, walking down from the
 * highest TargetID. After the IsTarget gate, capableflag must carry DVIxDpChange and
 * HDMIxDPChange, plus DPxDVIChange or DPxHDMIChange. The method collects available DVI, HDMI and
 * external DisplayPort paths whose AdapterDevicePath begins with PCI#VEN_8086. The highest path is
 * aliased from the first hot-key pair, and the one just below it from the second pair.
 */
namespace Solvimex.Display.Control.CCD
{
    using Solvimex.Display.DataType;
    using Solvimex.Display.WorkAround;

    internal class WA_0004_Convert_intel_digital_as_dpdvihdmi : Solvimex.Display.WorkAround.WorkAroundFramework
    {
        public static void Converter(GPUType gputype, ref Solvimex.Display.DataType.DisplayItem item, uint capableflag, uint hotkeyflag)
        {
			if (!IsTarget(targetOS, targetGPU, indexwa, gputype)) {
				return;
			}
			if((capableflag & (uint)Solvimex.Display.DataType.HotKey.DVIxDpChange) == 0x00
			|| (capableflag & (uint)Solvimex.Display.DataType.HotKey.HDMIxDPChange) == 0x00) {
				return;
			}
			if(((capableflag & (uint)Solvimex.Display.DataType.HotKey.DPxDVIChange) == 0x00)
			&& ((capableflag & (uint)Solvimex.Display.DataType.HotKey.DPxHDMIChange) == 0x00)) {
				return;
			}
			// Keyed by TargetID, so the last value is the highest. A repeated TargetID
			// keeps its last path.
			System.Collections.Generic.SortedList<uint,int>	wkList	= new System.Collections.Generic.SortedList<uint , int>();
			for(int ix = 0; ix < item.Count; ix++) {
				Solvimex.Display.DataType.DisplayPathInfo	wkx	= item[ix];
				if(!wkx.IsTargetAvailable) {
					continue;
				}
				// Only paths whose adapter device path begins with this prefix are considered.
				if(!wkx.AdapterDevicePath.StartsWith("PCI#VEN_8086")) {
					continue;
				}
				switch(wkx.OutputConnector) {
				case OutputTechnology.DVI:
				case OutputTechnology.HDMI:
				case OutputTechnology.DISPLAYPORT_EXTERNAL:
					wkList[wkx.TargetID] = ix;
					break;
				default:
					break;
				}
			}
			int	wkCounter;
			if(wkList.Count >= 1) {
				// wkCounter starts at the last slot, which holds the highest TargetID. Example:
				// TargetIDs 2, 5 and 8 with DVIxDpChange and DPxHDMIChange: 8 gets DisplayPort, 5
				// gets HDMI and 2 is untouched.
				wkCounter = wkList.Count - 1;
				if((hotkeyflag  & (uint)Solvimex.Display.DataType.HotKey.DVIxDpChange) != 0x00) {
					item[wkList.Values[wkCounter]].OutputConnectorAlias	= OutputTechnology.DISPLAYPORT_EXTERNAL;
					item[wkList.Values[wkCounter]].IsUseOutputConnectorAlias	= true;
					// Stepping down here makes the second pair use the next-lower path instead of
					// the same one.
					wkCounter -= 1;
				}
				else if((hotkeyflag  & (uint)Solvimex.Display.DataType.HotKey.HDMIxDPChange) != 0x00) {
					item[wkList.Values[wkCounter]].OutputConnectorAlias	= OutputTechnology.HDMI;
					item[wkList.Values[wkCounter]].IsUseOutputConnectorAlias	= true;
					wkCounter -= 1;
				}
				// With one path and a first-pair alias, wkCounter is -1 and the second pair is
				// skipped. With no first-pair hot key, the highest path receives the second-pair
				// alias.
				if(wkCounter >= 0) {
					if((hotkeyflag  & (uint)Solvimex.Display.DataType.HotKey.DPxDVIChange) != 0x00) {
						item[wkList.Values[wkCounter]].OutputConnectorAlias	= OutputTechnology.DISPLAYPORT_EXTERNAL;
						item[wkList.Values[wkCounter]].IsUseOutputConnectorAlias	= true;
					}
					else if((hotkeyflag  & (uint)Solvimex.Display.DataType.HotKey.DPxHDMIChange) != 0x00) {
						item[wkList.Values[wkCounter]].OutputConnectorAlias	= OutputTechnology.HDMI;
						item[wkList.Values[wkCounter]].IsUseOutputConnectorAlias	= true;
					}
				}
			}
        }

		private static GPUType	targetGPU	= GPUType.Intel;
		private static OSType	targetOS	= OSType.Win7;
		private static uint	indexwa	= 4;
	}
}
