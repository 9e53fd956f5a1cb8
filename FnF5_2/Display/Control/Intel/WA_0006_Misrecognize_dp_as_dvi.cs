/*
 * Compares the number of available DVI and external DisplayPort paths with the counts implied by
 * the hot-key flags, and on any mismatch aliases the lowest-TargetID DVI path as DisplayPort. The
 * DisplayPort expectation is the number of set DVIxDpChange and DPxDVIChange flags. The DVI
 * expectation is 1 when DVIMode is set. With no DisplayPort flag the method returns early.
 */
namespace Solvimex.Display.Control.Intel
{
    using System;
    using Solvimex.Display.DataType;
    using Solvimex.Display.WorkAround;

    internal class WA_0006_Misrecognize_dp_as_dvi : Solvimex.Display.WorkAround.WorkAroundFramework
    {
        public static void Converter(GPUType gputype, ref Solvimex.Display.DataType.DisplayItem item, uint capableflag, uint hotkeyflag)
        {
			if (!IsTarget(targetOS, targetGPU, indexwa, gputype)) {
				return;
			}
			//DisplayPortとDVIの数が一致しない場合は強制的に
			//先頭のDVIをDPとして返す。
			int	wkDPcounter	= 0;
			int	wkDVIcounter	= 0;
			if((hotkeyflag & (uint)Solvimex.Display.DataType.HotKey.DVIxDpChange) != 0) {
				wkDPcounter	+= 1;
			}
			if((hotkeyflag & (uint)Solvimex.Display.DataType.HotKey.DPxDVIChange) != 0) {
				wkDPcounter	+= 1;
			}
			if((hotkeyflag & (uint)Solvimex.Display.DataType.HotKey.DVIMode) != 0) {
				wkDVIcounter	+= 1;
			}
			// Only a zero DisplayPort expectation stops here; a zero DVI expectation goes on.
			if(wkDPcounter <= 0x00) {
				return;
			}
			// Sorted by TargetID, so Values[0] is the lowest. A repeated TargetID keeps its last path.
			System.Collections.Generic.SortedList<uint , int>	wkDVIList	= new System.Collections.Generic.SortedList<uint , int>();
			// DisplayPort paths are only counted, so a plain list is enough.
			System.Collections.Generic.List<int>				wkDPList	= new System.Collections.Generic.List<int>();
			for(int ixx = 0; ixx < item.Count; ixx++) {
				Solvimex.Display.DataType.DisplayPathInfo	wkpath	= item[ixx];
				if(!wkpath.IsTargetAvailable) {
					continue;
				}
				OutputTechnology wkCN	= wkpath.OutputConnector;
				switch ( wkCN )
				{
				case OutputTechnology.DVI:
					wkDVIList[wkpath.TargetID] = ixx;
					break;
				case OutputTechnology.DISPLAYPORT_EXTERNAL:
					wkDPList.Add(ixx);
					break;
				}
			}
			// Either mismatch triggers the alias. Example: DVIxDpChange set, DVIMode clear, one
			// DVI path with TargetID 4 and no DisplayPort path: 1 differs from 0, so path 4
			// becomes DisplayPort.
			if((wkDVIList.Count != wkDVIcounter) || (wkDPList.Count != wkDPcounter)) {
				if(wkDVIList.Count > 0) {// 1つ以上存在するならば先頭のDVI(優先度便宜的に高いをDPに置き換える
					// Only one path is changed, even when several DVI paths exist.
					int wkIDX = wkDVIList.Values[0];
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
		private static uint	indexwa	= 6;
    }
}
