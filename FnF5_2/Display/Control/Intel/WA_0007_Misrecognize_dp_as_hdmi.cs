/*
 * Checks whether the available HDMI and external DisplayPort paths match the counts implied by the
 * hot-key flags; if either differs, the HDMI path with the lowest TargetID is aliased as
 * DisplayPort. The expected DisplayPort count is how many of DVIxDpChange and DPxDVIChange are
 * set. The expected HDMI count is 1 when HDMIxDPChange is set. Nothing is done when neither
 * DVIxDpChange nor DPxDVIChange is set.
 */
namespace Solvimex.Display.Control.Intel
{
    using System;
    using Solvimex.Display.DataType;
    using Solvimex.Display.WorkAround;

    internal class WA_0007_Misrecognize_dp_as_hdmi : Solvimex.Display.WorkAround.WorkAroundFramework
    {
        public static void Converter(GPUType gputype, ref Solvimex.Display.DataType.DisplayItem item, uint capableflag, uint hotkeyflag)
        {
			if (!IsTarget(targetOS, targetGPU, indexwa, gputype)) {
				return;
			}
			//DisplayPortとHDMIの数が一致しない場合は強制的に
			//先頭のHDMIをDPとして返す。
			int	wkDPcounter	= 0;
			int	wkHDMIcounter	= 0;
			if((hotkeyflag & (uint)Solvimex.Display.DataType.HotKey.DVIxDpChange) != 0) {
				wkDPcounter	+= 1;
			}
			if((hotkeyflag & (uint)Solvimex.Display.DataType.HotKey.DPxDVIChange) != 0) {
				wkDPcounter	+= 1;
			}
			if((hotkeyflag & (uint)Solvimex.Display.DataType.HotKey.HDMIxDPChange) != 0) {
				wkHDMIcounter	+= 1;
			}
			// Only a zero expected DisplayPort count returns here; a zero expected HDMI count goes
			// on.
			if(wkDPcounter <= 0x00) {
				return;
			}
			// Keyed by TargetID. Two available HDMI paths that share one count once.
			System.Collections.Generic.SortedList<uint , int>	wkHDMIList	= new System.Collections.Generic.SortedList<uint , int>();
			System.Collections.Generic.List<int>				wkDPList	= new System.Collections.Generic.List<int>();
			for(int ixx = 0; ixx < item.Count; ixx++) {
				Solvimex.Display.DataType.DisplayPathInfo	wkpath	= item[ixx];
				if(!wkpath.IsTargetAvailable) {
					continue;
				}
				OutputTechnology wkCN	= wkpath.OutputConnector;
				switch ( wkCN )
				{
				case OutputTechnology.HDMI:
					wkHDMIList[wkpath.TargetID] = ixx;
					break;
				case OutputTechnology.DISPLAYPORT_EXTERNAL:
					wkDPList.Add(ixx);
					break;
				}
			}
			// Example: DVIxDpChange and HDMIxDPChange set, HDMI TargetIDs 2 and 6, no DisplayPort
			// path: an HDMI count of 2 differs from 1, so path 2 gets the DisplayPort alias.
			if((wkHDMIList.Count != wkHDMIcounter) || (wkDPList.Count != wkDPcounter)) {
				if(wkHDMIList.Count > 0) {// 1つ以上存在するならば先頭のHDMI(優先度便宜的に高いをDPに置き換える
					// Values[0] is the item index of the lowest HDMI TargetID, and only that path
					// changes.
					int wkIDX = wkHDMIList.Values[0];
					item[wkIDX].OutputConnectorAlias	= OutputTechnology.DISPLAYPORT_EXTERNAL;
					item[wkIDX].IsUseOutputConnectorAlias	= true;
				}
			}
		}

		/// <summary>
		/// This variant lists XP, Vista and Win7 in targetOS.
		/// </summary>
		private static GPUType	targetGPU	= GPUType.Intel;
		private static OSType	targetOS	= OSType.XP | OSType.Vista | OSType.Win7;
		private static uint	indexwa	= 7;
    }
}
