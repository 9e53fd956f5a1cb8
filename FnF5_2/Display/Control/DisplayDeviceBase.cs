/*
 * Defines the common base for the display back ends and joins them into a chain of responsibility.
 * Each public IDisplayDevice method calls a private ChainXxx method. That method runs the abstract
 * or virtual CallXxx hook on this instance and passes the request to nextInstance when the hook
 * returns NotSupport or RequireNext. The static CreateInstance factories probe each back end, link
 * only the supported ones and return the head of the chain. Between SetTransaction(Start) and
 * SetTransaction(Stop), every link keeps its own copy of the all-paths and current-display
 * results. ChainGetAllDisplayPaths and ChainGetCurrentDisplay read that copy instead of calling
 * the driver. The base also has shared helpers: EDID preferred-mode parsing, topology calculation,
 * resolution rounding and registry EDID lookup.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using Solvimex.Display.DataType;
using Solvimex.Display.Control.Intel;
using Solvimex.Display.Control.NVIDIA;
using Solvimex.Display.Control.AMD;
using Solvimex.Display.WorkAround;

namespace Solvimex.Display.Control
{
	/// <summary>
	/// IDisplayDeviceの実装を行う、ベース・クラスです。
	/// </summary>
	internal abstract partial class DisplayDeviceBase : IDisplayDevice
	{
		//----------------------------------
		// for Cache
		//
		// 仕様：SetTransaction(Start)が呼ばれたら、cachedAllDisplayItem、
		// cachedCurDisplayItemを保持し、SetTransaction(Stop)が呼ばれたら廃棄する
		//----------------------------------
		private Display.DataType.DisplayItem cachedAllDisplayItem;                  // キャッシュ目的のローカル変数
		private Display.DataType.DisplayItem cachedCurDisplayItem;                  // キャッシュ目的のローカル変数
		private DisplayProcFlag              cachedCurFlag;                         // キャッシュ目的のローカル変数
		/// <summary>
		/// True only while this link holds a complete cache; it is set when a Start transaction has
		/// read both the all-paths and the current-display results, and cleared again by Stop.
		/// </summary>
		private bool                         iscachedReady;                         // キャッシュ目的のローカル変数

		/// <summary>
		/// Next link of the chain; null marks the tail, where a NotSupport or RequireNext result is
		/// returned to the caller unchanged.
		/// </summary>
		protected DisplayDeviceBase nextInstance;
		protected bool isSupported;
		/// <summary>
		/// Records the last mode passed to SetTransaction on this instance; RefreshTransaction
		/// reads it, and it is set only on the instance SetTransaction was called on, not on the
		/// links further down.
		/// </summary>
		protected TransactionMode nowTransactionMode;
		protected GPUType gpuType;
		/// <summary>
		/// Backing flag for IsUseGenerator and the UseGenerator property; the constructor sets it
		/// to false.
		/// </summary>
		private bool dmc;
		/// <summary>
		/// Bit set of the back ends linked by a factory; only the head instance receives it, other
		/// links keep the Unknown value from the constructor.
		/// </summary>
		protected GPUType useGPUType;
		protected int MaxMultiMonitor;
		/// <summary>
		/// Filled once per instance in the constructor from a BIOSHandler query.
		/// </summary>
		protected bool isSupportGetDigitalDisplayPortInfo;

		/// <summary>
		/// nextInstanceに新しいチェイン・オブジェクトを設定する。
		/// </summary>
		/// <param name="i">新しいチェイン・オブジェクト</param>
		/// <returns>継続する為のインスタンスへの参照</returns>
		private DisplayDeviceBase SetNextInstance(DisplayDeviceBase i)
		{
			// Returns this instance so that links can be set in a single expression.
			this.nextInstance = i;
			return (DisplayDeviceBase)this;
		}

		//----------------------------------
		//	IDisplayDevice メンバ
		//----------------------------------

		/// <summary>
		/// 表示切替え、解像度変更を行う。
		/// </summary>
		/// <param name="item">切り替えまたは解像度の変更対象となるディスプレイ・アイテムへの参照。</param>
		/// <returns>Display.Control.IDisplayDevice.SetDisplay()を参照ください。</returns>
		public virtual DisplayErrorCode SetCurrentDisplay(Display.DataType.DisplayItem item)
		{
			// tmp_item is the layout actually applied; it stays the caller's item unless the
			// Swap12-over-Extend case below replaces it.
			Display.DataType.DisplayItem tmp_item = item, store_item = null;
			DisplayProcFlag store_flag = DisplayProcFlag.None;

			store_item = new DisplayItem();
			if ((item.TopologyId == Topology.Swap12) &&
				(this.ChainGetCurrentDisplay(ref store_item, ref store_flag) == DisplayErrorCode.Success) &&
				(store_item.TopologyId == Topology.Extend))
			{
				//CCDやAMDでは、Hot Keyによる表示切替え時、Cloneなると、Primary/Secondary
				//が、「解像度変更時」/「切替え時」で異なる。また、前者の場合、ExtendがTopology.
				//Swap12で来るので、ここで逆に扱う
				SwapDisplayPathInfo(ref store_item);
				// The current Extend layout, with its first two paths exchanged by
				// SwapDisplayPathInfo, replaces the incoming Swap12 item; the current display is
				// only read when the request is Swap12, because && short-circuits.
				tmp_item = store_item;
			}
			// The ImgSync clone topologies end here with Success; no link of the chain is called
			// for them.
			switch (tmp_item.TopologyId)
			{
				case Topology.ImgSync_CloneScale:
				case Topology.ImgSync_CloneNoScale:
					//ここでは処理しない。
					return DisplayErrorCode.Success;
				default:
					//CEC_Procによって内部CECが接続状態でなければ、外部CECを
					//手当する。
					CEC_Proc(tmp_item);
					break;
			}
			// Each call starts with an empty flag, which the links may update as the request
			// travels down the chain.
			DisplayProcFlag flag = 0;
			return this.ChainSetCurrentDisplay(tmp_item, ref flag);
		}
	
		/// <summary>
		/// 表示切替え、解像度変更を行う
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public virtual DisplayErrorCode SetCurrentDisplayTest(Display.DataType.DisplayItem item)
		{
			// Follows the same Swap12 and ImgSync handling as SetCurrentDisplay but skips CEC_Proc
			// and routes to the CallSetCurrentDisplayTest hooks instead.
			Display.DataType.DisplayItem tmp_item = item, store_item = null;
			DisplayProcFlag store_flag = DisplayProcFlag.None;

			store_item = new DisplayItem();
			if ((item.TopologyId == Topology.Swap12) &&
				(this.ChainGetCurrentDisplay(ref store_item, ref store_flag) == DisplayErrorCode.Success) &&
				(store_item.TopologyId == Topology.Extend))
			{
				// CCDやAMDでは、Hot Keyによる表示切替え時、Cloneなると、Primary/Secondary
				// が、「解像度変更時」/「切替え時」で異なる
				// また、前者の場合、ExtendがTopology.Swap12で来るので、ここで逆に扱う
				SwapDisplayPathInfo(ref store_item);
				tmp_item = store_item;
			}

			switch (tmp_item.TopologyId)
			{
				case Topology.ImgSync_CloneScale:
				case Topology.ImgSync_CloneNoScale:
					//ここでは処理しない。
					return DisplayErrorCode.Success;
				default:
					break;
			}

			DisplayProcFlag flag = 0;
			return this.ChainSetCurrentDisplayTest(tmp_item, ref flag);
		}

		/// <summary>
		/// プライマリの解像度を設定する。
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public virtual DisplayErrorCode SetPrimaryResolution(Display.DataType.DisplayItem item)
		{
			// Returns the result of the first link that gives neither NotSupport nor RequireNext,
			// or the tail's result.
			return this.ChainSetPrimaryResolution(item);
		}

		/// <summary>
		/// 解像度、リフレッシュ・レートの変更を行う
		/// </summary>
		/// <param name="item">Display.DataType.DisplayItem</param>
		/// <returns>Display.Control.IDisplayDevice.SetDisplay()を参照ください。</returns>
		public virtual DisplayErrorCode SetResolution(Display.DataType.DisplayItem item)
		{
			return this.ChainSetResolution(item);
		}

		/// <summary>
		/// 現在使用している、ディスプレイ・アイテムを取得する
		/// </summary>
		/// <returns>Display.DataType.DisplayItem</returns>
		public virtual Display.DataType.DisplayItem GetCurrentDisplay()
		{
			// The error code from the chain is dropped, so on failure the caller gets whatever the
			// links left in the new, initially empty item.
			Display.DataType.DisplayItem item = null;
			item = new DisplayItem();
			DisplayProcFlag flag = DisplayProcFlag.None;
			this.ChainGetCurrentDisplay(ref item,ref flag);
			return item;
		}

		/// <summary>
		/// ディスプレイとビデオの接続が可能な物理パスをすべて返す
		/// </summary>
		/// <returns>Display.DataType.DisplayItem</returns>
		public virtual Display.DataType.DisplayItem GetAllDisplayPaths()
		{
			// Paths are collected through the cache-aware chain, then ordered with the indexing
			// comparer, which falls back to DisplayPathInfoComparer when no link supplies one.
			Display.DataType.DisplayItem item = null;
			item = new DisplayItem();
			this.ChainGetAllDisplayPaths(ref item);
			item.Sort(GetComparerForIndexing());


			//OSが管理している仮想デバイス情報をDisplayItemに保存する
			Display.DataType.DisplayItem loaded_item;
			loaded_item = new DisplayItem();
			DisplayProcFlag flag = DisplayProcFlag.None;
			this.ChainGetCurrentDisplay(ref loaded_item, ref flag);
			
			// Matches every active path to the physical paths by adapter device path and target
			// ID; paths with no active match keep the SourceID the chain reported.
			foreach(DisplayPathInfo dpi in loaded_item){
				
				for(int i=0; i<item.Count; i++){
			
					//Adapter名とtarget名が等しい時
					if( dpi.AdapterDevicePath == item[i].AdapterDevicePath && dpi.TargetID == item[i].TargetID){
						// If several entries share the same adapter and target, each of them
						// receives the SourceID.
						item[i].SourceID = dpi.SourceID; //仮想デバイス情報をDisplayItemに保存する
					}
					
				}
			}

			
			return item;
		}

		/// <summary>
		/// 利用可能なディスプレイのキーをすべて返す
		/// </summary>
		/// <returns>ディスプレイのキーの配列</returns>
		public virtual string[] GetAvailableDisplays(QueryMultiPath queryMultiPath)
		{
			// Links that run add keys to the same list, so the array holds what they appended; it
			// is empty if none did.
			List<string> keys = null;
			keys = new List<string>();
			this.ChainGetAvailableDisplays(queryMultiPath, ref keys);
			return keys.ToArray();
		}

		/// <summary>
		/// 指定ディスプレイから、表示対応ビデオ情報であるEDIDを取得する
		/// </summary>
		/// <param name="path">Display.DataType.DisplayPathInfo</param>
		/// <returns>EDID情報</returns>
		public virtual byte[] GetEDID(DisplayPathInfo path)
		{
			// Returns an empty array when no link fills the list; the chain's error code is not
			// passed on.
			List<byte> edid = null;
			edid = new List<byte>();
			this.ChainGetEDID(path, ref edid);
			return edid.ToArray();
		}

        /// <summary>
        /// DVIなど、GetEDIDでとれないモニタもあるので、バックドアでハードからとってくるようにする
        /// </summary>
        /// <param name="path">メソッドに渡す引数の値</param>
		public virtual byte[] GetEDIDbyI2C(DisplayPathInfo path)
        {
			List<byte> edid = null;
			edid = new List<byte>();
            // Uses the I2C chain directly rather than the EDID hooks, asking for 128 bytes from
            // address 0xA1 starting at subaddress 0.
            this.ChainReadI2C(path, 0xA1, 0, 128, ref edid);
			return edid.ToArray();
        }

		/// <summary>
		/// 指定ディスプレイから、Preferred Mode(ディスプレイが推奨する最も適したモード)
		/// 情報を取得する
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public virtual TargetModeInfo GetPreferredMode(DisplayPathInfo path)
		{
			// The mode starts as a fresh TargetModeInfo, so a path no link can answer yields its
			// default values.
			TargetModeInfo mode = null;
			mode = new TargetModeInfo();
			this.ChainGetPreferredMode(path, ref mode);
			return mode;
		}

		/// <summary>
		/// 指定ディスプレイのガンマランプを設定する
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public virtual DisplayErrorCode SetGammaRamp(DisplayPathInfo path)
		{
			return this.ChainSetGammaRamp(path);
		}

		/// <summary>
		/// 指定ディスプレイのガンマランプ値を得る
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public virtual DisplayErrorCode GetGammaRamp(ref Display.DataType.DisplayPathInfo path)
		{
			return this.ChainGetGammaRamp(ref path);
		}

		/// <summary>
		/// IsSupport stays false unless a link writes true through the ref argument.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool IsSupportedGammaRamp3D()
		{
			bool IsSupport = false;
			this.ChainIsSupportedGammaRamp3D(ref IsSupport);
			return IsSupport;
		}

		public virtual DisplayErrorCode SetGammaRamp3D(DisplayPathInfo path)
		{
			return this.ChainSetGammaRamp3D(path);
		}
		public virtual DisplayErrorCode GetGammaRamp3D(ref Display.DataType.DisplayPathInfo path)
		{
			return this.ChainGetGammaRamp3D(ref path);
		}

		public virtual DisplayErrorCode SetColor(DisplayPathInfo path)
		{
			return this.ChainSetColor(path);
		}
		public virtual DisplayErrorCode GetColor(ref Display.DataType.DisplayPathInfo path)
		{
			return this.ChainGetColor(ref path);
		}

		#region CallXxx

		/// <summary>
		/// CallXxxは、派生したクラス側がオーバーライド必須の関数。
		/// </summary>
		/// <param name="item"></param>
		/// <param name="flag"></param>
		/// <returns></returns>
		protected abstract DisplayErrorCode CallSetCurrentDisplay(DisplayItem item, ref DisplayProcFlag flag);
		protected abstract DisplayErrorCode CallSetCurrentDisplayTest(DisplayItem item, ref DisplayProcFlag flag);
		protected abstract DisplayErrorCode CallSetPrimaryResolution(DisplayItem item);
		/// <summary>
		/// Unlike most hooks this one is not abstract; the NotSupport default makes a link that
		/// does not override it pass the request to the next link.
		/// </summary>
		protected virtual DisplayErrorCode CallSetResolution(DisplayItem item) { return DisplayErrorCode.NotSupport; }

		protected abstract DisplayErrorCode CallGetCurrentDisplay(ref DisplayItem item, ref DisplayProcFlag flag);
		protected abstract DisplayErrorCode CallGetAllDisplayPaths(ref DisplayItem item);
		protected abstract DisplayErrorCode CallGetAvailableDisplays(QueryMultiPath queryMultiPath, ref List<string> keys);
		protected abstract DisplayErrorCode CallGetEDID(DisplayPathInfo path, ref List<byte> edid);

		/// <summary>
		/// 指定ディスプレイのPreferred Modeを取得する
		/// </summary>
		/// <param name="path"></param>
		/// <param name="mode"></param>
		/// <returns></returns>
		protected abstract DisplayErrorCode CallGetPreferredMode(DisplayPathInfo path, ref TargetModeInfo mode);
		
		
		/// <summary>
		/// 指定アドレスからデータを読み込む
		/// </summary>
		/// <param name="path"></param>
		/// <param name="address"></param>
		/// <param name="subaddress"></param>
		/// <param name="length"></param>
		/// <returns></returns>
		protected virtual byte[] ReadI2C(DisplayPathInfo path, UInt32 address, UInt32 subaddress, int length)
		{
			// Returns only the bytes the chain appended; a failed read gives an empty or partial
			// array, since the error code is discarded.
			List<byte> buffer = null;
			buffer = new List<byte>();
			this.ChainReadI2C(path, address, subaddress, length, ref buffer);
			return buffer.ToArray();
		}
		/// <summary>
		/// 指定アドレスにデータを書き込む
		/// </summary>
		/// <param name="path"></param>
		/// <param name="address"></param>
		/// <param name="subaddress"></param>
		/// <param name="buffer"></param>
		/// <returns></returns>
		protected virtual DisplayErrorCode WriteI2C(DisplayPathInfo path, UInt32 address, UInt32 subaddress, Byte[] buffer)
		{
			// The array is copied into a List for the chain hooks; a null buffer makes the List
			// constructor throw ArgumentNullException.
			List<byte> _buffer = new List<byte>(buffer);
			return this.ChainWriteI2C(path, address, subaddress, _buffer);
		}
		protected abstract DisplayErrorCode CallReadI2C(DisplayPathInfo path, UInt32 address, UInt32 subaddress, int length, ref List<byte> buffer);
		protected abstract DisplayErrorCode CallWriteI2C(DisplayPathInfo path, UInt32 address, UInt32 subaddress, List<byte> buffer);

		/// <summary>
		/// AUX reads follow the same pattern as ReadI2C: the chain fills a list and the error code
		/// is discarded.
		/// </summary>
		protected virtual byte[] ReadAUX(DisplayPathInfo path, UInt32 address, int length, AUXOpType optype)
		{
			List<byte> buffer = null;
			buffer = new List<byte>();
			this.ChainReadAUX(path, address, length, ref buffer, optype);
			return buffer.ToArray();
		}
		/// <summary>
		/// As with WriteI2C, the byte array is copied into a List before the chain runs.
		/// </summary>
		protected virtual DisplayErrorCode WriteAUX(DisplayPathInfo path, UInt32 address, Byte[] buffer, AUXOpType optype)
		{
			List<byte> _buffer = new List<byte>(buffer);
			return this.ChainWriteAUX(path, address, _buffer, optype);
		}
		protected abstract DisplayErrorCode CallReadAUX(DisplayPathInfo path, UInt32 address, int length, ref List<byte> buffer, AUXOpType optype);
		protected abstract DisplayErrorCode CallWriteAUX(DisplayPathInfo path, UInt32 address, List<byte> buffer, AUXOpType optype);

		protected abstract DisplayErrorCode CallSetGammaRamp(DisplayPathInfo path);
		protected abstract DisplayErrorCode CallGetGammaRamp(ref DisplayPathInfo path);

		protected abstract DisplayErrorCode CallIsSupportedGammaRamp3D(ref bool issupported);
		protected abstract DisplayErrorCode CallSetGammaRamp3D(DisplayPathInfo path);
		protected abstract DisplayErrorCode CallGetGammaRamp3D(ref DisplayPathInfo path);

		protected abstract DisplayErrorCode CallSetColor(DisplayPathInfo path);
		protected abstract DisplayErrorCode CallGetColor(ref DisplayPathInfo path);

		protected abstract DisplayErrorCode CallGetSupportedMultiMonitorsCount(ref int count);
		protected abstract DisplayErrorCode CallGetSupportedCloneMonitorsCount(ref int count);

		protected abstract DisplayErrorCode CallIsNeedNativeAPI(ref bool isenable);
		protected abstract DisplayErrorCode CallGetComparerForIndexing(ref IComparer<DisplayPathInfo> comparer);
		protected abstract DisplayErrorCode CallGetComparerForClone(ref IComparer<DisplayPathInfo> comparer);
        
        protected abstract DisplayErrorCode CallGetMonitorPowerState(DisplayPathInfo path, ref PowerState capable, ref PowerState current);
        protected abstract DisplayErrorCode CallSetMonitorPowerState(DisplayPathInfo path, PowerState state);
        protected abstract DisplayErrorCode CallGetSupportedPowerControlFunction(ref PowerControlFunction support);

        /// <summary>
		/// MakeAdapterDevicePath()とGetAdapterDevicePath()は、CCDと
		/// その派生クラスとなるGPUの実装によって異なる為、MakeAdapterDevicePathと
		/// は、これを継承しているクラスに宣言されているが、互換を考慮して
		/// ここに実装を持ってきた。
		/// </summary>
		/// <param name="i"></param>
		/// <returns></returns>
		protected string MakeAdapterDevicePath(int i, string signature)
		{
			// Builds the device path by appending the decimal index to the signature, e.g.
			// signature "X" and 3 give "X3"; GetAdapterDevicePath reverses this.
			int ii = i;
			return signature + ii.ToString();
		}
		/// <summary>
		/// MakeAdapterDevicePath()とGetAdapterDevicePath()は、CCDと
		/// その派生クラスとなるGPUの実装によって異なる為、GetAdapterDevicePath(string b)
		/// とは、これを継承しているクラスに宣言されているが、互換を考慮して
		/// ここに実装を持ってきた。
		/// </summary>
		/// <param name="i"></param>
		/// <returns></returns>
		protected int GetAdapterDevicePath(string path, string signature)
		{
			// -1 means no index: it is returned when the signature prefix is missing or the rest
			// is not a number, e.g. "X3" gives 3 but "X3a" and "Y3" give -1 for signature "X".
			int i = -1;

			if (path.StartsWith(signature))
			{
				string _path = path.Remove(0, signature.Length);
				try
				{
					// Only FormatException is caught; a number too large for Int32 raises
					// OverflowException, which leaves this method.
					i = Int32.Parse(_path);
				}
				catch (FormatException)
				{
					i = -1;
				}
			}

			return i;
		}

		/// <summary>
		/// 先頭2つのディスプレイ・パスのPrimary/Secondaryを入れ替える
		/// </summary>
		/// <param name="item"></param>
		protected void SwapDisplayPathInfo(ref DisplayItem item)
		{
			// With fewer than two paths the item is left untouched.
			if (item.Count >= 2)
			{
				DisplayPathInfo primary, secondary;

				// If the second path already sits at the origin, the order is kept and only the
				// positions below are rewritten, and the item is marked as carrying source
				// resolutions.
				if (item[1].SourceMode.Position.X == 0 && item[1].SourceMode.Position.Y == 0)
				{
					primary = item[0];
					secondary = item[1];
					item.IsSourceResolution = true;
				}
				else
				{
					// Example: item[0] 1920x1080 at (0,0) and item[1] 1280x1024 at (1920,0) take
					// this branch; the 1280x1024 path becomes item[0] at (0,0) and the 1920x1080
					// path becomes item[1] at (1280,0).
					primary = item[1];
					secondary = item[0];
					// Exchanging SourceIDs as the paths change places leaves each index with the
					// SourceID it had before, so only the path data moves.
					uint sourceId = primary.SourceID;
					primary.SourceID = secondary.SourceID;
					secondary.SourceID = sourceId;
					item.IsSourceResolution = false;
				}

				// The primary is forced to (0,0) and the secondary is placed on the x axis right of
				// it. Width, height and pixel format are kept.
				primary.SourceMode = new SourceModeInfo(primary.SourceMode.Width, primary.SourceMode.Height, primary.SourceMode.PixelFormat, new PointL(0, 0));
				// The secondary's x offset is the primary's width, so the two desktops touch edge
				// to edge with no gap.
				secondary.SourceMode = new SourceModeInfo(secondary.SourceMode.Width, secondary.SourceMode.Height, secondary.SourceMode.PixelFormat, new PointL((int)primary.SourceMode.Width, 0));
				item[0] = primary;
				item[1] = secondary;
			}
		}

		#endregion

		#region ChainXxx

		//
		// 以降はDisplayDeviceBaseが持っている実行モデルの実装
		//
		
		//----------------------------------
		// Action member
		//
		//
		//----------------------------------
		private DisplayErrorCode ChainSetCurrentDisplay(DisplayItem item, ref DisplayProcFlag flag)
		{
			// Every ChainXxx below uses this pattern: ask this link's hook, and on NotSupport or
			// RequireNext recurse into nextInstance; any other code, success or failure, stops the
			// walk and is returned.
			DisplayErrorCode err;

			err = CallSetCurrentDisplay(item, ref flag);
			if (err == DisplayErrorCode.NotSupport || err == DisplayErrorCode.RequireNext)
			{
				DisplayDeviceBase tmp = (DisplayDeviceBase)this.nextInstance;
				if (tmp != null)
					err = tmp.ChainSetCurrentDisplay(item, ref flag);
			}
			return err;
		}

		private DisplayErrorCode ChainSetCurrentDisplayTest(DisplayItem item, ref DisplayProcFlag flag)
		{
			DisplayErrorCode err;

			err = CallSetCurrentDisplayTest(item, ref flag);
			if (err == DisplayErrorCode.NotSupport || err == DisplayErrorCode.RequireNext)
			{
				DisplayDeviceBase tmp = (DisplayDeviceBase)this.nextInstance;
				if (tmp != null)
					err = tmp.ChainSetCurrentDisplayTest(item, ref flag);
			}
			return err;
		}

		private DisplayErrorCode ChainSetPrimaryResolution(DisplayItem item)
		{
			DisplayErrorCode err;

			err = CallSetPrimaryResolution(item);
			if (err == DisplayErrorCode.NotSupport || err == DisplayErrorCode.RequireNext)
			{
				DisplayDeviceBase tmp = (DisplayDeviceBase)this.nextInstance;
				if (tmp != null)
					err = tmp.ChainSetPrimaryResolution(item);
			}
			return err;
		}

		private DisplayErrorCode ChainSetResolution(DisplayItem item)
		{
			DisplayErrorCode err;

			err = CallSetResolution(item);
			if (err == DisplayErrorCode.NotSupport || err == DisplayErrorCode.RequireNext)
			{
				DisplayDeviceBase tmp = (DisplayDeviceBase)this.nextInstance;
				if (tmp != null)
					err = tmp.ChainSetResolution(item);
			}
			return err;
		}

		//----------------------------------
		// refer member
		//
		//
		//----------------------------------
		private DisplayErrorCode ChainGetCurrentDisplay(ref DisplayItem item, ref DisplayProcFlag flag)
		{
			DisplayErrorCode err;

			// Goes through the cache first; a link with a ready cache answers Success at once and
			// later links are not consulted.
			err = GetCachedCurrentDisplay(ref item, ref flag);

			if (err == DisplayErrorCode.NotSupport || err == DisplayErrorCode.RequireNext)
			{
				DisplayDeviceBase tmp = (DisplayDeviceBase)this.nextInstance;
				if (tmp != null)
					err = tmp.ChainGetCurrentDisplay(ref item, ref flag);
			}
			return err;
		}

		private DisplayErrorCode ChainGetAllDisplayPaths(ref DisplayItem item)
		{
			DisplayErrorCode err;

			// Like ChainGetCurrentDisplay, this serves cached data during a transaction and
			// otherwise calls CallGetAllDisplayPaths.
			err = GetCachedAllDisplayPaths(ref item);

			if (err == DisplayErrorCode.NotSupport || err == DisplayErrorCode.RequireNext)
			{
				DisplayDeviceBase tmp = (DisplayDeviceBase)this.nextInstance;
				if (tmp != null)
					err = tmp.ChainGetAllDisplayPaths(ref item);
			}
			return err;
		}

		private DisplayErrorCode ChainGetAvailableDisplays(QueryMultiPath queryMultiPath, ref List<string> keys)
		{
			DisplayErrorCode err;

			err = CallGetAvailableDisplays(queryMultiPath, ref keys);
			if (err == DisplayErrorCode.NotSupport || err == DisplayErrorCode.RequireNext)
			{
				DisplayDeviceBase tmp = (DisplayDeviceBase)this.nextInstance;
				if (tmp != null)
					err = tmp.ChainGetAvailableDisplays(queryMultiPath, ref keys);
			}
			return err;
		}

		private DisplayErrorCode ChainGetEDID(DisplayPathInfo path, ref List<byte> edid)
		{
			DisplayErrorCode err;
			DisplayDeviceBase tmp;

			err = CallGetEDID(path, ref edid);
			if (err == DisplayErrorCode.NotSupport || err == DisplayErrorCode.RequireNext)
			{
				tmp = (DisplayDeviceBase)this.nextInstance;
				if (tmp != null)
					err = tmp.ChainGetEDID(path, ref edid);
			}
			return err;
		}

		private DisplayErrorCode ChainGetPreferredMode(DisplayPathInfo path, ref TargetModeInfo mode)
		{
			DisplayErrorCode err;

			err = CallGetPreferredMode(path, ref mode);

			if (err == DisplayErrorCode.NotSupport || err == DisplayErrorCode.RequireNext)
			{
				DisplayDeviceBase tmp = (DisplayDeviceBase)this.nextInstance;
				if (tmp != null)
					err = tmp.ChainGetPreferredMode(path, ref mode);
			}

			return err;
		}

		private DisplayErrorCode ChainReadI2C(DisplayPathInfo path, UInt32 address, UInt32 subaddress, int length, ref List<byte> buffer)
		{
			DisplayErrorCode err;

			err = CallReadI2C(path, address, subaddress, length, ref buffer);
			if (err == DisplayErrorCode.NotSupport || err == DisplayErrorCode.RequireNext)
			{
				DisplayDeviceBase tmp = (DisplayDeviceBase)this.nextInstance;
				if (tmp != null)
					err = tmp.ChainReadI2C(path, address, subaddress, length, ref buffer);
			}
			return err;
		}

		private DisplayErrorCode ChainWriteI2C(DisplayPathInfo path, UInt32 address, UInt32 subaddress, List<byte> buffer)
		{
			DisplayErrorCode err;

			err = CallWriteI2C(path, address, subaddress, buffer);
			if (err == DisplayErrorCode.NotSupport || err == DisplayErrorCode.RequireNext)
			{
				DisplayDeviceBase tmp = (DisplayDeviceBase)this.nextInstance;
				if (tmp != null)
					err = tmp.ChainWriteI2C(path, address, subaddress, buffer);
			}
			return err;
		}

		private DisplayErrorCode ChainReadAUX(DisplayPathInfo path, UInt32 address, int length, ref List<byte> buffer, AUXOpType optype)
		{
			DisplayErrorCode err;

			err = CallReadAUX(path, address, length, ref buffer, optype);
			if (err == DisplayErrorCode.NotSupport || err == DisplayErrorCode.RequireNext)
			{
				DisplayDeviceBase tmp = (DisplayDeviceBase)this.nextInstance;
				if (tmp != null)
					err = tmp.ChainReadAUX(path, address, length, ref buffer, optype);
			}
			return err;
		}

		private DisplayErrorCode ChainWriteAUX(DisplayPathInfo path, UInt32 address, List<byte> buffer, AUXOpType optype)
		{
			DisplayErrorCode err;

			err = CallWriteAUX(path, address, buffer, optype);
			if (err == DisplayErrorCode.NotSupport || err == DisplayErrorCode.RequireNext)
			{
				DisplayDeviceBase tmp = (DisplayDeviceBase)this.nextInstance;
				if (tmp != null)
					err = tmp.ChainWriteAUX(path, address, buffer, optype);
			}
			return err;
		}

		private DisplayErrorCode ChainSetGammaRamp(DisplayPathInfo path)
		{
			DisplayErrorCode err;

			err = CallSetGammaRamp(path);
			if (err == DisplayErrorCode.NotSupport || err == DisplayErrorCode.RequireNext)
			{
				DisplayDeviceBase tmp = (DisplayDeviceBase)this.nextInstance;
				if (tmp != null)
					err = tmp.ChainSetGammaRamp(path);
			}
			return err;
		}

		private DisplayErrorCode ChainGetGammaRamp(ref DisplayPathInfo path)
		{
			DisplayErrorCode err;

			err = CallGetGammaRamp(ref path);
			if (err == DisplayErrorCode.NotSupport || err == DisplayErrorCode.RequireNext)
			{
				DisplayDeviceBase tmp = (DisplayDeviceBase)this.nextInstance;
				if (tmp != null)
					err = tmp.ChainGetGammaRamp(ref path);
			}
			return err;
		}

		private DisplayErrorCode ChainIsSupportedGammaRamp3D(ref bool issupported)
		{
			DisplayErrorCode err;

			err = CallIsSupportedGammaRamp3D(ref issupported);

			if (err == DisplayErrorCode.NotSupport || err == DisplayErrorCode.RequireNext)
			{
				DisplayDeviceBase tmp = (DisplayDeviceBase)this.nextInstance;
				if (tmp != null)
					err = tmp.ChainIsSupportedGammaRamp3D(ref issupported);
			}
			return err;
		}

		private DisplayErrorCode ChainSetGammaRamp3D(DisplayPathInfo path)
		{
			DisplayErrorCode err;

			err = CallSetGammaRamp3D(path);
			if (err == DisplayErrorCode.NotSupport || err == DisplayErrorCode.RequireNext)
			{
				DisplayDeviceBase tmp = (DisplayDeviceBase)this.nextInstance;
				if (tmp != null)
					err = tmp.ChainSetGammaRamp3D(path);
			}
			return err;
		}

		private DisplayErrorCode ChainGetGammaRamp3D(ref DisplayPathInfo path)
		{
			DisplayErrorCode err;

			err = CallGetGammaRamp3D(ref path);
			if (err == DisplayErrorCode.NotSupport || err == DisplayErrorCode.RequireNext)
			{
				DisplayDeviceBase tmp = (DisplayDeviceBase)this.nextInstance;
				if (tmp != null)
					err = tmp.ChainGetGammaRamp3D(ref path);
			}
			return err;
		}

		private DisplayErrorCode ChainSetColor(DisplayPathInfo path)
		{
			DisplayErrorCode err;

			err = CallSetColor(path);
			if (err == DisplayErrorCode.NotSupport || err == DisplayErrorCode.RequireNext)
			{
				DisplayDeviceBase tmp = (DisplayDeviceBase)this.nextInstance;
				if (tmp != null)
					err = tmp.ChainSetColor(path);
			}
			return err;
		}

		private DisplayErrorCode ChainGetColor(ref DisplayPathInfo path)
		{
			DisplayErrorCode err;

			err = CallGetColor(ref path);
			if (err == DisplayErrorCode.NotSupport || err == DisplayErrorCode.RequireNext)
			{
				DisplayDeviceBase tmp = (DisplayDeviceBase)this.nextInstance;
				if (tmp != null)
					err = tmp.ChainGetColor(ref path);
			}
			return err;
		}

		private DisplayErrorCode ChainGetSupportedMultiMonitorsCount(ref int count)
		{
			DisplayErrorCode err;

			err = CallGetSupportedMultiMonitorsCount(ref count);

			if (err == DisplayErrorCode.NotSupport || err == DisplayErrorCode.RequireNext)
			{
				DisplayDeviceBase tmp = (DisplayDeviceBase)this.nextInstance;
				if (tmp != null)
					err = tmp.ChainGetSupportedMultiMonitorsCount(ref count);
			}
			return err;
		}
		private DisplayErrorCode ChainGetSupportedCloneMonitorsCount(ref int count)
		{
			DisplayErrorCode err;

			err = CallGetSupportedCloneMonitorsCount(ref count);

			if (err == DisplayErrorCode.NotSupport || err == DisplayErrorCode.RequireNext)
			{
				DisplayDeviceBase tmp = (DisplayDeviceBase)this.nextInstance;
				if (tmp != null)
					err = tmp.ChainGetSupportedCloneMonitorsCount(ref count);
			}
			return err;
		}

		private DisplayErrorCode ChainIsNeedNativeAPI(ref bool isenable)
		{
			DisplayErrorCode err;
			err = CallIsNeedNativeAPI(ref isenable);

			if (err == DisplayErrorCode.NotSupport || err == DisplayErrorCode.RequireNext)
			{
				DisplayDeviceBase tmp = (DisplayDeviceBase)this.nextInstance;
				if (tmp != null)
					err = tmp.ChainIsNeedNativeAPI(ref isenable);
			}
			return err;
		}

		private DisplayErrorCode ChainGetComparerForIndexing(ref IComparer<DisplayPathInfo> comparer)
		{
			DisplayErrorCode err;
			err = CallGetComparerForIndexing(ref comparer);

			if (err == DisplayErrorCode.NotSupport || err == DisplayErrorCode.RequireNext)
			{
				DisplayDeviceBase tmp = (DisplayDeviceBase)this.nextInstance;
				if (tmp != null)
					err = tmp.ChainGetComparerForIndexing(ref comparer);
			}
			return err;
		}

		private DisplayErrorCode ChainGetComparerForClone(ref IComparer<DisplayPathInfo> comparer)
		{
			DisplayErrorCode err;
			err = CallGetComparerForClone(ref comparer);

			if (err == DisplayErrorCode.NotSupport || err == DisplayErrorCode.RequireNext)
			{
				DisplayDeviceBase tmp = (DisplayDeviceBase)this.nextInstance;
				if (tmp != null)
					err = tmp.ChainGetComparerForClone(ref comparer);
			}
			return err;
		}

        private DisplayErrorCode ChainGetMonitorPowerState(DisplayPathInfo path, ref PowerState capable, ref PowerState current)
        {
            DisplayErrorCode err;
            err = CallGetMonitorPowerState(path, ref capable, ref current);

			if (err == DisplayErrorCode.NotSupport || err == DisplayErrorCode.RequireNext)
			{
				DisplayDeviceBase tmp = (DisplayDeviceBase)this.nextInstance;
				if (tmp != null)
					err = tmp.ChainGetMonitorPowerState(path, ref capable, ref current);
			}
			return err;
        }
        
        private DisplayErrorCode ChainSetMonitorPowerState(DisplayPathInfo path, PowerState state)
        {
            DisplayErrorCode err;
            err = CallSetMonitorPowerState(path, state);

			if (err == DisplayErrorCode.NotSupport || err == DisplayErrorCode.RequireNext)
			{
				DisplayDeviceBase tmp = (DisplayDeviceBase)this.nextInstance;
				if (tmp != null)
					err = tmp.ChainSetMonitorPowerState(path, state);
			}
			return err;
        }

        private DisplayErrorCode ChainGetSupportedPowerControlFunction(ref PowerControlFunction support)
        {
            DisplayErrorCode err;
            err = CallGetSupportedPowerControlFunction(ref support);

			if (err == DisplayErrorCode.NotSupport || err == DisplayErrorCode.RequireNext)
			{
				DisplayDeviceBase tmp = (DisplayDeviceBase)this.nextInstance;
				if (tmp != null)
					err = tmp.ChainGetSupportedPowerControlFunction(ref support);
			}
			return err;
        }

        #endregion

        /// <summary>
        /// Sets the defaults that derived classes do not change; a derived constructor runs after
        /// this one and may set gpuType, isSupported and the other protected fields.
        /// </summary>
        public DisplayDeviceBase()
		{
			//----------------------------------
			// ［ベース・クラスの初期値］
			// 
			// サードパーティの協力企業から参照したい、拡張値として、protected変数で定義されているもののうち、  
			// 派生クラスの方で値を修正しないものについて、規定値を設定する。
			//----------------------------------
			nextInstance = null;
			// サードパーティ拡張クラスに派生したクラス側の拡張サポート状況
			isSupported = false;
			// for Cache
			cachedAllDisplayItem = null;
			cachedCurDisplayItem = null;
			iscachedReady = false;
			cachedCurFlag = DisplayProcFlag.None;
			// ドライバ固有用
			gpuType = GPUType.Generic;
			nowTransactionMode = TransactionMode.Stop;
			dmc = false;
			// 使用しているGPUの種類を保持しています
			useGPUType = GPUType.Unknown;

			// The handler is disposed by the using statement right after the single query.
			using ( BIOS.BIOSHandler handler= new BIOS.BIOSHandler() )
				isSupportGetDigitalDisplayPortInfo = handler.IsSupportGetDigitalDisplayPortInfo();
		}
		
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool IsSupported()
		{
			return isSupported;
		}


		#region DecidingDevice

		/// <summary>
		/// Disposes the next link and breaks the reference; since Dispose(true) in this base calls
		/// this method, disposing the head releases the links after it one by one.
		/// </summary>
		private void dmd()
        {
	      if ( nextInstance!=null )
	      {
		    nextInstance.Dispose();
		    nextInstance=null;
	      }
        }

        /// <summary>
		/// GPUの自動判定処理を行います
		/// </summary>
		/// <returns></returns>
		public static IDisplayDevice CreateInstance()
		{
			// RET is the head returned to the caller and GPU the current tail; each supported back
			// end is attached after GPU and becomes the new tail, while unsupported ones are
			// disposed at once.
			DisplayDeviceBase GPU = null;
			//----------------------------------
			// 複数ドライバ共存可能な情報はフラグ情報をビット・マスクで保持する
			//----------------------------------
			DisplayDeviceBase RET = null;
			GPUType retGPUInfo = GPUType.Unknown;

			{ //for stands out new line
				// CCD is probed first, so when it is supported it is always the head and the
				// vendor links only see requests it passes on.
				CCD.DisplayDeviceCCD CCD = new CCD.DisplayDeviceCCD();
				if (CCD.IsSupported())
				{
					RET = CCD;
					GPU = CCD;
					retGPUInfo = GPUType.Generic;
				}
				else
				{
					if (CCD != null) CCD.Dispose();
				}
			}
			//---------------------------------- Intel GPU
			{ //for stands out new line

				Intel.DisplayDeviceIntel Intel = new Intel.DisplayDeviceIntel();
				if (Intel.IsSupported())
				{
					// Example: with CCD and Intel supported but none of the others, the chain is
					// CCD then Intel, and the head's useGPUType is Generic | Intel.
					if (GPU != null) GPU.nextInstance = Intel;
					GPU = Intel;
					if (RET == null) RET = Intel;

					retGPUInfo |= GPUType.Intel;
				}
				else
				{
					if (Intel != null) Intel.Dispose();
				}
			}
			//---------------------------------- nVIDIA GPU
			{ //for stands out new line
				// XPの場合はLegacyドライバを使用する
				DisplayDeviceBase nvidia;
				// On XP the legacy NVIDIA back end takes the NVIDIA slot instead; only one of the
				// two is ever linked here.
				if (WorkAroundFramework.GetNowOS() != OSType.XP)
					nvidia = new NVIDIA.DisplayDeviceNVIDIA();
				else
					nvidia = new NVIDIALEGACY.DisplayDeviceNVIDIALegacy();

				if (nvidia.IsSupported())
				{
					if (GPU != null) GPU.nextInstance = nvidia;
					GPU = nvidia;
					if (RET == null) RET = nvidia;

					retGPUInfo |= GPUType.nVIDIA;
				}
				else
				{
					if (nvidia != null) nvidia.Dispose();
				}
			}
			//---------------------------------- AMD GPU
			{ //for stands out new line
				AMD.DisplayDeviceAMD AMD = new AMD.DisplayDeviceAMD();
				if (AMD.IsSupported())
				{
					if (GPU != null) GPU.nextInstance = AMD;
					GPU = AMD;
					if (RET == null) RET = AMD;

					retGPUInfo |= GPUType.AMD;
				}
				else
				{
					if (AMD != null) AMD.Dispose();
				}
			}
			//---------------------------------- Legacy GPU(non GPU)
			{ //for stands out new line
				Legacy.DisplayDeviceLegacy Legacy = new Legacy.DisplayDeviceLegacy();
				if (Legacy.IsSupported())
				{
					// Legacy is the last candidate, so it is attached to the tail without becoming
					// the new tail.
					if (GPU != null) GPU.nextInstance = Legacy;
					if (RET == null) RET = Legacy;

					retGPUInfo |= GPUType.Legacy;
				}
				else
				{
					if (Legacy != null) Legacy.Dispose();
				}
			}
			// Only the head gets the combined flags; with no supported back end the method returns
			// null.
			if (RET != null) RET.useGPUType = retGPUInfo;

			return RET;
		}

        /// <summary>
		/// OSの機能のみ利用する目的で、CCDとLegacyだけでインスタンスを生成する。
		/// ベンダ固有ドライバを使っているとFnF5でリフレッシュレート変更に失敗するため
		/// ドライバが直接対応していない問題に対応
		/// </summary>
		/// <returns></returns>
		public static IDisplayDevice CreateInstanceByOS()
		{
			// Builds a chain of at most two links, CCD then Legacy, leaving the vendor back ends
			// out of the chain entirely.
			DisplayDeviceBase RET = null, GPU = null;
			GPUType retGPUInfo = GPUType.Unknown;

			{
				CCD.DisplayDeviceCCD CCD = new CCD.DisplayDeviceCCD();
				if (CCD.IsSupported())
				{
					RET = CCD;
					GPU = CCD;
					retGPUInfo = GPUType.Generic;
				}
				else
				{
					if (CCD != null) CCD.Dispose();
				}
			}
			{
				Display.Control.Legacy.DisplayDeviceLegacy Legacy = new Display.Control.Legacy.DisplayDeviceLegacy();
				if (Legacy.IsSupported())
				{
					if (GPU != null) GPU.nextInstance = Legacy;
					if (RET == null) RET = Legacy;

					retGPUInfo |= GPUType.Legacy;
				}
				else
				{
					if (Legacy != null) Legacy.Dispose();
				}
			}
			if (RET != null) RET.useGPUType = retGPUInfo;

			return RET;
		}


		/// <summary>
		/// 実際に搭載されているGPUのドライバのうち、最初にサポートされたものの
		/// インスタンスを返す。
		/// </summary>
		/// <returns></returns>
		public static IDisplayDevice CreateInstanceByRealGPU()
		{
			// Tries Intel, NVIDIA, legacy NVIDIA and AMD in that order and returns the first
			// supported one alone, with no next link and useGPUType left at Unknown.
			DisplayDeviceBase RET = null;

			try
			{
				RET = new Intel.DisplayDeviceIntel();
				if (!RET.IsSupported())
				{
					(RET as DisplayDeviceBase).Dispose();

					RET = new NVIDIA.DisplayDeviceNVIDIA();
					if (!RET.IsSupported())
					{
						(RET as DisplayDeviceBase).Dispose();

						RET = new NVIDIALEGACY.DisplayDeviceNVIDIALegacy();
						if (!RET.IsSupported())
						{
							(RET as DisplayDeviceBase).Dispose();

							RET = new AMD.DisplayDeviceAMD();
							if (!RET.IsSupported())
							{
								(RET as DisplayDeviceBase).Dispose();
								RET = null;
							}
						}
					}
				}
			}
			catch (Exception) { RET = null; }

			// Returns null if none is supported or if any probe throws.
			return (IDisplayDevice)RET;
		}


		#endregion

		/// <summary>
		/// EDIDからPreferred Modeを取得するユーティリティ
		/// </summary>
		/// <param name="edid"></param>
		/// <returns></returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool GetPreferedModeFromEDID(Byte[] edid, ref TargetModeInfo tm)
		{
			// Reads the first detailed timing descriptor of a 128-byte EDID base block into tm; tm
			// must not be null because its members are assigned, and it is untouched when false is
			// returned.
			bool retVal = false;

			if (edid != null && edid.Length >= 128)
			{
				// The first eight bytes must equal the fixed EDID header pattern; anything else is
				// rejected.
				if (edid[0] == 0x00 &&
					edid[1] == 0xFF &&
					edid[2] == 0xFF &&
					edid[3] == 0xFF &&
					edid[4] == 0xFF &&
					edid[5] == 0xFF &&
					edid[6] == 0xFF &&
					edid[7] == 0x00)
				{
					int pixel_clock;
					int h_act;
					int h_blk;
					int v_act;
					int v_blk;
					float _h_frqcy;
					float _v_frqcy;
					int wLow, wHigh;

					// DTD 1: Preferred timing
					pixel_clock = edid[0x37] * 256 + edid[0x36];
					wHigh = edid[0x3A];
					// The 12-bit active and blanking counts take their upper four bits from a
					// shared byte: e.g. 0x80 plus upper nibble 7 gives 1920 active pixels, and
					// 0x18 plus lower nibble 1 gives 280 blanking.
					h_act = edid[0x38] + ((wHigh & 0xF0) << 4);
					h_blk = edid[0x39] + ((wHigh & 0x0F) << 8);
					// Horizontal frequency comes out in kHz: 14850 * 10 / (1920 + 280) = 67.5; a
					// zero total leaves it at 0 to avoid dividing by zero.
					_h_frqcy = 0.0f;
					if (h_blk + h_act > 0)
						_h_frqcy = (float)((float)pixel_clock * 10.0 / ((double)h_blk + (double)h_act));

					// Same packing for vertical: with 1080 active and 45 blanking lines, 67.5 *
					// 1000 / 1125 = 60 Hz.
					wLow = edid[0x3D];
					v_act = edid[0x3B] + ((wLow & 0xF0) << 4);
					v_blk = edid[0x3C] + ((wLow & 0x0F) << 8);
					_v_frqcy = 0.0f;
					if (v_blk + v_act > 0)
						_v_frqcy = (float)(_h_frqcy * 1000.0 / ((double)v_blk + (double)v_act));

					tm.PixelRate = pixel_clock;
					// Frequencies are stored as thousandths, e.g. 67500/1000 for 67.5 kHz and
					// 60000/1000 for 60 Hz; fractions below one thousandth are truncated by the
					// uint cast.
					tm.hSyncFreq = new Rational((uint)(_h_frqcy * 1000.0), 1000);
					tm.vSyncFreq = new Rational((uint)(_v_frqcy * 1000.0), 1000);
					tm.ActiveSize = new Region2D((uint)h_act, (uint)v_act);
					tm.TotalSize = new Region2D((uint)h_act + (uint)h_blk, (uint)v_act + (uint)v_blk);
					// Fields that the descriptor does not fill in this parser are set to zero or
					// Unknown.
					tm.VideoStandard = (uint)0;
					tm.ScanLineOrdering = ScanlineOrdering.Unknown;

					retVal = true;
				}
			}

			return retVal;
		}

		public virtual int GetSupportedMultiMonitorsCount()
		{
			// 2 is the value returned when no link answers and writes a count.
			int count = 2;
			this.ChainGetSupportedMultiMonitorsCount(ref count);
			return count;
		}
		public virtual int GetSupportedCloneMonitorsCount()
		{
			int count = 2;
			this.ChainGetSupportedCloneMonitorsCount(ref count);
			return count;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool IsNeedNativeAPI()
		{
			// Any result other than Success, including the tail's NotSupport, yields false
			// regardless of what was written to isenable.
			bool isenable = false;
			if (DisplayErrorCode.Success != this.ChainIsNeedNativeAPI(ref isenable))
			{
				return false;
			}
			return isenable;
		}

		public virtual IComparer<DisplayPathInfo> GetComparerForIndexing()
		{
			// When no link supplies a comparer, DisplayPathInfoComparer(false) is used so callers
			// always get a non-null comparer.
			IComparer<DisplayPathInfo> comparer = null;
			this.ChainGetComparerForIndexing(ref comparer);

			if (comparer == null)
			{
				comparer = new DisplayPathInfoComparer(false);
			}

			return comparer;
		}

		public virtual IComparer<DisplayPathInfo> GetComparerForClone()
		{
			IComparer<DisplayPathInfo> comparer = null;
			this.ChainGetComparerForClone(ref comparer);

			if (comparer == null)
			{
				comparer = new DisplayPathInfoComparerForClone(false);
			}

			return comparer;
		}

        public virtual DisplayErrorCode GetMonitorPowerState(DisplayPathInfo path, ref PowerState capable, ref PowerState current)
        {
            return this.ChainGetMonitorPowerState(path, ref capable, ref current);
        }
        
        public virtual DisplayErrorCode SetMonitorPowerState(DisplayPathInfo path, PowerState state)
        {
            return this.ChainSetMonitorPowerState(path, state);
        }

        public virtual PowerControlFunction GetSupportedPowerControlFunction()
        {
            PowerControlFunction support = PowerControlFunction.None;
            this.ChainGetSupportedPowerControlFunction(ref support);
            return support;
        }

		//----------------------------------
		//	IDisplayDevice メンバ
		//----------------------------------

		/// <summary>
		/// 注意）STARTとSTOPを必ず対にすること(※コードルール)。
		/// STARTでディスプレイ情報をキャッシュし、STOPでキャッシュを廃棄する。
		/// </summary>
		/// <param name="mode"></param>
		/// <returns></returns>
		public virtual DisplayErrorCode SetTransaction(TransactionMode mode)
		{
			// The mode is recorded before the chain runs, so nowTransactionMode reflects the
			// request even if building the cache fails.
			this.nowTransactionMode = mode; //キャプチャしておく
			return this.ChainSetTransaction(mode);
		}

		private DisplayErrorCode ChainSetTransaction(TransactionMode mode)
		{
			// Unlike the other ChainXxx methods, every link is visited whatever its own result,
			// and the value returned is that of the last link.
			DisplayErrorCode err = DisplayErrorCode.Fail;

			switch (mode)
			{
				case TransactionMode.Start:
					// A repeated Start first drops the old cache; this nested Stop also clears the
					// caches of all later links, which then rebuild theirs when the Start reaches
					// them.
					if( iscachedReady )         // 前回のキャッシュが残っていれば廃棄する
						ChainSetTransaction( TransactionMode.Stop );    

					cachedAllDisplayItem = new DisplayItem();
					cachedCurDisplayItem = new DisplayItem();

					// The cache becomes ready only when both driver reads succeed; if either
					// fails, the new empty items stay allocated but iscachedReady is false, so
					// reads go to the driver.
					if (DisplayErrorCode.Success == CallGetAllDisplayPaths(ref cachedAllDisplayItem)) 
					{
						if (DisplayErrorCode.Success == CallGetCurrentDisplay(ref cachedCurDisplayItem, ref cachedCurFlag)) 
						{
							iscachedReady = true;
							err = DisplayErrorCode.Success;
						}
					}
					
					break;
				case TransactionMode.Stop:
					// Stop is harmless without a prior Start: null fields are skipped, and it
					// always reports Success for this link.
					if( cachedAllDisplayItem!=null )
					{
						cachedAllDisplayItem.Clear();
                        if (cachedAllDisplayItem != null)
                        {
                            ((IDisposable)cachedAllDisplayItem).Dispose();
                        }
						cachedAllDisplayItem = null;
					}
					if ( cachedCurDisplayItem != null )
					{
						cachedCurDisplayItem.Clear();
                        if (cachedCurDisplayItem != null)
                        {
                            ((IDisposable)cachedCurDisplayItem).Dispose();
                        }
						cachedCurDisplayItem = null;
					}
					iscachedReady = false;
					cachedCurFlag = DisplayProcFlag.None;

					err = DisplayErrorCode.Success;

					break;
			}

			// The mode is passed on so each link builds or drops its own cache in turn.
			DisplayDeviceBase tmp = (DisplayDeviceBase)this.nextInstance;
			if (tmp != null)
			{
				err = tmp.ChainSetTransaction(mode);
			}
			return err;
		}

		public string GPUName
		{
			// Gives the enum name of gpuType, "Generic" unless a derived class set another value.
			get { return ((GPUType)this.gpuType).ToString(); }
		}

		public static Topology CalcTopology(DisplayItem item)
		{
			// Zero paths count as Single; a single path is Single for an internal or LVDS
			// connector and Single_External otherwise.
			if (item.Count < 1)
			{
				return Topology.Single;
			}
			else if (item.Count == 1)
			{
				OutputTechnology o = (OutputTechnology)item[0].OutputConnector;
				if (o == OutputTechnology.INTERNAL || o == OutputTechnology.LVDS) 
				{
					// DisplayPath1項目をPrimaryとして扱い、親モニタの性格(内蔵/外付け)を返す
					// 外付けモニターのみ接続時は明示的に判別するため
					return Topology.Single;
				}

				return Topology.Single_External;
			}

			Topology retVal = Topology.Clone;
			// Two or more paths are Clone while every neighbour shares a SourceID and Extend at
			// the first difference, e.g. SourceIDs {0,0} give Clone and {0,1} give Extend.
			for (int i = 1; i < item.Count; ++i)
			{
				if (item[i].SourceID != item[i - 1].SourceID)
				{
					retVal = Topology.Extend;
					break;
				}
			}

			return retVal;
		}

		public virtual void RefreshTransaction()
		{
			// Only a running transaction is restarted, which discards and rereads every link's
			// cache; with Stop recorded nothing happens.
			if( this.nowTransactionMode==TransactionMode.Start )
			{
				this.SetTransaction( TransactionMode.Stop );
				this.SetTransaction( TransactionMode.Start );
			}
		}


		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool IsUseGenerator()
		{
			return dmc;
		}
		public virtual GPUType GetUsedGPUType()
		{
			return useGPUType;
		}
		public virtual GPUType GetGPUType()
		{
			return gpuType;
		}

		protected bool UseGenerator
		{
			[return: MarshalAs(UnmanagedType.U1)]get { return dmc; }
			[param: MarshalAs(UnmanagedType.U1)]set { dmc = value; }
		}

		//-------------------------------------------------------------------------
		/// <summary>
		/// 実際に搭載されているGPUの種類を判定する
		/// </summary>
		/// <returns></returns>
		protected static GPUType GetRealGPUType()
		{
			// Unlike CreateInstanceByRealGPU, this probes all four vendor back ends and ORs
			// together the flag of each supported one.
			DisplayDeviceBase driver = null;
			GPUType inst = GPUType.Unknown;
			
			try
			{

				driver = new Intel.DisplayDeviceIntel();
				if (driver.IsSupported())
				{
					inst = GPUType.Intel;
				}
				driver.Dispose();

				driver = new NVIDIA.DisplayDeviceNVIDIA();
				if (driver.IsSupported())
				{
					inst |= GPUType.nVIDIA;
				}
				driver.Dispose();

				driver = new NVIDIALEGACY.DisplayDeviceNVIDIALegacy();
				if (driver.IsSupported())
				{
					inst |= GPUType.nVIDIALegacy;
				}
				driver.Dispose();

				driver = new AMD.DisplayDeviceAMD();
				if (driver.IsSupported())
				{
					inst |= GPUType.AMD;
				}
				driver.Dispose();
				// legacyはありえない
			}
			catch (Exception ) { }
			finally
			{
				// If a probe throws, the flags collected so far are returned and the driver held
				// at that moment is disposed here.
				if (driver != null) driver.Dispose();
			}
			return inst;
		}

		#region Cache

		protected DisplayErrorCode GetCachedCurrentDisplay(ref DisplayItem item, ref DisplayProcFlag flag)
		{
			// A cache hit copies the stored item into the caller's item, so later edits by the
			// caller do not alter the cache.
			if( true==this.iscachedReady )
			{
				//キャッシュを呼んでヒットするとき
				item.CopyFrom( this.cachedCurDisplayItem );
				flag = this.cachedCurFlag;
				return DisplayErrorCode.Success;
			}

			return CallGetCurrentDisplay(ref item, ref flag);
		}

		protected DisplayErrorCode GetCachedAllDisplayPaths(ref DisplayItem item)
		{
			// Same rule as GetCachedCurrentDisplay, for the all-paths data.
			if (true == this.iscachedReady)
			{
				//キャッシュを呼んでヒットするとき
				item.CopyFrom(this.cachedAllDisplayItem);
				return DisplayErrorCode.Success;
			}

			return CallGetAllDisplayPaths(ref item);
		}

		#endregion

		//--------------------------------------
		/// <param name="item"></param>
		/// <returns></returns>
		[return: MarshalAs(UnmanagedType.U1)]
		protected bool RoundResolution(ref DisplayItem item)
		{
			// Fits each path to what its monitor prefers; the result is true only when sizes were
			// rewritten to a value that callers must reapply, and Clone items with fewer than two
			// paths are left alone.
			int i;
			bool retval = false;
			TargetModeInfo tmi1, tmi2;

			retval = false;
			if (item.TopologyId == Topology.Clone)
			{
				bool bChg = false;
				bool bSame = false;
				// Cloneのときは、各モニタのプリファードモードを確認し、
				// 共通に表示できない場合は1024×768、60Hzを設定する
				int p = 0;

				if (item.Count < 2)
				{
					return false;
				}

				// With source resolutions, item[0]'s size and refresh set the baseline and are
				// compared with the preferred modes of the other paths.
				if (true == item.IsSourceResolution)
				{
					uint width = item[0].SourceMode.Width;
					uint height = item[0].SourceMode.Height;
					Rational refreshRate = item[0].RefreshRate;
					uint min_width = width;
					uint min_height = height;
					Rational roundRefreshRate = refreshRate;

					for (p = 1; p < item.Count; p++)
					{
						tmi2 = GetPreferredMode(item[p]);
						// A monitor reporting no usable preferred mode is treated as preferring
						// 1024x768 at 60 Hz; the same fallback is used throughout this method.
						if ((tmi2.ActiveSize.X == 0) || (tmi2.ActiveSize.Y == 0))
						{
							tmi2.ActiveSize = new Region2D(1024, 768);
							tmi2.vSyncFreq = new Rational(60, 1);
						}
						if (tmi2.ActiveSize.X < min_width)
						{
							min_width = tmi2.ActiveSize.X;
						}
						if (tmi2.ActiveSize.Y < min_height)
						{
							min_height = tmi2.ActiveSize.Y;
						}
						if (tmi2.vSyncFreq.RefreshRateRounded < roundRefreshRate.RefreshRateRounded)
						{
							roundRefreshRate = tmi2.vSyncFreq;
						}
					}
					// 最初の DPI の解像度の方が高い場合
					// または
					// モニターの最低リフレッシュレートよりも高い場合
					if ((min_width < width) || (min_height < height) || (roundRefreshRate.RefreshRateRounded < refreshRate.RefreshRateRounded))
					{
						// Example: item[0] at 1920x1080 with another monitor preferring 1280x1024
						// gives min_width 1280 < 1920, so every path is forced to 1024x768 at 60
						// Hz.
						bChg = true;
					}
				}
				else
				{
					// Without source resolutions, the preferred modes of all paths are compared
					// with the first one.
					uint min_target_width = 0;
					uint min_target_height = 0;
					Rational min_target_refreshrate = new Rational(0, 1);

					for (p = 0; p < item.Count; p++)
					{
						tmi1 = GetPreferredMode(item[p]);
						if ((tmi1.ActiveSize.X == 0) || (tmi1.ActiveSize.Y == 0))
						{
							tmi1.ActiveSize = new Region2D(1024, 768);
							tmi1.vSyncFreq = new Rational(60, 1);
						}
						// After the fallback a preferred size is never zero, so this branch runs
						// only for the first path and records its mode as the reference.
						if (min_target_width == 0 && min_target_height == 0)
						{
							min_target_width = tmi1.ActiveSize.X;
							min_target_height = tmi1.ActiveSize.Y;
							min_target_refreshrate = tmi1.vSyncFreq;
							bSame = true;
						}
						else
						{
							// Refresh rates are compared by their rounded value, so small
							// differences in the rational form do not count as a mismatch.
							if ((min_target_width != tmi1.ActiveSize.X) || 
								(min_target_height != tmi1.ActiveSize.Y) ||
								(min_target_refreshrate.RefreshRateRounded != tmi1.vSyncFreq.RefreshRateRounded))
							{
								// 異なる解像度が見つかった場合
								bChg = true;
								break;
							}
						}
					}
					// すべて同じ解像度が返ってきた場合は、その解像度を設定する
					if (!bChg && bSame)
					{
						// When all monitors agree, that common mode is applied at 32 bpp, but
						// retval stays false in this case.
						for (p = 0; p < item.Count; p++)
						{
							item[p].SourceMode.Width = min_target_width;
							item[p].SourceMode.Height = min_target_height;
							item[p].SourceMode.PixelFormat = ColorFormat._32bpp;
							item[p].RefreshRate = min_target_refreshrate;
						}
						item.IsSourceResolution = true;
					}
				}
				// 強制的に1024, 768 設定
				if (bChg)
				{
					// The forced common mode is 1024x768, 32 bpp, 60 Hz for every path, and this
					// is the only Clone case that returns true.
					for (p = 0; p < item.Count; p++)
					{
						item[p].SourceMode.Width = 1024;
						item[p].SourceMode.Height = 768;
						item[p].SourceMode.PixelFormat = ColorFormat._32bpp;
						item[p].RefreshRate = new Rational(60, 1);
					}
					item.IsSourceResolution = true;
					retval = true;
				}
			}
			else
			{
				// Running x offset for Extend layouts; it grows by each path's width after that
				// path is handled.
				uint sumWidth = 0;

				for (i = 0; i < item.Count; ++i)
				{
					tmi1 = GetPreferredMode(item[i]);
					if ((tmi1.ActiveSize.X == 0) || (tmi1.ActiveSize.Y == 0))
					{
						tmi1.ActiveSize = new Region2D(1024, 768);
						tmi1.vSyncFreq = new Rational(60, 1);
					}
					// With source resolutions a path is kept if it fits inside its preferred size
					// in both dimensions; otherwise it is cut down to the preferred size and
					// refresh.
					if (item.IsSourceResolution)
					{
					// Source
						// ドライバから提供される値より、解像度が小さいものはそのまま
						if (item[i].SourceMode.Width <= tmi1.ActiveSize.X && item[i].SourceMode.Height <= tmi1.ActiveSize.Y)
						{

						}
						else
						{
							item[i].SourceMode.Width = tmi1.ActiveSize.X;
							item[i].SourceMode.Height = tmi1.ActiveSize.Y;
							item[i].RefreshRate = tmi1.vSyncFreq;
							retval = true;
						}
					}
					else
					{
					// Target
						item[i].SourceMode.Width = tmi1.ActiveSize.X;
						item[i].SourceMode.Height = tmi1.ActiveSize.Y;
						item[i].SourceMode.PixelFormat = ColorFormat._32bpp;
						item[i].RefreshRate = tmi1.vSyncFreq;
						// Without source resolutions, every path takes its preferred size, 32 bpp
						// and refresh, so this branch always reports a change.
						retval = true;
					}
					// retval is never reset inside the loop, so once one path changes, it and
					// every later path are moved to the running offset.
					if (retval)
					{
						// DisplayPath[i]がDisplayPath[i-1]の右隣に来るように配置する
						item[i].SourceMode.Position = new PointL((int)sumWidth, 0);
					}
					// The offset grows only for Extend; for other topologies every repositioned
					// path is placed at (0,0). Example Extend: preferred 1920x1080 and 1280x1024
					// give (0,0) and (1920,0).
					if (item.TopologyId == Topology.Extend)
					{
						sumWidth += item[i].SourceMode.Width;
					}
				}
				if (retval)
				{
					item.IsSourceResolution = true;
				}
			}
			return retval;
		}

		/// <summary>
		/// 指定ディスプレイデバイスのEDIDをレジストリから取得します
		/// </summary>
		/// <param name="tdn"></param>
		/// <param name="edid"></param>
		/// <returns></returns>
		protected DisplayErrorCode GetEDIDFromRegistry(TargetDeviceName tdn, ref byte[] edid)
		{
			// The greedy groups take the two segments after the last "DISPLAY#" that are each
			// followed by '#', e.g. "x\DISPLAY#A#B#C" gives A and B and the key
			// ...\Enum\DISPLAY\A\B\Device Parameters.
			string pattern = @".*DISPLAY#(.*)#(.*)#";
			Regex reg = new Regex(pattern);
			Match match = reg.Match(tdn.MonitorDevicePath);

			if (match.Success)
			{
				if (match.Groups.Count > 2)
				{
                    string keyPath = String.Format(@"SYSTEM\CurrentControlSet\Enum\DISPLAY\{0}\{1}\Device Parameters",
                        match.Groups[1].Value, match.Groups[2].Value);
                    using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyPath, false))
					{
						if (key != null)
						{
							// edid is overwritten with the registry value even when it is null, so
							// on that failure the caller's array is replaced by null.
							edid = (byte[])key.GetValue("EDID");
							if(edid != null)
							{
							  return DisplayErrorCode.Success;
							}
						}
					}
				}
			}

			// Fail covers no pattern match, a missing registry key and a missing EDID value.
			return DisplayErrorCode.Fail;
		}
		#region IDisposableメンバ

        /// <summary>
        /// Only managed cleanup is done, and only when disposing is true; in this base that cleanup
        /// is releasing the next link.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing == true)
            {
                dmd();
            }
        }

		/// <summary>
		/// Non-virtual entry point; derived classes change cleanup by overriding Dispose(bool).
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

	}
}
