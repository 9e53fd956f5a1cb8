/*
 * Names the registry paths and value names used to store display configuration, with cache, item,
 * auto-save, zoom and workaround keys beneath one DisplayConfig root.
 */
namespace Solvimex.Display
{
	class Signature
	{
        #region Registory
        public const string DisplayConfigRootKey = @"Software\SOLVIMEX\DisplayConfig";
        public const string DisplayConfigCacheRootKey = @"Software\SOLVIMEX\DisplayConfig\Cache";

        public const string DisplayConfigItemKey = @"Software\SOLVIMEX\DisplayConfig\Items";
        public const string DisplayConfigAutoSaveRootKey = @"Software\SOLVIMEX\DisplayConfig\AutoSave";
        public const string DisplayConfigZoomRootKey = @"Software\SOLVIMEX\DisplayConfig\Zoom";
        /// <summary>
        /// Registry key names are case-insensitive, so this differently cased path still falls
        /// under the same DisplayConfig root.
        /// </summary>
        public const string DisplayConfigWorkaroundKey = @"Software\Solvimex\DisplayConfig\WA";

        public const string DisplayConfigOrderValue = "Order";

        /// <summary>
        /// These and the following names are bare strings with no registry path, unlike the keys
        /// above.
        /// </summary>
        public const string DisplayConfigDeviceInternalKey = "internal";
        public const string DisplayConfigDeviceExtendKey = "extend";
        public const string DisplayConfigDeviceSwitchKey = "switch";
        public const string DisplayConfigDeviceCloneKey = "clone";
        public const string DisplayConfigDeviceExternalKey = "external";
        public const string DisplayConfigDeviceConfKey = "conf";
        public const string DisplayConfigDeviceSaveKey = "save";
        #endregion


	}
}
