/*
 * Aliases the one or two lowest-TargetID digital paths as external DisplayPort and/or DVI, based
 * on the DVIxDpChange and DVIMode hot keys. It needs IsTarget to accept it and capableflag to
 * carry both DVIxDpChange and DVIMode. Available DVI, HDMI and external DisplayPort paths are
 * ordered by TargetID into slots. A plan array that starts all Unknown is filled and then written
 * onto the matching paths.
 */
namespace Solvimex.Display.Control.Intel
{
    using Solvimex.Display.DataType;
    using Solvimex.Display.WorkAround;

    internal class WA_0008_Convert_intel_digital_as_dpdvi : Solvimex.Display.WorkAround.WorkAroundFramework
    {
        public static void Converter(GPUType gputype, ref Solvimex.Display.DataType.DisplayItem item, uint capableflag, uint hotkeyflag)
        {
			if (!IsTarget(targetOS, targetGPU, indexwa, gputype)) {
				return;
			}
			if((capableflag & (uint)Solvimex.Display.DataType.HotKey.DVIxDpChange) == 0x00
			|| (capableflag & (uint)Solvimex.Display.DataType.HotKey.DVIMode) == 0x00) {
				return;
			}
			// Keyed by TargetID. A repeated TargetID keeps its last path.
			System.Collections.Generic.SortedList<uint,int>	wkList	= new System.Collections.Generic.SortedList<uint , int>();
			for(int ix = 0; ix < item.Count; ix++) {
				Solvimex.Display.DataType.DisplayPathInfo	wkx	= item[ix];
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
			if(wkList.Count >= 0x01) {
				OutputTechnology[]	wkConnector	= new OutputTechnology[wkList.Count];
				for(int ix = 0; ix < wkConnector.Length; ix++) {
					wkConnector[ix]	= OutputTechnology.Unknown;
				}
				// DVIxDpChange alone puts DisplayPort on slot 0.
				bool	isDP	= (hotkeyflag  & (uint)Solvimex.Display.DataType.HotKey.DVIxDpChange) != 0x00;
				if(isDP) {
					wkConnector[0]	= OutputTechnology.DISPLAYPORT_EXTERNAL;
				}
				// With DVIMode, slot 0 is DVI if DVIxDpChange is clear; otherwise slot 0 stays
				// DisplayPort and slot 1, if present, becomes DVI. Example: TargetIDs 1 and 3 with
				// both hot keys: 1 becomes DisplayPort and 3 becomes DVI.
				if((hotkeyflag  & (uint)Solvimex.Display.DataType.HotKey.DVIMode) != 0x00) {
					if(!isDP) {
						wkConnector[0]	= OutputTechnology.DVI;
					}
					else {
						wkConnector[0]	= OutputTechnology.DISPLAYPORT_EXTERNAL;
						if(wkConnector.Length > 1) {
							wkConnector[1]	= OutputTechnology.DVI;
						}
					}
				}
				for(int ix = 0; ix < wkConnector.Length; ix++) {
					// Slots not set above, and every slot when neither hot key is set, stay
					// Unknown and keep their connector.
					if(wkConnector[ix] == OutputTechnology.Unknown) {
						continue;
					}
					int	wkIDX	= wkList.Values[ix];
					item[wkIDX].OutputConnectorAlias	= wkConnector[ix];
					item[wkIDX].IsUseOutputConnectorAlias	= true;
				}
			}
		}

		/// <summary>
		/// This variant lists XP, Vista and Win7 in targetOS.
		/// </summary>
		private static GPUType	targetGPU	= GPUType.Intel;
		private static OSType	targetOS	= OSType.XP | OSType.Vista | OSType.Win7;
		private static uint	indexwa	= 8;
    }
}
