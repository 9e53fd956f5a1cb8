using System;
using System.Windows;
using TDUNotify;
using System.Threading;
using System.Globalization;
using TDUNotify.Cultures;
using System.Reflection;
using System.IO;
using System.Windows.Forms;

namespace TDUNotify
{
    internal enum ARGMODE
    {
        MODE_DEFAULT,
        MODE_CONF,
        MODE_WARNING,
        MODE_INSTALL,
        MODE_DEBUG,
        MODE_DEBUG_TRAY,
    };

    internal enum Optionslocale
    {
        none,
        locale,
    }

    static class Option
    {
        public static ARGMODE argMode;
        public static Optionslocale option;
    }

    public class App : System.Windows.Application
    {
        private static Mutex _mutex = null;

        protected override void OnExit(ExitEventArgs e)
        {
            if (null == _mutex) return;

            _mutex.ReleaseMutex();
            _mutex.Close();
            _mutex = null;
        }

        protected override void OnStartup(System.Windows.StartupEventArgs e)
        {
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(SolvimexDisplayResolveEventHandler);
                        
            _mutex = new Mutex(false, "TDUNotify-mutex");
            if (_mutex.WaitOne(0, false) == false)
            {
                _mutex.Close();
                _mutex = null;
                Shutdown();
                return;
            }

            TDUNotify.Option.argMode = ARGMODE.MODE_DEFAULT;
            foreach (string arg in e.Args)
            {
                switch (arg)
                {
                    case "/c":
                        TDUNotify.Option.argMode = TDUNotify.ARGMODE.MODE_CONF;
                        break;
                    case "/w":
                        TDUNotify.Option.argMode = TDUNotify.ARGMODE.MODE_WARNING;
                        break;
                    case "/d":
                        TDUNotify.Option.argMode = TDUNotify.ARGMODE.MODE_DEBUG;
                        break;
                    case "/dt":
                        TDUNotify.Option.argMode = TDUNotify.ARGMODE.MODE_DEBUG_TRAY;
                        break;
                    case "/locale":
                        TDUNotify.Option.option = Optionslocale.locale;
                        break;
                    default:
                        if(TDUNotify.Option.option == Optionslocale.locale)
                        {
                            try
                            {
                                CultureInfo ci = CultureInfo.CreateSpecificCulture(arg);
                                Thread.CurrentThread.CurrentUICulture = ci;
                            }
                            catch(System.Exception)
                            { }
                        }
                        break;
                }
            }

            if (TDUNotify.Option.argMode == ARGMODE.MODE_CONF)
            {
                if ( DisplayTool.IsDisappearConfigurationMessage() )
                {
                    Shutdown();
                    return;
                }
                else if (!DisplayTool.IsAlwaysShowConfigurationMessage() && !DisplayTool.IsNewConnectorAvailable())
                {
                    Shutdown();
                    return;
                }
            }
			else if(TDUNotify.Option.argMode == ARGMODE.MODE_WARNING)
			{
				if (DisplayTool.IsDisappearWarningMessage())
				{
					Shutdown();
					return;
				}
			}

            if (TDUNotify.Option.argMode == ARGMODE.MODE_DEBUG)
            {
                NotifyForm aNotifyForm = new NotifyForm();
                aNotifyForm.Show();
            }
            else
            {
                NotifyForm aNotifyForm = new NotifyForm();
                aNotifyForm.Show();
            }
        }

        private static System.Reflection.Assembly SolvimexDisplayResolveEventHandler(object sender, System.ResolveEventArgs args)
        {
            if (args.Name.StartsWith("FnF5_2.proxy", StringComparison.OrdinalIgnoreCase))
            {
                string directoryPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                string dllpath = System.IO.Path.Combine(directoryPath, "FnF5_2.dll");
                if (!File.Exists(dllpath))
                {
                    dllpath = System.IO.Path.Combine(Directory.GetParent(directoryPath).FullName, "FnF5_2.dll");
                }
                try
                {
                    return System.Reflection.Assembly.LoadFile(dllpath);
                }
                catch(System.Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.ToString());
                }
            }
            return null;
        }

        /// <summary>
        /// カルチャー変更
        /// </summary>
        /// <param name="ci">カルチャー情報</param>
        public void ChangeCulture(CultureInfo ci)
        {
            CultureResources.ChangeCulture(ci);
        }

        /// <summary>
        /// Application Entry Point.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.STAThreadAttribute()]
        public static void Main()
        {
            TDUNotify.App app = new TDUNotify.App();
            app.Run();
        }
    }
}
