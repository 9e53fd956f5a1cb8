/*
 * Limits a multi-monitor count to 2 on matching machines. GetSupportedMultiMonitorCount returns
 * basecount unchanged unless IsTarget accepts it, basecount is above 2, and fewer than two
 * available external DisplayPort paths exist. On the first call that passes these checks, it reads
 * the device ID of the first available internal path and caches in isTarget whether that ID is
 * listed. If it is listed, the method asks DisplayDeviceIntel.Instance for GetIsLCDeDP; a false
 * answer makes the count 2. Later calls reuse the cached flags instead of repeating the lookup.
 */
namespace Solvimex.Display.Control.CCD
{
    using System;
    using Solvimex.Display.DataType;
    using Solvimex.Display.WorkAround;

    //IntelIBの場合ののHALのバグ(返答不正)があるPCを識別
	internal class WA_ForIntelIB : Solvimex.Display.WorkAround.WorkAroundFramework
    {
        /// <summary>
        /// The result is always either basecount or 2, never more than basecount.
        /// </summary>
        public static int GetSupportedMultiMonitorCount(GPUType gputype ,Solvimex.Display.DataType.DisplayItem item, int basecount)
        {
			if (!IsTarget(targetOS, targetGPU, indexwa, gputype)) {
				//IntelDigital でないならば変更しない
				return basecount;
			}

			if(basecount <= 2) {//すでに接続されている表示デバイス数より2以下は処理の必要がないので返す
				return basecount;
			}

			int	wkEDP	= 0;
			//検出対象を外部コネクタから限定
			for(int ix = 0 ; ix < item.Count ; ix++) {
				if(item[ix].IsTargetAvailable && item[ix].OutputConnector == OutputTechnology.DISPLAYPORT_EXTERNAL) {
					wkEDP	+= 1;
				}
			}
			if(wkEDP >= 2) {
				return basecount;
			}

			// Cached branch: a non-target keeps basecount, and a target with isLCDeDP false gets
			// 2. Because basecount is above 2 here, nothing else can come out.
			if(!isFirstCall) {
				if(isTarget) {
					//3画面以上出力可能
					basecount	= isLCDeDP ? basecount : 2 ;
				}
				return basecount;
			}
			// Cleared before the lookup, so a failure in the device-ID search still counts as the
			// first call. Only a failure in the second block sets it back to true, which retries
			// on the next call.
			isFirstCall = false;
			System.Text.RegularExpressions.Regex	wkRegex	= null;
			try {
				wkRegex     = new System.Text.RegularExpressions.Regex(@"PCI#VEN_8086&DEV_([0-9A-Fa-f]{4})");
				uint[]	wkArray	= new uint[]{0x0156,//IntelIB
											 0x0166} //IntelIB
								;
				uint[]	wkArrayPID	= wkArray;
				// Only the first available INTERNAL path whose device path matches is examined;
				// the loop breaks after it whether or not its ID is listed.
				for(int ix = 0; ix < item.Count; ix++) {
					Solvimex.Display.DataType.DisplayPathInfo	wkx	= item[ix];
					if(!wkx.IsTargetAvailable) {
						continue;
					}
					if(wkx.OutputConnector != OutputTechnology.INTERNAL) {
						continue;
					}
					System.Text.RegularExpressions.Match	wkMatch	= wkRegex.Match(wkx.AdapterDevicePath);
					if(!wkMatch.Success) {
						continue;
					}
					if(wkMatch.Groups.Count	<= 1) {
						continue;
					}
					String	wkDEVICE	= wkMatch.Groups[1].Value;
					if(wkDEVICE == null || String.IsNullOrEmpty(wkDEVICE)) {
						continue;
					}
					uint	wkVAL	= UInt32.Parse(wkDEVICE, System.Globalization.NumberStyles.HexNumber);
					foreach(uint wkxx in wkArrayPID) {
						if(wkxx == wkVAL) {
							isTarget	= true;
							break;
						}
					}
					//WAターゲット判定済み
					break;
				}
				// A non-target returns here; with isFirstCall now false, every later call returns
				// basecount through the cached branch.
				if(!isTarget) {
					return basecount;
				}
			}
			catch(Exception) {
			}
			try {
				Solvimex.Display.Control.Intel.DisplayDeviceIntel	displayDeviceOperation	= Solvimex.Display.Control.Intel.DisplayDeviceIntel.Instance;
				if(displayDeviceOperation == null) {
					// Clearing isTarget makes later calls leave the count unchanged.
					isTarget	= false;
					return basecount;
				}
				isLCDeDP	= displayDeviceOperation.GetIsLCDeDP();
				if(!isLCDeDP) {
					// basecount is above 2 at this point, so this yields 2.
					basecount	= (basecount <= 2) ? basecount : 2;
				}
			}
			catch(Exception) {
				isFirstCall = true;
			}
			return basecount;
        }

		private static GPUType	targetGPU	= GPUType.Intel;
		private static OSType	targetOS	= OSType.Win7;
		private static uint	indexwa	= 6;
		/// <summary>
		/// Static state shared by all calls; isFirstCall, isTarget and isLCDeDP together hold the
		/// cached outcome of the first lookup.
		/// </summary>
		private static bool	isFirstCall	= true;
		private static bool	isTarget	= false;
		private static bool	isLCDeDP	= true;
    }
}
