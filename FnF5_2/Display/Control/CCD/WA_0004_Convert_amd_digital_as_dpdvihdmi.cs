/*
 * Sets connector aliases on up to two digital paths of one adapter family, chosen in ascending
 * TargetID order. After the IsTarget gate, capableflag must carry both DVIxDpChange and
 * HDMIxDPChange, plus DPxDVIChange or DPxHDMIChange. The method collects available DVI, HDMI and
 * external DisplayPort paths whose AdapterDevicePath starts with PCI#VEN_1002. The first of these
 * is aliased from the DVIxDpChange/HDMIxDPChange hot keys, and the next from the
 * DPxDVIChange/DPxHDMIChange hot keys.
 */
namespace Solvimex.Display.Control.CCD
{
    using Solvimex.Display.DataType;
    using Solvimex.Display.WorkAround;

    internal class WA_0004_Convert_amd_digital_as_dpdvihdmi : Solvimex.Display.WorkAround.WorkAroundFramework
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
			// Keyed by TargetID, so Values[0] is the path with the lowest TargetID. Two available
			// paths that share a TargetID count once, with the last of them.
			System.Collections.Generic.SortedList<uint,int>	wkList	= new System.Collections.Generic.SortedList<uint , int>();
			for(int ix = 0; ix < item.Count; ix++) {
				Solvimex.Display.DataType.DisplayPathInfo	wkx	= item[ix];
				if(!wkx.IsTargetAvailable) {
					continue;
				}
				// The compare is case-sensitive; paths on any other adapter are skipped and never
				// aliased.
				if(!wkx.AdapterDevicePath.StartsWith("PCI#VEN_1002")) {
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
				// Starts at slot 0 and moves to slot 1 only when a first-pair hot key aliased the
				// lowest path. Example: TargetIDs 3 and 6 with HDMIxDPChange and DPxDVIChange: 3
				// gets HDMI and 6 gets DisplayPort.
				wkCounter	= 0;
				if((hotkeyflag  & (uint)Solvimex.Display.DataType.HotKey.DVIxDpChange) != 0x00) {
					item[wkList.Values[0]].OutputConnectorAlias	= OutputTechnology.DISPLAYPORT_EXTERNAL;
					item[wkList.Values[0]].IsUseOutputConnectorAlias	= true;
					wkCounter = 1;
				}
				else if((hotkeyflag  & (uint)Solvimex.Display.DataType.HotKey.HDMIxDPChange) != 0x00) {
					item[wkList.Values[0]].OutputConnectorAlias	= OutputTechnology.HDMI;
					item[wkList.Values[0]].IsUseOutputConnectorAlias	= true;
					wkCounter = 1;
				}
				// With one path and wkCounter at 1 this is false, so Values[1] is never read.
				if(wkList.Count >= wkCounter+1) {
					// DPxDVIChange is tested before DPxHDMIChange and wins when both are set.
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

		/// <summary>
		/// This variant lists only Win7 in targetOS.
		/// </summary>
		private static GPUType	targetGPU	= GPUType.AMD;
		private static OSType	targetOS	= OSType.Win7;
		private static uint	indexwa	= 4;
	}
}
