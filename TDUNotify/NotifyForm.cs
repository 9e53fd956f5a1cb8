/*
 * Shows a small, always-on-top notice at the bottom right of the primary screen's working area.
 * Its caption, text and image are picked by the warning or configuration mode read from Option. A
 * click on the form or on any of its three controls launches a tool and closes the form. Closing
 * the form ends whichever application framework is running, WPF or Windows Forms.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace TDUNotify
{
    /// <summary>
    /// The notice: the caption, the text and image of the mode (configuration or warning) and the
    /// click hint. A click starts the display configuration tool, or the older tool where the first
    /// is not found; closing the notice ends the application.
    /// </summary>
    public class NotifyForm : Form
    {
        private readonly Label message = new Label();
        private readonly PictureBox picture = new PictureBox();
        private readonly Label click = new Label();

        public NotifyForm()
        {
            // The mode is read once here, so later changes to Option.argMode do not change the
            // text or image; LaunchTool reads the mode again.
            bool warning = (Option.argMode == ARGMODE.MODE_WARNING);
            string folder = Path.GetDirectoryName(typeof(NotifyForm).Assembly.Location);

            this.Text = Properties.Resources.Plugin_Caption;
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.ClientSize = new Size(360, 96);
            this.StartPosition = FormStartPosition.Manual;
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            // Width and Height include the tool-window border, so the whole window sits in the
            // working area's corner, not just its client area.
            this.Location = new Point(area.Right - this.Width, area.Bottom - this.Height);
            this.TopMost = true;

            this.picture.Name = "picture";
            this.picture.Bounds = new Rectangle(8, 8, 64, 64);
            this.picture.SizeMode = PictureBoxSizeMode.Zoom;
            string image = Path.Combine(folder, warning ? Define.IMAGE_WARN : Define.IMAGE_CONF);
            // A missing image file leaves the picture box empty instead of throwing.
            if (File.Exists(image))
            {
                this.picture.Image = Image.FromFile(image);
            }

            this.message.Name = "message";
            this.message.Bounds = new Rectangle(80, 8, 272, 48);
            this.message.Text = warning ? Properties.Resources.Toast_Warning : Properties.Resources.Toast_Configuration;

            this.click.Name = "click";
            this.click.Bounds = new Rectangle(80, 64, 272, 24);
            this.click.Text = Properties.Resources.Toast_Click;

            this.Controls.AddRange(new Control[] { this.picture, this.message, this.click });
            // The form itself is added to the list, so a click on the bare form also reaches the
            // handler.
            foreach (Control c in this.Controls.Cast<Control>().Concat(new Control[] { this }))
            {
                c.Click += this.OnNoticeClick;
            }
            this.FormClosed += this.OnNoticeClosed;
        }

        private void OnNoticeClick(object sender, EventArgs e)
        {
            LaunchTool();
            // The form closes whether or not a tool started.
            this.Close();
        }

        /// <summary>
        /// Starts the configuration tool; where it is not found, the older tool with the option of
        /// the mode. False when neither starts.
        /// </summary>
        public static bool LaunchTool()
        {
            try
            {
                Start(Define.TDUapp, Define.TDUappOp);
                return true;
            }
            catch (Win32Exception ex)
            {
                // Only file-not-found moves on to the older tool; any other start error returns
                // false at once.
                if (ex.NativeErrorCode != Define.ERROR_FILE_NOT_FOUND)
                {
                    return false;
                }
            }
            try
            {
                Start(Define.TDUappWin7, Option.argMode == ARGMODE.MODE_WARNING ? Define.TDUappOpWarnWin7 : Define.TDUappOpConfWin7);
                return true;
            }
            catch (Win32Exception)
            {
                return false;
            }
        }

        private static void Start(string file, string arguments)
        {
            ProcessStartInfo start = new ProcessStartInfo(file, arguments);
            start.UseShellExecute = false;
            // With UseShellExecute off, the file is run directly as an executable. Disposing the
            // Process at once releases its handle but neither waits for the tool nor stops it.
            Process.Start(start).Dispose();
        }

        private void OnNoticeClosed(object sender, FormClosedEventArgs e)
        {
            // A loaded PresentationFramework is taken as the sign that a WPF Application may be
            // running.
            if (AppDomain.CurrentDomain.GetAssemblies().Any(a => a.GetName().Name == "PresentationFramework"))
            {
                ShutdownApp();
            }
            else
            {
                System.Windows.Forms.Application.Exit();
            }
        }

        /// <summary>
        /// The method is kept out of line, so the WPF types it names are resolved only when it is
        /// compiled, which happens only on the WPF branch.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ShutdownApp()
        {
            // Current is null when no WPF Application object exists.
            if (System.Windows.Application.Current != null)
            {
                System.Windows.Application.Current.Shutdown();
            }
        }
    }
}
