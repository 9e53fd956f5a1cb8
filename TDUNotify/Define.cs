/*
 * Constants shared across the notifier: two Win32 error codes, the names and launch options of the
 * configuration tools it starts, its AppUserModelID, and the image file names for the
 * configuration and warning notices.
 */
namespace TDUNotify
{
    public class Define
    {
        public const int ERROR_FILE_NOT_FOUND = 2;  // ファイルが見つかりませんでした。
        public const int ERROR_ACCESS_DENIED = 5;   // 拒否されました。

        public const string TDUapp = @"tosSmartView"; // 起動するアプリケーション名
        public const string TDUappOp = @"/launch Solvimex.Display.Configuration";    // 起動するアプリケーションのオプション

        public const string AppID = "Solvimex.Display.TDUNotify";  // AppUserModelID
       
        //--------------------
        //復旧用共通定義
        //--------------------
        public const string TDUappWin7 = @"DisplayConf.exe";    // TDU-PCT
        /// <summary>
        /// Recovery launch options passed to TDUappWin7; the configuration and warning cases each
        /// use their own option string.
        /// </summary>
        public const string TDUappOpConfWin7 = @"\OutputConf 65562";    // 復旧用起動オプション
		public const string TDUappOpWarnWin7 = @"/notify Solvimex.Display.Configuration /notifyopt warn";    // 復旧対象ロスト時の起動オプション

        public const string IMAGE_CONF = @"Bitmap1.png";
		public const string IMAGE_WARN = @"Bitmap2.png";
    }
}
