/*
 * Keeps display items in the current user's registry, one subkey per item under "<root>\Items".
 * SetRoot must run first, since every other method opens the rootKeyName it sets. WriteItem
 * deletes an item and then rewrites its values and numbered "Path" subkeys, and ReadItem reads
 * them back through ReadPathInfo. Order lists (ReadKeys/WriteKeys) and the "Generated" flag are
 * stored as values on the Items key itself, beside the item subkeys. Failures are reported as
 * false return values rather than exceptions.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using Solvimex.Display.DataType;
using Solvimex.Display.Storage;
namespace Solvimex.Display.Storage.RegistryKeyDB
{
	partial class StorageRegistryKey : IDisplayStorage
	{
		/// <summary>
		/// Full path of the Items key below HKEY_CURRENT_USER, set by SetRoot and opened by every
		/// other method.
		/// </summary>
		String rootKeyName;

		/// <summary>
		/// Fills pathinfo from one "PathN" key and its "Source", "Target" and "TargetDevice"
		/// subkeys; returns false if any of these is missing or a value has the wrong type, in
		/// which case pathinfo may already be partly overwritten.
		/// </summary>
		private bool ReadPathInfo(RegistryKey key, ref DisplayPathInfo pathinfo)
		{
			RegistryKey subKey = null;
			bool b = false;
			try
			{
				//
				//	Path Information
				//
				if (key == null)
				{
					throw new System.Exception("Cannot Open Registry");
				}
				pathinfo.AdapterDevicePath	= (String)key.GetValue("AdapterDevicePath", "");
				// Most defaults are pathinfo's current field values, so a missing value keeps what
				// the caller put in. A DWORD comes back boxed as int, so it is unboxed as int
				// before the enum or UInt32 conversion.
				pathinfo.OutputConnector = (OutputTechnology)(int)key.GetValue("OutputConnector", (int)pathinfo.OutputConnector);
				// The alias falls back to the connector just read above, so an item saved without
				// an alias gets alias == connector.
				pathinfo.OutputConnectorAlias = (OutputTechnology)(int)key.GetValue("OutputConnectorAlias", (int)pathinfo.OutputConnector);
				pathinfo.OutputConnectorDisplayName = (String)key.GetValue("OutputConnectorDisplayName", "");
				pathinfo.IsUseOutputConnectorAlias = (((int)key.GetValue("IsOutputConnectorAlias", 0)!=0) ?  true : false);
				pathinfo.Rotation = (Rotation)(int)key.GetValue("Rotation", (int)pathinfo.Rotation);
				pathinfo.Scaling = (ScalingType)(int)key.GetValue("Scaling", (int)pathinfo.Scaling);
				pathinfo.ScanLineOrdering = (ScanlineOrdering)(int)key.GetValue("ScanLineOrdering", (int)pathinfo.ScanLineOrdering);
				pathinfo.RefreshRate = new Rational((UInt32)(int)key.GetValue("RefreshRateN", (int)pathinfo.RefreshRate.Numerator), (UInt32)(int)key.GetValue("RefreshRateD", (int)pathinfo.RefreshRate.Denominator));
				pathinfo.SourceID = (UInt32)(int)key.GetValue("SourceID", (int)pathinfo.SourceID);
				pathinfo.TargetID = (UInt32)(int)key.GetValue("TargetID", (int)pathinfo.TargetID);
				subKey = key.OpenSubKey("Source", false);
				if (subKey == null)
				{
					throw new System.Exception("Cannot Open Registry");
				}
				SourceModeInfo source = new SourceModeInfo(	(UInt32)(int)subKey.GetValue("Width", (int)pathinfo.SourceMode.Width),
																	(UInt32)(int)subKey.GetValue("Height", (int)pathinfo.SourceMode.Height),
																	(ColorFormat)subKey.GetValue("PixelFormat", (int)pathinfo.SourceMode.PixelFormat),
																	new Solvimex.Display.DataType.PointL((int)subKey.GetValue("PosX", pathinfo.SourceMode.Position.X), (int)subKey.GetValue("PosY", pathinfo.SourceMode.Position.Y)),
																	new Solvimex.Display.DataType.PointL((int)subKey.GetValue("GridX", pathinfo.SourceMode.Grid.X), (int)subKey.GetValue("GridY", pathinfo.SourceMode.Grid.Y)));
				pathinfo.SourceMode = source;
				subKey.Close();
				subKey = key.OpenSubKey("Target", false);
				if (subKey == null)
				{
					throw new System.Exception("Cannot Open Registry");
				}
				// PixelRate is unboxed straight to Int64, so it must be stored as a QWORD; any
				// other kind throws and this path is reported as unreadable.
				TargetModeInfo target = new TargetModeInfo(	(Int64)subKey.GetValue("PixelRate", pathinfo.TargetMode.PixelRate),
																	new Solvimex.Display.DataType.Rational((UInt32)(int)subKey.GetValue("hSyncFreqN", (int)pathinfo.TargetMode.hSyncFreq.Numerator), (UInt32)(int)subKey.GetValue("hSyncFreqD", (int)pathinfo.TargetMode.hSyncFreq.Denominator)),
																	new Solvimex.Display.DataType.Rational((UInt32)(int)subKey.GetValue("vSyncFreqN", (int)pathinfo.TargetMode.vSyncFreq.Numerator), (UInt32)(int)subKey.GetValue("vSyncFreqD", (int)pathinfo.TargetMode.vSyncFreq.Denominator)),
																	new Solvimex.Display.DataType.Region2D((UInt32)(int)subKey.GetValue("ActiveSizeX", (int)pathinfo.TargetMode.ActiveSize.X), (UInt32)(int)subKey.GetValue("ActiveSizeY", (int)pathinfo.TargetMode.ActiveSize.Y)),
																	new Solvimex.Display.DataType.Region2D((UInt32)(int)subKey.GetValue("TotalSizeX", (int)pathinfo.TargetMode.TotalSize.X), (UInt32)(int)subKey.GetValue("TotalSizeY", (int)pathinfo.TargetMode.TotalSize.Y)),
																	(UInt32)(int)subKey.GetValue("VideoStandard", (int)pathinfo.TargetMode.VideoStandard),
																	(ScanlineOrdering)(int)subKey.GetValue("ScanLineOrdering", (int)pathinfo.TargetMode.ScanLineOrdering));
				pathinfo.TargetMode = target;
				subKey.Close();
				subKey = key.OpenSubKey("TargetDevice", false);
				if (subKey == null)
				{
					throw new System.Exception("Cannot Open Registry");
				}
				TargetDeviceName device = new TargetDeviceName(	(OutputTechnology)(int)subKey.GetValue("OutputType", (int)pathinfo.TargetDevice.OutputType),
																			(UInt32)(int)subKey.GetValue("EdidManufactureId", (int)pathinfo.TargetDevice.EdidManufactureId),
																			(UInt32)(int)subKey.GetValue("EdidProductCodeId", (int)pathinfo.TargetDevice.EdidProductCodeId),
																			(String)subKey.GetValue("MonitorFriendlyDeviceName"),
																			(String)subKey.GetValue("MonitorDevicePath"));
				pathinfo.TargetDevice = device;
				subKey.Close();
				b = true;
			}
			catch (Exception)
			{
				b = false;
			}

			return b;
		}
		/// <summary>
		/// Creates (or opens) both the root key and its Items child, so later OpenSubKey calls on
		/// rootKeyName find an existing key.
		/// </summary>
		public virtual void SetRoot(String root)
		{
			RegistryKey key = null;
			RegistryKey subKey = null;
			//
			//	Open Root Key
			//
			key = Registry.CurrentUser.CreateSubKey(root);
			//
			//	Open Items Key
			//
			rootKeyName = root + @"\Items";
			subKey = Registry.CurrentUser.CreateSubKey(rootKeyName);
			//
			//	Close All
			//
			subKey.Close();
			key.Close();
		}
		
		/// <summary>
		/// Appends the item key names to items without clearing it first. Only subkeys are listed,
		/// so the order lists and "Generated" value stored on Items never appear as items. Returns
		/// false when Items does not exist.
		/// </summary>
		public virtual bool ListupItems(ref List<String> items)
		{
			if (rootKeyName.Length <= 0)
			{
				return false;
			}
			RegistryKey key = Registry.CurrentUser.OpenSubKey(rootKeyName, false);
			if (key != null)
			{
				String[] keys = key.GetSubKeyNames();
				for (int i = 0; i < keys.Length ; i++)
				{
					String item = keys[i];
					items.Add(item);
				}
				key.Close();
				return true;
			}
			else
			{
				return false;
			}
		}
		/// <summary>
		/// Returns false for a null or empty key, a missing item, or any item value that is absent
		/// or not a DWORD, since a null from GetValue cannot be unboxed to int.
		/// </summary>
		public virtual bool ReadItem(String key, ref DisplayItem item)
		{
			bool b = false;
			if (	(key == null) ||
					(key.Length <= 0)) {

				return false;
			}

			bool includeKey = false;
			RegistryKey keyRoot = null;
			RegistryKey keyItem = null;
			RegistryKey keyPath = null;
			try
			{
				//
				//	Read Item Information
				//
				keyRoot = Registry.CurrentUser.OpenSubKey(rootKeyName, includeKey);
				// If Items is missing, keyRoot is null here, the call throws and the catch returns
				// false.
				keyItem = keyRoot.OpenSubKey(key, true);
				if ((keyRoot != null) &&
					 (keyItem != null)) {
					//
					//	Item Information
					//
					item.Key = key;
					item.Name = (String)keyItem.GetValue("Name");
					item.Generator = (String[])keyItem.GetValue("Generator");
					item.TopologyId = (Topology)(int)keyItem.GetValue("TopologyId");
					item.IsSourceResolution = (((int)keyItem.GetValue("SourceResolution")!=0) ?  true : false);
					item.IsTargetMonitor = (((int)keyItem.GetValue("TargetMonitor") != 0) ? true : false);
					item.IsLargeDesktop = (((int)keyItem.GetValue("LargeDesktop") != 0) ? true : false);
					item.IsUseNativeMethod = (((int)keyItem.GetValue("UseNativeMethod") != 0) ? true : false);
					item.IsShown = (((int)keyItem.GetValue("Shown")!=0) ?  true : false);
					item.IsSelectable = (((int)keyItem.GetValue("Selectable")!=0) ?  true : false);
					item.IsSelected = (((int)keyItem.GetValue("Selected")!=0) ?  true : false);
					item.IsSticky = (((int)keyItem.GetValue("Sticky") != 0) ? true : false);
					item.IsFavorite = (((int)keyItem.GetValue("Favorite") != 0) ? true : false);
					//
					//	Path Information
					//
					item.Clear();	//	once clear.
					// Paths are read as Path0, Path1, ... and the loop stops at the first missing
					// index, so a gap hides all later paths; at most 128 are read. A path that
					// fails ReadPathInfo is skipped and reading continues with the next index.
					for (int i = 0; i < 128; i++)
					{
						keyPath = keyItem.OpenSubKey("Path" + i, false);
						if (keyPath == null)
						{
							break;
						}
						DisplayPathInfo pathinfo = new DisplayPathInfo();
						if (ReadPathInfo(keyPath, ref pathinfo) == true)
						{
							//	add
							item.Add(pathinfo);
						}
						keyPath.Close();
					}
					b = true;
				}
			}
			catch (Exception)
			{
				return false;
			}
			finally
			{
				if (keyItem != null)
				{
					keyItem.Close();
				}
				if (keyRoot != null)
				{
					keyRoot.Close();
				}
			}
			return b;
		}
		/// <summary>
		/// Replaces the stored item as a whole; returns false if the key is empty, Items cannot be
		/// opened, or any write throws.
		/// </summary>
		public virtual bool WriteItem(String key, DisplayItem item)
		{
			if (	(key == null) ||
					(key.Length <= 0)) {
				return false;
			}
			bool boolItem = false;
			RegistryKey keyRoot = null;
			RegistryKey keyItem = null;
			RegistryKey keyPath = null;
			try
			{
				//	delete
				DeleteItem(key);
				
				//
				//	Write Item Information
				//
				keyRoot = Registry.CurrentUser.OpenSubKey(rootKeyName, true);
				keyItem = keyRoot.CreateSubKey(key);
				if ((keyRoot != null) &&
					 (keyItem != null)) {
					//
					//	Item Information
					//
					keyItem.SetValue("Name", item.Name, RegistryValueKind.String);
					// Skipping a null Generator leaves no value, since the old key was deleted;
					// ReadItem then reads Generator back as null.
					if (item.Generator != null)
					{
						keyItem.SetValue("Generator", item.Generator, RegistryValueKind.MultiString);
					}
					keyItem.SetValue("TopologyId", (int)item.TopologyId, RegistryValueKind.DWord);
					keyItem.SetValue("SourceResolution", ((item.IsSourceResolution==true) ? 1 : 0), RegistryValueKind.DWord);
					keyItem.SetValue("TargetMonitor", ((item.IsTargetMonitor == true) ? 1 : 0), RegistryValueKind.DWord);
					keyItem.SetValue("LargeDesktop", ((item.IsLargeDesktop == true) ? 1 : 0), RegistryValueKind.DWord);
					keyItem.SetValue("UseNativeMethod", ((item.IsUseNativeMethod == true) ? 1 : 0), RegistryValueKind.DWord);
					keyItem.SetValue("Shown", ((item.IsShown==true) ? 1 : 0), RegistryValueKind.DWord);
					keyItem.SetValue("Selectable", ((item.IsSelectable==true) ? 1 : 0), RegistryValueKind.DWord);
					keyItem.SetValue("Selected", ((item.IsSelected==true) ? 1 : 0), RegistryValueKind.DWord);
					keyItem.SetValue("Sticky", ((item.IsSticky == true) ? 1 : 0), RegistryValueKind.DWord);
					keyItem.SetValue("Favorite", ((item.IsFavorite == true) ? 1 : 0), RegistryValueKind.DWord);
					//
					//	Path Information
					//
					for (int i = 0; i < item.Count; i++)
					{
						keyPath = keyItem.CreateSubKey("Path" + i);
						if (keyPath == null)
						{
							throw new System.Exception("Cannot Write Registry Key=" + key);
						}
						DisplayPathInfo pathinfo = item[i];
						WritePathInfo(keyPath, pathinfo);
						keyPath.Close();
					}
					boolItem = true;
				}
				else
				{
					throw new System.Exception("Cannot Open Registry Key=" + key);
				}
			}
			catch (Exception)
			{
				boolItem = false;
			}
			finally
			{
				if (keyItem != null)
				{
					keyItem.Close();
				}
				if (keyRoot != null)
				{
					keyRoot.Close();
				}
			}
			return boolItem;
		}
		/// <summary>
		/// Appends the multi-string value named key on the Items key to orders. GetValueKind throws
		/// when the value does not exist, which the catch turns into false; a value of another kind
		/// also gives false.
		/// </summary>
		public virtual bool ReadKeys(String key, ref List<String> orders)
		{
			RegistryKey keyRoot = null;
			bool b = false;
			try
			{
				keyRoot = Registry.CurrentUser.OpenSubKey(rootKeyName, false);
				if ((keyRoot != null) &&
					  (keyRoot.GetValueKind(key) == RegistryValueKind.MultiString))
				{
					orders.AddRange((String[])keyRoot.GetValue(key));
					//	Close!
					keyRoot.Close();
					b = true;
				}
			}
			catch (System.Exception)
			{
			}
			finally
			{
				if (keyRoot != null)
				{
					keyRoot.Close();
				}
			}
			return b;
		}
		/// <summary>
		/// Stores orders as a multi-string value on the Items key, overwriting any existing value
		/// of that name.
		/// </summary>
		public virtual bool WriteKeys(String key, List<String> orders)
		{
			RegistryKey keyRoot = null;
			bool b = false;
			try
			{
				keyRoot = Registry.CurrentUser.OpenSubKey(rootKeyName, true);
				if (keyRoot != null) {
					keyRoot.SetValue(key, orders.ToArray(), RegistryValueKind.MultiString);
					//	Close!
					keyRoot.Close();
					b = true;
				}
			}
			catch (System.Exception)
			{
			}
			finally
			{
				if (keyRoot != null)
				{
					keyRoot.Close();
				}
			}
			return b;
		}
		
		/// <summary>
		/// Returns true only if the item existed and its whole subtree was removed. The item key is
		/// opened just to test that it exists and is closed before deletion.
		/// </summary>
		public virtual bool DeleteItem(String key)
		{
			RegistryKey keyRoot = null;
			RegistryKey keyItem = null;
			bool b;
			//	Open
			if (	(key == null) ||
					(key.Length <= 0)) {
				return false;
			}
			b = false;
			try
			{
				keyRoot = Registry.CurrentUser.OpenSubKey(rootKeyName, true);
				if ((keyRoot != null) &&
					 ((keyItem = keyRoot.OpenSubKey(key, true)) != null))
				{
					keyItem.Close();
					keyRoot.DeleteSubKeyTree(key);
					//	Close!
					keyRoot.Close();
					b = true;
				}
			}
			catch (System.Exception)
			{
			}
			finally
			{
				if (keyRoot != null)
				{
					keyRoot.Close();
				}
			}
			return b;
		}
		/// <summary>
		/// Changes only the stored "Name" value; the item's registry key name stays the same, so
		/// callers keep using the old key. Items is opened read-only while the item itself is
		/// opened writable.
		/// </summary>
		public virtual bool RenameItem(String key, String name)
		{
			RegistryKey keyRoot = null;
			RegistryKey keyItem = null;
			bool b;
			if (	(key == null) ||
					(key.Length <= 0)) {
				return false;
			}
			b = false;
			try
			{
				keyRoot = Registry.CurrentUser.OpenSubKey(rootKeyName, false);
				keyItem = keyRoot.OpenSubKey(key, true);
				if ((keyRoot != null) &&
					 (keyItem != null))
				{
					keyItem.SetValue("Name", name, RegistryValueKind.String);
					b = true;
				}
				else
				{
					throw new System.Exception("Cannot Open Registry Key=" + key);
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				if (keyItem != null)
				{
					keyItem.Close();
				}
				if (keyRoot != null)
				{
					keyRoot.Close();
				}
			}
			return b;
		}
		/// <summary>
		/// The result goes into b; the return value only tells whether the read worked. A missing
		/// "Generated" value reads as 0, so b becomes false and the method still returns true. A
		/// value of another type throws and leaves b unchanged.
		/// </summary>
		public virtual bool IsGenerated(ref bool b)
		{
			RegistryKey keyRoot = null;
			bool bRead = false;
			try
			{
				keyRoot = Registry.CurrentUser.OpenSubKey(rootKeyName, false);
				Int32 i = (Int32)keyRoot.GetValue("Generated", 0);
				if (i == 0)
				{
					b = false;
				}
				else
				{
					b = true;
				}
				bRead = true;
			}
			catch (System.Exception)
			{
			}
			finally
			{
				if (keyRoot != null)
				{
					keyRoot.Close();
				}
			}
			return bRead;
		}
		public virtual bool SetGenerated(bool b)
		{
			RegistryKey keyRoot = null;
			bool bRead = false;
			try
			{
				keyRoot = Registry.CurrentUser.OpenSubKey(rootKeyName, true);
				// A boxed int is stored as a DWORD, the kind IsGenerated unboxes.
				keyRoot.SetValue("Generated", ((b == true) ? 1 : 0));
				bRead = true;
			}
			catch (System.Exception)
			{
			}
			finally
			{
				if (keyRoot != null)
				{
					keyRoot.Close();
				}
			}
			return bRead;
		}
		/// <summary>
		/// Deletes every item subtree under Items but no values on Items itself, so the order lists
		/// and the "Generated" flag survive. Returns false if Items cannot be opened or a deletion
		/// throws, possibly after some items are gone.
		/// </summary>
		public virtual bool ClearItems()
		{
			RegistryKey key = null;
			bool b;
			String[] keys;
			String strItem;

			b = false;
			try
			{
				key = Registry.CurrentUser.OpenSubKey(rootKeyName, true);
				if (key != null)
				{
					keys = key.GetSubKeyNames();
					for (int i=0; i<keys.Length; i++)
					{
						strItem = keys[i];
						key.DeleteSubKeyTree(strItem);
					}
					//	Close!
					key.Close();
					b = true;
				}
			}
			catch (System.Exception)
			{
			}
			finally
			{
				if (key != null)
				{
					key.Close();
				}
			}
			return b;
		}
	}
}
