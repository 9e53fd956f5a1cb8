/*
 * Tests DisplayTool's choices about when to show notices, read from registry settings and the
 * machine description, along with its port groups and NotifyForm's texts, placement and click.
 * Registry settings are cleared around each test. A temporary directory is put at the front of
 * PATH, where Tool drops shell scripts that record their arguments, so the command a click
 * launches can be read back with Wait.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Solvimex.Display.MessageWindow.Defines;
using TDUNotify;
using Xunit;

namespace FnF5_2.Tests
{
    public class NotifyTests : IDisposable
    {
        const string Settings = @"Software\SOLVIMEX\DisplayUtility\Solvimex.Display.Configuration";
        /// <summary>
        /// Each test instance gets a fresh directory; scripts placed in it are found first because
        /// its path is prepended to PATH.
        /// </summary>
        readonly string bin = Path.Combine(Path.GetTempPath(), "tdu-bin-" + Guid.NewGuid().ToString("N"));
        readonly string path = Environment.GetEnvironmentVariable("PATH");

        public NotifyTests()
        {
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\SOLVIMEX", false);
            Directory.CreateDirectory(bin);
            // ":" is the Unix PATH separator, which matches the /bin/sh scripts that Tool writes.
            Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
        }

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\SOLVIMEX", false);
            Environment.SetEnvironmentVariable("PATH", path);
            Directory.Delete(bin, true);
        }

        static void Set(string name, object value, RegistryValueKind kind)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Settings))
            {
                key.SetValue(name, value, kind);
            }
        }

        [Fact]
        public void ConfigurationNoticeDecision()
        {
            Assert.False(DisplayTool.IsDisappearConfigurationMessage());
            // A string "1" is not read as set; the DWORD 1 is.
            Set("DisappearConfigurationMessage", "1", RegistryValueKind.String);
            Assert.False(DisplayTool.IsDisappearConfigurationMessage());
            Set("DisappearConfigurationMessage", 1, RegistryValueKind.DWord);
            Assert.True(DisplayTool.IsDisappearConfigurationMessage());
            Set("AlwaysShowConfigurationMessage", 0, RegistryValueKind.DWord);
            Assert.False(DisplayTool.IsAlwaysShowConfigurationMessage());
            // A DWORD of 0 is off and 2 is on, so this setting is not limited to the value 1.
            Set("AlwaysShowConfigurationMessage", 2, RegistryValueKind.DWord);
            Assert.True(DisplayTool.IsAlwaysShowConfigurationMessage());

            using (Machine m = new Machine(DisplayStandInTests.Laptop))
            {
                // The first call reports the described monitors as new; the second call finds them
                // already recorded.
                Assert.True(DisplayTool.IsNewConnectorAvailable());
                Assert.False(DisplayTool.IsNewConnectorAvailable());
            }
            // A different monitor name and second number on the HDMI line count as a new
            // connector.
            using (new Machine(DisplayStandInTests.Laptop.Replace("Office Monitor", "Other").Replace("2002", "2003")))
            {
                Assert.True(DisplayTool.IsNewConnectorAvailable());
            }
        }

        [Fact]
        public void WarningNoticeDecision()
        {
            Assert.False(DisplayTool.IsDisappearWarningMessage());
            // For the warning setting, -1 does not count as set, while 1 does.
            Set("DisappearWarningMessage", -1, RegistryValueKind.DWord);
            Assert.False(DisplayTool.IsDisappearWarningMessage());
            Set("DisappearWarningMessage", 1, RegistryValueKind.DWord);
            Assert.True(DisplayTool.IsDisappearWarningMessage());
        }

        [Fact]
        public void PortListsFromTheBIOSGroups()
        {
            // Group 1: DisplayPort (priority 0) and HDMI (priority 1); group 2: DVI alone.
            using (new Machine("ports 0011 0002 0 0  0021 0003 0 0  0001 0001 0 0  0010 0 0 0\n"))
            {
                List<List<DisplayDevice>> groups = DisplayTool.GetExculusivePorts();
                Assert.Single(groups);
                Assert.Equal(new[] { DisplayDevice.HDMI, DisplayDevice.DisplayPort }, groups[0].ToArray());
                // For this description the excluded-port list is null rather than empty.
                Assert.Null(DisplayTool.GetExculusivedPorts());
            }
            using (new Machine("ports 0011 0 0 0  0021 0 0 0  0011 0 0 0  0010 0 0 0\n"))
            {
                Assert.Equal(new[] { DisplayDevice.DisplayPort, DisplayDevice.HDMI }, DisplayTool.GetExculusivedPorts().ToArray());
            }
            // With no ports line, both lists come back empty, not null.
            using (new Machine("ec 0 1\n"))
            {
                Assert.Empty(DisplayTool.GetExculusivePorts());
                Assert.Empty(DisplayTool.GetExculusivedPorts());
            }
        }

        /// <summary>
        /// Writes a shell script that saves its arguments to a ".args" file next to it, clears its
        /// attributes and marks it executable. Returns the args path for Wait to read.
        /// </summary>
        string Tool(string name)
        {
            string script = Path.Combine(bin, name);
            File.WriteAllText(script, "#!/bin/sh\necho \"$@\" > \"" + script + ".args\"\n");
            File.SetAttributes(script, FileAttributes.Normal);
            System.Diagnostics.Process.Start("chmod", "+x " + script).WaitForExit();
            return script + ".args";
        }

        static string Click(ARGMODE mode, out string text, out bool image)
        {
            // The mode is static and must be set before the form is built, because the texts and
            // image are read right after construction.
            Option.argMode = mode;
            using (NotifyForm form = new NotifyForm())
            {
                text = form.Text + "|" + form.Controls["message"].Text + "|" + form.Controls["click"].Text;
                image = ((PictureBox)form.Controls["picture"]).Image != null;
                Rectangle area = Screen.PrimaryScreen.WorkingArea;
                // The notice must lie within the working area, with its bottom-right corner on the
                // area's corner.
                Assert.True(area.Contains(form.Bounds));
                Assert.Equal(new Point(area.Right, area.Bottom), new Point(form.Right, form.Bottom));
                // OnClick is protected, so reflection raises the click on the "click" control. A
                // form that closes itself in response reports "closed".
                typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(form.Controls["click"], new object[] { EventArgs.Empty });
                return form.IsDisposed ? "closed" : "open";
            }
        }

        static string Wait(string file)
        {
            // Polls up to 100 times at 50 ms, about five seconds, then waits another 50 ms so the
            // script has finished writing.
            for (int i = 0; i < 100 && !File.Exists(file); i++) System.Threading.Thread.Sleep(50);
            System.Threading.Thread.Sleep(50);
            return File.ReadAllText(file).Trim();
        }

        [Fact]
        public void NoticeShowsItsModeAndAClickStartsTheTool()
        {
            string text;
            bool image;
            // Only the DisplayConf.exe script exists here, and the configuration click must run
            // it.
            string fallback = Tool("DisplayConf.exe");
            Assert.Equal("closed", Click(ARGMODE.MODE_CONF, out text, out image));
            Assert.Equal("TDUNotify|ノートPCのMiracast電波が検出されました|クリック", text);
            Assert.True(image);
            Assert.EndsWith("OutputConf 65562", Wait(fallback));

            // The args file is removed so that Wait sees only the next click's arguments.
            File.Delete(fallback);
            Click(ARGMODE.MODE_WARNING, out text, out image);
            Assert.Equal("TDUNotify|ノートPCのMiracast電波はロストしています|クリック", text);
            Assert.Equal("/notify Solvimex.Display.Configuration /notifyopt warn", Wait(fallback));

            // Once this second script exists, the warning click is expected to run it with
            // /launch.
            string tool = Tool("tosSmartView");
            Click(ARGMODE.MODE_WARNING, out text, out image);
            Assert.Equal("/launch Solvimex.Display.Configuration", Wait(tool));

            // With the directory emptied, LaunchTool reports failure.
            Directory.Delete(bin, true);
            Directory.CreateDirectory(bin);
            Assert.False(NotifyForm.LaunchTool());
        }
    }
}
