/*
 * Stores one display path in the registry. The path's own fields go as values on the given key,
 * and its source mode, target mode and target device each go to their own subkey. Enums, flags and
 * unsigned numbers become DWORDs, and text becomes string values.
 */
using Microsoft.Win32;
using System;
using Solvimex.Display.DataType;

namespace Solvimex.Display.Storage.RegistryKeyDB
{
	partial class StorageRegistryKey
	{
		/// <summary>
		/// Writes one path as ReadPathInfo reads it: the path values on the "PathN" key and the
		/// "Source", "Target" and "TargetDevice" subkeys. UInt32 values are stored as DWORDs bit
		/// for bit, the pixel rate as a QWORD.
		/// </summary>
		private void WritePathInfo(RegistryKey key, DisplayPathInfo pathinfo)
		{
			key.SetValue("AdapterDevicePath", pathinfo.AdapterDevicePath, RegistryValueKind.String);
			// Enum values are written as their int codes, so a negative code such as Unknown (-2)
			// is stored as the DWORD 0xFFFFFFFE.
			key.SetValue("OutputConnector", (int)pathinfo.OutputConnector, RegistryValueKind.DWord);
			key.SetValue("OutputConnectorAlias", (int)pathinfo.OutputConnectorAlias, RegistryValueKind.DWord);
			// A null name is written as an empty string because RegistryKey.SetValue does not
			// accept null.
			key.SetValue("OutputConnectorDisplayName", pathinfo.OutputConnectorDisplayName ?? "", RegistryValueKind.String);
			// The bool is stored as 1 or 0.
			key.SetValue("IsOutputConnectorAlias", pathinfo.IsUseOutputConnectorAlias ? 1 : 0, RegistryValueKind.DWord);
			key.SetValue("Rotation", (int)pathinfo.Rotation, RegistryValueKind.DWord);
			key.SetValue("Scaling", (int)pathinfo.Scaling, RegistryValueKind.DWord);
			key.SetValue("ScanLineOrdering", (int)pathinfo.ScanLineOrdering, RegistryValueKind.DWord);
			// unchecked keeps the 32 bits of a uint above int.MaxValue: 4294967295 is written as
			// -1, the same DWORD 0xFFFFFFFF.
			key.SetValue("RefreshRateN", unchecked((int)pathinfo.RefreshRate.Numerator), RegistryValueKind.DWord);
			key.SetValue("RefreshRateD", unchecked((int)pathinfo.RefreshRate.Denominator), RegistryValueKind.DWord);
			key.SetValue("SourceID", unchecked((int)pathinfo.SourceID), RegistryValueKind.DWord);
			key.SetValue("TargetID", unchecked((int)pathinfo.TargetID), RegistryValueKind.DWord);

			// CreateSubKey opens the subkey if it already exists, so earlier values are
			// overwritten in place; each using block closes its subkey handle.
			using (RegistryKey source = key.CreateSubKey("Source"))
			{
				source.SetValue("Width", unchecked((int)pathinfo.SourceMode.Width), RegistryValueKind.DWord);
				source.SetValue("Height", unchecked((int)pathinfo.SourceMode.Height), RegistryValueKind.DWord);
				source.SetValue("PixelFormat", (int)pathinfo.SourceMode.PixelFormat, RegistryValueKind.DWord);
				// Positions are signed and written as they are, so a display at a negative X keeps
				// that value.
				source.SetValue("PosX", pathinfo.SourceMode.Position.X, RegistryValueKind.DWord);
				source.SetValue("PosY", pathinfo.SourceMode.Position.Y, RegistryValueKind.DWord);
				source.SetValue("GridX", pathinfo.SourceMode.Grid.X, RegistryValueKind.DWord);
				source.SetValue("GridY", pathinfo.SourceMode.Grid.Y, RegistryValueKind.DWord);
			}
			using (RegistryKey target = key.CreateSubKey("Target"))
			{
				TargetModeInfo mode = pathinfo.TargetMode;
				target.SetValue("PixelRate", mode.PixelRate, RegistryValueKind.QWord);
				target.SetValue("hSyncFreqN", unchecked((int)mode.hSyncFreq.Numerator), RegistryValueKind.DWord);
				target.SetValue("hSyncFreqD", unchecked((int)mode.hSyncFreq.Denominator), RegistryValueKind.DWord);
				target.SetValue("vSyncFreqN", unchecked((int)mode.vSyncFreq.Numerator), RegistryValueKind.DWord);
				target.SetValue("vSyncFreqD", unchecked((int)mode.vSyncFreq.Denominator), RegistryValueKind.DWord);
				target.SetValue("ActiveSizeX", unchecked((int)mode.ActiveSize.X), RegistryValueKind.DWord);
				target.SetValue("ActiveSizeY", unchecked((int)mode.ActiveSize.Y), RegistryValueKind.DWord);
				target.SetValue("TotalSizeX", unchecked((int)mode.TotalSize.X), RegistryValueKind.DWord);
				target.SetValue("TotalSizeY", unchecked((int)mode.TotalSize.Y), RegistryValueKind.DWord);
				target.SetValue("VideoStandard", unchecked((int)mode.VideoStandard), RegistryValueKind.DWord);
				target.SetValue("ScanLineOrdering", (int)mode.ScanLineOrdering, RegistryValueKind.DWord);
			}
			using (RegistryKey device = key.CreateSubKey("TargetDevice"))
			{
				TargetDeviceName name = pathinfo.TargetDevice;
				device.SetValue("OutputType", (int)name.OutputType, RegistryValueKind.DWord);
				device.SetValue("EdidManufactureId", unchecked((int)name.EdidManufactureId), RegistryValueKind.DWord);
				device.SetValue("EdidProductCodeId", unchecked((int)name.EdidProductCodeId), RegistryValueKind.DWord);
				device.SetValue("MonitorFriendlyDeviceName", name.MonitorFriendlyDeviceName, RegistryValueKind.String);
				device.SetValue("MonitorDevicePath", name.MonitorDevicePath, RegistryValueKind.String);
			}
		}
	}
}
