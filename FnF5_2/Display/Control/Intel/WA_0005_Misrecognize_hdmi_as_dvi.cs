/*
 * Aliases every DVI path as HDMI when the number of HDMI paths disagrees with the HDMI hot keys.
 * wkHdmiCnt counts how many of HDMIxDPChange and DPxHDMIChange are set; with none set, nothing
 * happens. Paths are then counted by connector.
 */
namespace Solvimex.Display.Control.Intel
{
    using Solvimex.Display.DataType;
    using Solvimex.Display.WorkAround;

    internal class WA_0005_Misrecognize_hdmi_as_dvi : Solvimex.Display.WorkAround.WorkAroundFramework
    {
        public static void Converter(GPUType gputype, ref Solvimex.Display.DataType.DisplayItem item, uint capableflag, uint hotkeyflag)
        {
			if (!IsTarget(targetOS, targetGPU, indexwa, gputype)) {
				return;
			}
			//DVI と HDMI が HPDを利用するPCで、AT320 で遊んでると偶にPCがDVIをHDMIとして検知する場合があるので、
			//表示フレームWork枠が1以上で DVIとHDMIをStore上で入れ替えます。
			int	wkHdmiCnt	= 0;
			if((hotkeyflag & (uint)Solvimex.Display.DataType.HotKey.HDMIxDPChange) != 0) {
				wkHdmiCnt	+= 1;
			}
			if((hotkeyflag & (uint)Solvimex.Display.DataType.HotKey.DPxHDMIChange) != 0) {
				wkHdmiCnt	+= 1;
			}
			if(wkHdmiCnt <= 0x00) {
				return;
			}
			int	wkDVIcounter	= 0;
			int	wkHDMIcounter	= 0;
			int	ix;
			foreach(var wkxx in item) {
				switch (wkxx.OutputConnector)
				{
				case OutputTechnology.DVI:
					wkDVIcounter++;
					break;
				case OutputTechnology.HDMI:
					wkHDMIcounter++;
					break;
				}
			}
			// The alias step is skipped only when some DVI path exists and the HDMI count equals
			// wkHdmiCnt. Example: one flag set, one DVI path and no HDMI path: 0 differs from 1,
			// so the DVI path becomes HDMI.
			if(wkDVIcounter > 0) {
				if(wkHDMIcounter == wkHdmiCnt) {
					return;
				}
			}
			// Neither this loop nor the count checks IsTargetAvailable, so unavailable DVI paths
			// are aliased too.
			for(ix = 0; ix < item.Count; ix++) {
				if(item[ix].OutputConnector == OutputTechnology.DVI) {
					item[ix].OutputConnectorAlias	= OutputTechnology.HDMI;
					item[ix].IsUseOutputConnectorAlias	= true;
				}
			}
		}

		private static GPUType	targetGPU	= GPUType.Intel;
		private static OSType	targetOS	= OSType.XP | OSType.Vista | OSType.Win7;
		private static uint	indexwa	= 5;
    }
}
