/*
 * Sets connector aliases on up to two available DVI, HDMI or external DisplayPort paths, driven by
 * hot-key flags, when IsTarget accepts targetOS, targetGPU and indexwa for the given GPU type.
 * Converter first requires capableflag to hold both DVIxDpChange and HDMIxDPChange, and at least
 * one of DPxDVIChange or DPxHDMIChange. It then orders the matching paths by TargetID. The lowest
 * path takes an alias from the first flag pair and the next path takes one from the second pair.
 */
namespace Solvimex.Display.Control.AMD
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
			// Both first-pair capabilities are required; lacking either leaves item untouched.
			if((capableflag & (uint)Solvimex.Display.DataType.HotKey.DVIxDpChange) == 0x00
			|| (capableflag & (uint)Solvimex.Display.DataType.HotKey.HDMIxDPChange) == 0x00) {
				return;
			}
			// At least one second-pair capability is required as well.
			if(((capableflag & (uint)Solvimex.Display.DataType.HotKey.DPxDVIChange) == 0x00)
			&& ((capableflag & (uint)Solvimex.Display.DataType.HotKey.DPxHDMIChange) == 0x00)) {
				return;
			}
			// Sorted by TargetID, so Values[0] is the lowest. A repeated TargetID keeps its last path.
			System.Collections.Generic.SortedList<uint,int>	wkList	= new System.Collections.Generic.SortedList<uint , int>();
			for(int ix = 0; ix < item.Count; ix++) {
				Solvimex.Display.DataType.DisplayPathInfo	wkx	= item[ix];
				// Unavailable targets are never aliased and take no slot in the ordering.
				if(!wkx.IsTargetAvailable) {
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
				// wkCounter is the slot the second pair uses: 0 if no first-pair hot key is set,
				// else 1. Example: TargetIDs 4, 7 and 9 with DVIxDpChange and DPxHDMIChange give 4
				// a DisplayPort alias and 7 an HDMI alias; 9 is left alone.
				wkCounter	= 0;
				// DVIxDpChange is tested first, so it wins when both first-pair hot keys are set.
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
				// With a single path already aliased by the first pair, this is false and the
				// second pair is skipped.
				if(wkList.Count >= wkCounter+1) {
					// DPxDVIChange is tested first, so it wins when both second-pair hot keys are
					// set.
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
		/// These three values are passed to IsTarget; this variant lists Vista and Win7 in
		/// targetOS.
		/// </summary>
		private static GPUType	targetGPU	= GPUType.AMD;
		private static OSType	targetOS	= OSType.Vista | OSType.Win7;
		private static uint	indexwa	= 4;
    }
}
