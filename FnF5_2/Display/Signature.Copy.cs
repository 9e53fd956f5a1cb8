/*
 * Holds only string constants: six backslash-separated paths, four of which extend
 * DisplayConfigRootKey exactly, plus eight short names such as Order, internal and clone.
 */
using Solvimex.Display.DataType;
using Solvimex.Display.Generics;

namespace Solvimex.Display
{
	internal class Signature
	{
		/// <summary>
		/// Being const, each value is compiled into every place that uses it.
		/// </summary>
		public const string DisplayConfigRootKey = @"Software\SOLVIMEX\DisplayConfig";
		public const string DisplayConfigCacheRootKey = @"Software\SOLVIMEX\DisplayConfig\Cache";
		public const string DisplayConfigItemKey = @"Software\SOLVIMEX\DisplayConfig\Items";
		public const string DisplayConfigAutoSaveRootKey = @"Software\SOLVIMEX\DisplayConfig\AutoSave";
		public const string DisplayConfigZoomRootKey = @"Software\SOLVIMEX\DisplayConfig\Zoom";
		public const string DisplayConfigWorkaroundKey = @"Software\Solvimex\DisplayConfig\WA";
		public const string DisplayConfigOrderValue = @"Order";
		public const string DisplayConfigDeviceInternalKey = @"internal";
		public const string DisplayConfigDeviceExtendKey = @"extend";
		public const string DisplayConfigDeviceSwitchKey = @"switch";
		public const string DisplayConfigDeviceCloneKey = @"clone";
		public const string DisplayConfigDeviceExternalKey = @"external";
		public const string DisplayConfigDeviceConfKey = @"conf";
		public const string DisplayConfigDeviceSaveKey = @"save";
	}
}
