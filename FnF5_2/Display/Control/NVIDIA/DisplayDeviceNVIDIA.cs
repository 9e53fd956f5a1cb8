/*
 * Adapts the generic DisplayDevice contract to NVIDIA adapters by overriding its platform-specific
 * Call* hooks. The constructor loads the driver library into hNvApi, and whether that load worked
 * becomes isSupported; the hooks that do real work check isSupported first. Setting the display
 * layout goes to SetDisplayAll or SetDisplayDeviceOnly, preferred modes and device names come from
 * parsed EDID bytes, and I2C, gamma, power-saving and primary-resolution hooks always report
 * NotSupport. Dispose frees the library handle before handing over to the base class.
 */
using System;
using System.Collections.Generic;
using Solvimex.Display.DataType;
using System.Collections;


namespace Solvimex.Display.Control.NVIDIA
{
    /// <summary>
    /// このクラスは DisplayDevice クラスを継承した NVIDIA 制御クラスです
    /// </summary>
    partial class DisplayDeviceNVIDIA : DisplayDevice
    {
        /// <summary>
        /// 各物理アダプタのハンドルを格納します
        /// </summary>
        private List<UInt32> ListGPUHandle;

        /// <summary>
        /// NVIDIA デバイスリソースつながっている GPU メーカーの EDID シグネチャです。
        /// 必ず小文字を記述してください。
        /// </summary>
        private const String NVSignature = "nv";

        /// <summary>
        /// DisplayDevice クラスを継承した NVISIA 制御クラスのインスタンスを初期化します。
        /// The adapter is supported only where the NVIDIA driver library is present.
        /// </summary>
        public DisplayDeviceNVIDIA()
        {
            // The handle list starts empty and is filled elsewhere; this constructor only
            // allocates it.
            ListGPUHandle = new List<UInt32>();
            gpuType = GPUType.nVIDIA;
            // NativeMethods.LoadLibrary returns IntPtr.Zero when the library cannot be loaded,
            // which is what the next line tests.
            hNvApi = NativeMethods.LoadLibrary(NvApiLibrary);
            // Every later override that checks isSupported relies on this single result, so a
            // machine without the library gets NotSupport from those hooks instead of an
            // exception.
            isSupported = (hNvApi != IntPtr.Zero);
        }


        #region PlatformApi 実装

        /// <summary>
        /// プラットフォーム固有の
        /// DisplayItem 内全てのデバイスに指定した内容を適用する。
        /// メインプロセスから呼び出される。
        /// </summary>
        /// <param name="item">適用するデバイスの配置情報、パターン</param>
        /// <param name="flag">処理フラグ</param>
        /// <returns>エラーコード</returns>
        protected internal override DisplayErrorCode CallSetCurrentDisplay(DisplayItem item, ref DisplayProcFlag flag)
        {
            // Without a loaded library neither setting routine can be reached, so the request is
            // rejected before any work starts.
            if (isSupported == false)
            {
                return DisplayErrorCode.NotSupport;
            }

            // Fail is only a starting value; both branches below overwrite it with the routine's
            // own result.
            DisplayErrorCode code = DisplayErrorCode.Fail;
            // Resolution is applied only when the item asks for source resolution and holds at
            // least one device; an empty item always takes the device-only path, even if it asks
            // for source resolution.
            if (item.IsSourceResolution && item.Count > 0)
			{
                // ターミナルモードでは必要に応じて解像度設定をおこなう
                code = SetDisplayAll(item, ref flag);
                // Only NotSupport triggers the fallback; any other failure from SetDisplayAll is
                // returned unchanged without trying the device-only path.
                if (code == DisplayErrorCode.NotSupport)
                {
                    // flag is passed by reference again, so the fallback starts from whatever
                    // SetDisplayAll left in it.
                    code = SetDisplayDeviceOnly(item, ref flag);
                }
			}
            else
			{
                // 解像度設定はしない
                code = SetDisplayDeviceOnly(item, ref flag);
				
			}

            return code;

        }

        /// <summary>
        /// プラットフォーム固有の
        /// Primaryモニタの解像度を変更する。
        /// メインプロセスからのみ呼び出される。
        /// </summary>
        /// <param name="item">適用するデバイスの配置情報、パターン</param>
        /// <returns>エラーコード</returns>
        protected override DisplayErrorCode CallSetPrimaryResolution(DisplayItem item)
        {
            //連携実績がないプラットフォームでは非サポート。
            DisplayErrorCode code = DisplayErrorCode.NotSupport;
            // Always NotSupport, whether or not the library loaded.
            return code;

        }

        /// <summary>
        /// プラットフォーム固有の
        /// EDIDから画面のPreferedModeを取得する。
        /// </summary>
        /// <param name="path">対象とする DisplayPathInfo</param>
        /// <param name="mode">物理ディスプレイとみなしたときのTargetModeInfo</param>
        /// <returns>エラーコード</returns>
        protected override DisplayErrorCode CallGetPreferredMode(DisplayPathInfo path, ref TargetModeInfo mode)
        {
            // EDID Bytes
            DisplayErrorCode ret = DisplayErrorCode.Fail;
            // The EDID bytes read for this path go straight into the parser, which fills mode and
            // reports whether it found a preferred mode.
            if (GetPreferedModeFromEDID(GetEDID(path), ref mode))
            {
                // Any false from the parser becomes Fail; the reason is not passed on to the
                // caller.
                ret = DisplayErrorCode.Success;
            }

            return ret;

        }

        /// <summary>
        /// プラットフォーム固有の
        /// DDCポートを介して、指定したアドレス、サブアドレス範囲から指定サイズを読み出す。。
        /// </summary>
        /// <param name="path">デバイス配置情報</param>
        /// <param name="address">7Bitアドレス</param>
        /// <param name="subaddress">8Bitのサブアドレス</param>
        /// <param name="buffer">バイトデータ</param>
        /// <returns>エラーコード</returns>
        protected override DisplayErrorCode CallReadI2C(DisplayPathInfo path, UInt32 address, UInt32 subaddress, ref List<Byte> buffer)
        {
            // DDC実装なし
            DisplayErrorCode executed = DisplayErrorCode.NotSupport;
            // The address, subaddress and buffer are ignored; buffer is returned exactly as passed
            // in.
            return executed;
        }

        /// <summary>
        /// プラットフォーム固有の
        /// DDCポートを介して、指定したアドレス、サブアドレス範囲にデータを書き出す。
        /// </summary>
        /// <param name="path">デバイス配置情報</param>
        /// <param name="address">7Bitアドレス</param>
        /// <param name="subaddress">8Bitのサブアドレス</param>
        /// <param name="buffer">バイトデータ</param>
        /// <returns>エラーコード</returns>
        protected override DisplayErrorCode CallWriteI2C(DisplayPathInfo path, UInt32 address, UInt32 subaddress, List<Byte> buffer)
        {
            // DDC実装なし
            DisplayErrorCode executed = DisplayErrorCode.NotSupport;
            // Nothing is written to the device; the arguments are not used.
            return executed;
        }

        /// <summary>
        /// プラットフォーム固有の
        /// 同時表示可能なディスプレイの数を返す。
        /// </summary>
        /// <param name="count">ディスプレイ数</param>
        /// <returns>エラーコード</returns>
        protected override DisplayErrorCode CallGetSupportedMultiMonitorsCount(ref int count)
        {
            // Success is assumed and replaced only when the library is missing.
            DisplayErrorCode code = DisplayErrorCode.Success;
            if (isSupported == false)
            {
                code = DisplayErrorCode.NotSupport;
            }
            else
            {
                // The count is fixed at two for every supported adapter. When the library is
                // missing, count keeps its incoming value.
                count = 2;
            }

            return code;

        }

        /// <summary>
        /// プラットフォーム固有の
        /// Gamma ランプをセットする
        /// </summary>
        /// <param name="path">デバイス配置情報</param>
        /// <returns>エラーコード</returns>
        protected override DisplayErrorCode CallSetGammaRamp(DisplayPathInfo path)
        {
            // ガンマーランプの実装なし
            DisplayErrorCode executed = DisplayErrorCode.NotSupport;
            // path is not read or changed.
            return executed;
        }

        /// <summary>
        /// プラットフォーム固有の
        /// Gamma ランプをデバイスから取得する
        /// </summary>
        /// <param name="path">デバイス配置情報</param>
        /// <returns>エラーコード</returns>
        protected override DisplayErrorCode CallGetGammaRamp(ref DisplayPathInfo path)
        {
            // ガンマーランプの実装なし
            DisplayErrorCode executed = DisplayErrorCode.NotSupport;
            // path is passed by reference but left as it was.
            return executed;
        }

        /// <summary>
        /// プラットフォーム固有の
        /// IsNativeAPIのサポート可否を返す
        /// </summary>
        /// <param name="isenable">true: 安定性、描画速度ともに申し分ないので利用推奨、false: 不安定な上、処理が重いので非推奨</param>
        /// <returns>エラーコード</returns>
        protected override DisplayErrorCode CallIsNeedNativeAPI(ref bool isenable)
        {
            // isenable keeps its incoming value because the method returns before touching it.
            DisplayErrorCode executed = DisplayErrorCode.NotSupport;
            return executed;
        }

        /// <summary>
        /// プラットフォーム固有の、
        /// DisplayPathInfo 同士のソートの比較に使がするIComparerを返す。
        /// </summary>
        /// <param name="comparer">IComparer を実装したクラスのインスタンス</param>
        /// <returns>エラーコード</returns>
        protected override DisplayErrorCode CallGetComparerForIndexing(ref IComparer<DisplayPathInfo> comparer)
        {
            DisplayErrorCode code = DisplayErrorCode.Success;
            // Same guard as the display-count hook: without the library the caller's comparer
            // stays as passed in.
            if( isSupported == false)
            {
                code = DisplayErrorCode.NotSupport;
            }
            else
            {
                // Indexing sorts DisplayPathInfo entries with DisplayPathInfoComparer, built with
                // the flag false.
                comparer = new DisplayPathInfoComparer(false);
            }

            return code;
        }

        /// <summary>
        /// プラットフォーム固有の、
        /// クローン表示用の DisplayPathInfo 同士のソートの比較に使がするIComparerを返す。
        /// </summary>
        /// <param name="comparer">IComparer を実装したクラスのインスタンス</param>
        /// <returns>エラーコード</returns>
        protected override DisplayErrorCode CallGetComparerForClone(ref IComparer<DisplayPathInfo> comparer)
        {
            // Works like the indexing comparer hook, but for clone-mode ordering.
            DisplayErrorCode code = DisplayErrorCode.Success;
            if (isSupported == false)
            {
                code = DisplayErrorCode.NotSupport;
            }
            else
            {
                // The clone-specific comparer is also built with the flag false; when unsupported,
                // the caller's comparer is not replaced.
                comparer = new DisplayPathInfoComparerForClone(false);
            }

            return code;
        }

        //----- 省エネ制御 -----//

        /// <summary>
        /// プラットフォーム固有の
        /// DisplayPathInfo の省エネ機能の動作状況を取得する。
        /// </summary>
        /// <param name="path">デバイス配置情報</param>
        /// <param name="capable">サポートしている省エネ機能</param>
        /// <param name="current">現在動作している省エネ機能</param> 
        /// <returns>エラーコード</returns>
        protected override DisplayErrorCode CallGetMonitorPowerState(DisplayPathInfo path, ref PowerState capable, ref PowerState current)
        {
            // NVIDIA には省エネ制御機能は無いのでサポート対象外
            DisplayErrorCode executed = DisplayErrorCode.NotSupport;
            // capable and current are left unchanged because the method returns before touching
            // them.
            return executed;
        }

        /// <summary>
        /// プラットフォーム固有の
        /// DisplayPathInfo の省エネ機能を変更する。
        /// </summary>
        /// <param name="path">デバイス配置情報</param>
        /// <param name="state">要求する省エネ機能</param> 
        /// <returns>エラーコード</returns>
        protected override DisplayErrorCode CallSetMonitorPowerState(DisplayPathInfo path, PowerState state)
        {
            // NVIDIA には省エネ制御機能は無いのでサポート対象外
            DisplayErrorCode executed = DisplayErrorCode.NotSupport;
            // The requested state is ignored and the monitor is not changed.
            return executed;
        }

        /// <summary>
        /// プラットフォーム固有の
        /// デバイスが省エネ機能をサポートしているかチェックする。
        /// プロセス起動時の初回のみ比較的重い処理になることがあります。
        /// </summary>
        /// <param name="support">サポートされている機能</param>
        /// <returns>エラーコード</returns>
        protected override DisplayErrorCode CallGetSupportedPowerControlFunction(ref PowerControlFunction support)
        {
            // NVIDIA には省エネ制御機能は無いのでサポート対象外
            DisplayErrorCode executed = DisplayErrorCode.NotSupport;
            // support keeps its incoming value.
            return executed;
        }

        #endregion

		#region フィールド内クラスメソッド

        /// <summary>
        /// マネージドリソースを解放します。
        /// </summary>
        private void ReleaseManagedResources()
        {
            // The zero check together with the reset below lets this method run more than once
            // without freeing the same handle twice.
            if (hNvApi != IntPtr.Zero)
            {
                NativeMethods.FreeLibrary(hNvApi);
                // Clearing the handle also marks it as released for any later check against
                // IntPtr.Zero.
                hNvApi = IntPtr.Zero;
            }
        }

        /// <summary>
        /// 制御APIによって取得できるコネクタタイプを、
        /// DisplayItem の制限を踏まえて一般化された OutputTechnology にコンバートする。
        /// </summary>
        /// <param name="uDevType"></param>
        /// <returns></returns>
        private OutputTechnology ConvDevTypeToGeneric(UInt32 uDevType)
        {
            // Maps the connector-type codes listed here to the coarser OutputTechnology values
            // that DisplayItem uses. Several analog codes share one result; for example 20 and 23
            // both give SVIDEO.
            switch (uDevType)
            {
                case 0:                                             // D2D_HD15
                    return OutputTechnology.HD15;
                case 16:                                            // D2D_COMPOSITE
                case 17:                                            // D2D_SVIDEO
                case 19:                                            // D2D_COMPONENT_SCART
                case 20:                                            // D2D_COMPONENT_SDTV
                case 22:                                            // D2D_COMPONENT_HDTV
                case 23:                                            // D2D_COMPONENT_1080P
                    return OutputTechnology.SVIDEO;
                case 49:                                            // D2D_DVI_3
                    return OutputTechnology.DVI;
                case 64:                                            // D2D_INTERNAL_LCD
                    return OutputTechnology.INTERNAL;
                case 70:                                            // D2D_DISPLAYPORT_EXTERNAL
                    return OutputTechnology.DISPLAYPORT_EXTERNAL;
                case 71:                                            // D2D_DISPLAYPORT_EMBEDDED
                    return OutputTechnology.DISPLAYPORT_EMBEDDED;
                case 97:                                            // D2D_HDMI_3
                    return OutputTechnology.HDMI;
                // Any code not listed, including other DVI or HDMI variants, becomes Unknown
                // rather than raising an error.
                default:
                    return OutputTechnology.Unknown;
            }
        }

        /// <summary>
        /// 指定した DisplayPathInfo から
        /// TargetDeviceName を取得します。
        /// </summary>
        /// <param name="path"></param>
        /// <param name="tdn"></param>
        /// <returns></returns>
        private bool GetTargetDeviceName(DisplayPathInfo path, ref TargetDeviceName tdn)
        {
            // Starts with an empty buffer so the EDID hook has a list to fill through ref.
            List<Byte> EDID = new List<Byte>();
            bool ret = false;
            // Any exception from reading or parsing is swallowed, so callers only ever see true or
            // false.
            try
            {
                // The name is parsed only when the EDID read succeeds; otherwise ret stays false
                // and tdn is not passed to the parser.
                if (this.CallGetEDID(path, ref EDID) == DisplayErrorCode.Success)
                {
                    // The list is copied to an array because ParseEDID takes Byte[].
                    ret = DisplayDevice.ParseEDID(EDID.ToArray(), ref tdn);
                }
            }
            catch (Exception)
            {
            }

            // true only when both the EDID read and the parse succeed.
            return ret;
        }
        
        #endregion
        #region リソース管理
        /// <summary>
        /// リソースの解放を実質的におこないます
        /// </summary>
        /// <param name="disposing">true の場合はマネージドとアンマネージド双方のリソースを解放します。
        /// false の場合はアンマネージドのリソースだけを解放します</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing == true)
            {
                // The try/finally makes sure the base class still releases its resources even if
                // freeing the library throws.
                try
                {
                    ReleaseManagedResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // When called from a finalizer, only the base class cleanup runs; the library
                // handle is not touched on this path.
                base.Dispose(false);
            }
        }

        #endregion
    }
}
