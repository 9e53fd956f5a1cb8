/*
 * Chooses at most one HDMI path to alias as DVI and at most one DVI or HDMI path to alias as
 * external DisplayPort, based on which DVI-related hot keys are set. It returns at once unless
 * IsTarget accepts it and hotkeyflag holds DVIMode or DVIxDpChange. The first pass runs for
 * DVIMode without HDMIxDPChange and takes the first available HDMI path in item order. The second
 * pass runs for DVIxDpChange: it counts available DVI and HDMI paths and, when no available
 * external DisplayPort path exists, picks the lowest TargetID of one kind. A final loop sets the
 * aliases on every path whose TargetID matches.
 */
namespace Solvimex.Display.Control.CCD
{
    using Solvimex.Display.DataType;
    using Solvimex.Display.WorkAround;

    internal class WA_0003_Intel_Misrecognize_dp_as_dvi : Solvimex.Display.WorkAround.WorkAroundFramework
    {
        public static void Converter(GPUType gputype, ref Solvimex.Display.DataType.DisplayItem item, uint capableflag, uint hotkeyflag)
        {
			if (!IsTarget(targetOS, targetGPU, indexwa, gputype)) {
				return;
			}
			
			if((hotkeyflag & (uint)Solvimex.Display.DataType.HotKey.DVIMode) == 0x00
			&& (hotkeyflag & (uint)Solvimex.Display.DataType.HotKey.DVIxDpChange) == 0x00) {
				return;
			}
			//偶に DVI と DP が混じって検知される機種用 WA
			uint	wkHdmiTargetId		= 0xffffffff;
			uint	wkAtTargetId		= 0xffffffff;
			OutputTechnology	wkOutputTechnology	= OutputTechnology.Unknown;
			if((hotkeyflag & (uint)Solvimex.Display.DataType.HotKey.DVIMode) != 0) {
				if((hotkeyflag & (uint)Solvimex.Display.DataType.HotKey.HDMIxDPChange) == 0) {
					// The first available HDMI path in item order is taken, not the one with the
					// lowest TargetID.
					foreach(var wkpath in  item) {
						if((wkpath.IsTargetAvailable)
						&& (wkpath.OutputConnector == OutputTechnology.HDMI)) {
							wkHdmiTargetId	= wkpath.TargetID;
							break;
						}
					}
				}
			}
			if((hotkeyflag & (uint)Solvimex.Display.DataType.HotKey.DVIxDpChange) != 0x00) {
				bool	isExitsAT	= false;
				uint	minDvTargetId	= 0xffffffff;
				uint	minHdmiTargetId	= 0xffffffff;
				int	dviCounter = 0;
				int	hdmiCounter = 0;
				foreach(var wkpath in  item) {
					if((wkpath.IsTargetAvailable) && (wkpath.OutputConnector == OutputTechnology.DISPLAYPORT_EXTERNAL)) {
						isExitsAT	= true;
					}
					if((wkpath.IsTargetAvailable) && (wkpath.OutputConnector == OutputTechnology.DVI)) {
						dviCounter ++;
						if(minDvTargetId > wkpath.TargetID) {
							minDvTargetId = wkpath.TargetID;
						}
					}
					if((wkpath.IsTargetAvailable) && (wkpath.OutputConnector == OutputTechnology.HDMI)) {
						hdmiCounter ++;
						if(minHdmiTargetId > wkpath.TargetID) {
							minHdmiTargetId = wkpath.TargetID;
						}
					}
				}
				// Any available external DisplayPort path means no DisplayPort alias is chosen at
				// all.
				if(!isExitsAT) {
					bool	isCheckHdmi;
					// With exactly one DVI path, HDMI is considered only when DVIMode is set and
					// the first pass found no HDMI target; with zero or several DVI paths, HDMI is
					// considered only when DVIMode is clear.
					if(dviCounter == 1) {
						isCheckHdmi	= ((hotkeyflag & (uint)Solvimex.Display.DataType.HotKey.DVIMode) != 0)
									&& (wkHdmiTargetId == 0xffffffff);
					}
					else {
						isCheckHdmi	= ((hotkeyflag & (uint)Solvimex.Display.DataType.HotKey.DVIMode) == 0);
					}
					// Here the lowest DVI TargetID is used; with no DVI path it stays 0xffffffff
					// and nothing gets the DisplayPort alias.
					if(!isCheckHdmi) {
						wkAtTargetId	= minDvTargetId;
					}
					else if(wkOutputTechnology == OutputTechnology.Unknown) {
						// A single HDMI path is taken only if HDMIxDPChange is clear; with zero or
						// several, only if it is set. Example: DVIMode clear, two DVI paths, HDMI
						// TargetIDs 5 and 8, HDMIxDPChange set: isCheckHdmi is true and 5 is
						// chosen.
						if(hdmiCounter == 1) {
							if((hotkeyflag & (uint)Solvimex.Display.DataType.HotKey.HDMIxDPChange) == 0) {
								wkAtTargetId	= minHdmiTargetId;
							}
						}
						else {
							if((hotkeyflag & (uint)Solvimex.Display.DataType.HotKey.HDMIxDPChange) != 0) {
								wkAtTargetId	= minHdmiTargetId;
							}
						}
					}
				}
			}
			// The relabel loop runs for both flags: a path found by the DVIMode-only search is
			// relabelled even when DVIxDpChange is clear.
			if((wkHdmiTargetId != 0xffffffff)
			|| (wkAtTargetId != 0xffffffff)) {
				// Every path with a matching TargetID is aliased, not just the first; the
				// DisplayPort check runs second, so it wins on a path that matches both.
				for(int ix = 0; ix < item.Count; ix++) {
					if(item[ix].TargetID == wkHdmiTargetId) {
						item[ix].OutputConnectorAlias	= OutputTechnology.DVI;
						item[ix].IsUseOutputConnectorAlias	= true;
					}
					if(item[ix].TargetID == wkAtTargetId) {
						item[ix].OutputConnectorAlias	= OutputTechnology.DISPLAYPORT_EXTERNAL;
						item[ix].IsUseOutputConnectorAlias	= true;
					}
				}
			}
		}

		/// <summary>
		/// These three values are passed to IsTarget; this variant lists only Win7.
		/// </summary>
		private static GPUType	targetGPU	= GPUType.Intel;
		private static OSType	targetOS	= OSType.Win7;
		private static uint	indexwa	= 3;
    }
}
