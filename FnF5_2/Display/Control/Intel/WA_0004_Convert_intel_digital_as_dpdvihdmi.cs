/*
 * Plans a connector alias for each available DVI, HDMI or external DisplayPort path, ordered by
 * TargetID, from four hot-key flags, and may also swap two TargetIDs. After the IsTarget and
 * capableflag checks, path indices go into a SortedList. A plan array with one Unknown entry per
 * slot is then filled by one of five flag combinations. A final loop writes each non-Unknown plan
 * onto its item entry. When both DisplayPort flags are set and Module1.boy and Module1.box hold
 * the listed values, TargetIDs 0x100 and 0x200 of aliased paths are exchanged.
 */
namespace Solvimex.Display.Control.Intel
{
    using System;
    using Solvimex.Display.DataType;
    using Solvimex.Display.WorkAround;

    internal class WA_0004_Convert_intel_digital_as_dpdvihdmi : Solvimex.Display.WorkAround.WorkAroundFramework
    {
        public static void Converter(GPUType gputype, ref Solvimex.Display.DataType.DisplayItem item, uint capableflag, uint hotkeyflag)
        {
			bool	isSwapTarget	= false;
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
			System.Collections.Generic.SortedList<uint,int>	wkList	= new System.Collections.Generic.SortedList<uint , int>();
			for(int ix = 0; ix < item.Count; ix++) {
				// wkx is only read; aliases are later set through item[...] directly.
				Solvimex.Display.DataType.DisplayPathInfo	wkx	= item[ix].Clone();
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
			// Runs only when at least one path qualified, so slot 0 always exists below.
			if( wkList.Count >= 0x01 )
			{
				OutputTechnology[]	wkConnector	= new OutputTechnology[wkList.Count];
				for(int ix = 0; ix < wkConnector.Length; ix++) {
					wkConnector[ix]	= OutputTechnology.Unknown;
				}
				bool	isDP1	= (hotkeyflag & (uint)Solvimex.Display.DataType.HotKey.DVIxDpChange) != 0x00;
				bool	isDP2	= (hotkeyflag & (uint)Solvimex.Display.DataType.HotKey.DPxDVIChange) != 0x00;
				bool	isHDMI1	= (hotkeyflag & (uint)Solvimex.Display.DataType.HotKey.HDMIxDPChange) != 0x00;
				bool	isHDMI2	= (hotkeyflag & (uint)Solvimex.Display.DataType.HotKey.DPxHDMIChange) != 0x00;
				// Both DisplayPort flags alias every slot as DisplayPort.
				if(isDP1 && isDP2)
				{
					for(int ix = 0; ix < wkConnector.Length; ix++) {
						wkConnector[ix]	= OutputTechnology.DISPLAYPORT_EXTERNAL;
					}
					// This is the only place isSwapTarget can become true.
					if(Module1.boy == 7 && (Module1.box == 5 || Module1.box == 3)) {
						isSwapTarget	= true;
					}
				}
				else if(isHDMI1 && isHDMI2)
				{
					for(int ix = 0; ix < wkConnector.Length; ix++) {
						wkConnector[ix]	= OutputTechnology.HDMI;
					}
				}
				else if((isDP1 && isHDMI2) || (isHDMI1 && isDP2))
				{
					// In the mixed case slot 0 is DisplayPort and slot 1 is HDMI, unless
					// DVIxDpChange and DPxHDMIChange are set with the listed Module1 values, which
					// reverses them. Example: two paths, those two flags, boy 3 and box 5: the
					// lower TargetID gets HDMI and the higher gets DisplayPort.
					if(isHDMI2 && isDP1
					&& (Module1.boy == 3 || Module1.boy == 5)
					&& (Module1.box == 5 || Module1.box == 3)) {
						// Slots past 1 stay Unknown in this branch and keep their connector.
						if(wkConnector.Length > 1) {
							wkConnector[1]	= OutputTechnology.DISPLAYPORT_EXTERNAL;
						}
						wkConnector[0]	= OutputTechnology.HDMI;
					}
					else {
						wkConnector[0]	= OutputTechnology.DISPLAYPORT_EXTERNAL;
						if(wkConnector.Length > 1) {
							wkConnector[1]	= OutputTechnology.HDMI;
						}
					}
				}
				else if((isHDMI1 || isHDMI2) && !isDP1 && !isDP2)
				{
					// One HDMI flag without any DisplayPort flag aliases every slot as HDMI.
					for(int ix = 0; ix < wkConnector.Length; ix++) {
						wkConnector[ix]	= OutputTechnology.HDMI;
					}
				}
				else if((isDP1 || isDP2) && !isHDMI1 && !isHDMI2)
				{
					for(int ix = 0; ix < wkConnector.Length; ix++) {
						wkConnector[ix]	= OutputTechnology.DISPLAYPORT_EXTERNAL;
					}
				}

				// If no branch matched, for example with no hot key or only DVIxDpChange plus
				// HDMIxDPChange, every slot stays Unknown and this loop changes nothing.
				for ( int i = 0 ; i < wkConnector.Length ; i++ )
				{
					if(wkConnector[i] == OutputTechnology.Unknown) {
						continue;
					}
					int	wkIDX	= wkList.Values[i];
					item[wkIDX].OutputConnectorAlias	= wkConnector[i];
					item[wkIDX].IsUseOutputConnectorAlias	= true;
					// The swap rewrites TargetID after wkList was built, so the slot order used in
					// this loop is unaffected.
					if(isSwapTarget) {
						if(item[wkIDX].TargetID == 0x100) {
							item[wkIDX].TargetID	= 0x200;
						}
						else if(item[wkIDX].TargetID == 0x200) {
							item[wkIDX].TargetID	= 0x100;
						}
					}
				}
			}
        }

		/// <summary>
		/// This variant lists XP, Vista and Win7 in targetOS.
		/// </summary>
		private static GPUType	targetGPU	= GPUType.Intel;
		private static OSType	targetOS	= OSType.XP | OSType.Vista | OSType.Win7;
		private static uint	indexwa	= 4;
    }
}
