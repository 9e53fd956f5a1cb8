/*
 * Static helpers that decide whether a notice should be shown and which display outputs go
 * together. The three registry readers check one per-user key and treat a missing key, a missing
 * or non-integer value, or any exception as false; App.OnStartup uses them to shut down early in
 * /c and /w modes. IsNewConnectorAvailable counts display paths that are not yet saved and saves
 * them inside a DisplayManager transaction. The two BIOS readers walk the digital port groups in
 * key order and map each connector's OutputTechnology to a DisplayDevice, returning an empty list,
 * a partial list or null when the BIOS data is unavailable or a call fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solvimex.Display;
using Solvimex.Display.DataType;
using Solvimex.Display.MessageWindow.Defines;
using Microsoft.Win32;
using Solvimex.BIOS;


namespace TDUNotify
{
    public class DisplayTool
    {
        //--------------------
        //新しい出力コネクタの有無
        //--------------------
        public static bool IsNewConnectorAvailable()
        {
            // Counts only paths that were unsaved and were then saved successfully; a failed save
            // leaves the path uncounted.
            int NumberNewConnectorAvailable = 0;
            using (Solvimex.Display.DisplayManager mgr = new Solvimex.Display.DisplayManager())
            {
                try
                {
                    // The lookups and saves run in Modified mode; the finally block puts the
                    // manager back to None even if a call throws.
                    mgr.SetTransaction(TransactionMode.Modified);

                    DisplayItem item = mgr.GetAvailableDisplays();
                    foreach (DisplayPathInfo info in item)
                    {
                        //Sourceが有ってOutputConnectorが-214748364(OutputTechnology::Invalid)のデータは無視する
                        if (info.OutputConnector != OutputTechnology.Invalid && mgr.IsSavedDisplayPathInfo(info) == false)
                        {
                            if (mgr.SaveDisplahPathInfo(info) == true)
                            {
                                NumberNewConnectorAvailable++;
                            }
                        }
                    }
                }
                finally
                {
                    mgr.SetTransaction(TransactionMode.None);
                }
            }

            // There is no catch here, so an exception from DisplayManager reaches the caller after
            // the transaction is reset; otherwise the result is true when at least one new path
            // was saved.
            return (NumberNewConnectorAvailable > 0);
        }

        //--------------------
        //出力デバイス組み合わせ取得(チルト用)
        //--------------------
        public static List<List<DisplayDevice>> GetExculusivePorts()
        {
            // Stays empty when the BIOS lacks port info or returns null; if an exception is
            // thrown, the groups collected so far are returned.
            List<List<DisplayDevice>> ExclusivePortsList = new List<List<DisplayDevice>>();

            using (BIOSHandler bios = new BIOSHandler())
            {
                try
                {
                    //ＢＩＯＳオブジェクト取得
                    if (bios.IsSupportGetDigitalDisplayPortInfo() == false)
                    {
                        return ExclusivePortsList;
                    }

                    SortedDictionary<int, DigitalDisplayGroupInfo> PortsInformation = bios.GetDigitalDisplayPortInfo();
                    if (PortsInformation == null)
                    {
                        return ExclusivePortsList;
                    }

                    //出力グループは、ビデオコントローラーごとのグループ
                    foreach (KeyValuePair<int, DigitalDisplayGroupInfo> group in PortsInformation)
                    {
                        // A group with zero or one connector is skipped, so every list that is
                        // added comes from a group with at least two connectors.
                        if (group.Value.Connectors.Count <= 1)
                        {
                            continue;
                        }

                        List<DisplayDevice> DevicesList = new List<DisplayDevice>();
                        foreach (KeyValuePair<int, DigitalDisplayPortInfo> Connector in group.Value.Connectors)
                        {
                            // Technologies outside these five are dropped, so a two-connector
                            // group with one unmapped connector yields a one-element list, and a
                            // group with none mapped adds an empty list.
                            switch (Connector.Value.OutputConnector)
                            {
                                case OutputTechnology.HD15:
                                    DevicesList.Add(DisplayDevice.RGB);
                                    break;
                                case OutputTechnology.DVI:
                                    DevicesList.Add(DisplayDevice.DVI);
                                    break;
                                case OutputTechnology.HDMI:
                                    DevicesList.Add(DisplayDevice.HDMI);
                                    break;
                                case OutputTechnology.Miracast:
                                    DevicesList.Add(DisplayDevice.Miracast);
                                    break;

                                case OutputTechnology.DisplayPort:
                                    DevicesList.Add(DisplayDevice.DisplayPort);
                                    break;
                                default:
                                    break;
                            }
                        }

                        // Reverses the order in which this group's Connectors were enumerated.
                        DevicesList.Reverse();
                        ExclusivePortsList.Add(DevicesList);
                    }
                    // SortedDictionary enumerates keys in ascending order, so after this the
                    // groups run in descending key order: with groups 1 and 2, the result is
                    // [group 2, group 1].
                    ExclusivePortsList.Reverse();
                }
                catch (Exception)
                {
                }

                return ExclusivePortsList;
            }
        }

        //--------------------
        //出力デバイス組み合わせ取得
        //--------------------
        public static List<DisplayDevice> GetExculusivedPorts()
        {
            // One list is reused for every group and is only returned once it holds at least two
            // devices.
            List<DisplayDevice> ExclusedPortList = new List<DisplayDevice>();

            using (BIOSHandler bios = new BIOSHandler())
            {
                try
                {
                    //ＢＩＯＳオブジェクト取得
                    if (bios.IsSupportGetDigitalDisplayPortInfo() == false)
                    {
                        return ExclusedPortList;
                    }

                    SortedDictionary<int, DigitalDisplayGroupInfo> PortsInformation = bios.GetDigitalDisplayPortInfo();
                    if (PortsInformation == null)
                    {
                        return ExclusedPortList;
                    }

                    //出力グループは、ビデオコントローラーごとのグループ
                    foreach (int key in PortsInformation.Keys)
                    {
                        // Clearing at the start of each group means devices from earlier groups
                        // never mix into the count for this one.
                        ExclusedPortList.Clear();
                        foreach (KeyValuePair<int, DigitalDisplayPortInfo> Connector in PortsInformation[key].Connectors)
                        {
                            // Unlike GetExculusivePorts, only connectors reporting IsConnected are
                            // considered.
                            if (Connector.Value.IsConnected == true)
                            {
                                switch (Connector.Value.OutputConnector)
                                {
                                    case OutputTechnology.HD15:
                                        ExclusedPortList.Add(DisplayDevice.RGB);
                                        break;
                                    case OutputTechnology.DVI:
                                        ExclusedPortList.Add(DisplayDevice.DVI);
                                        break;
                                    case OutputTechnology.HDMI:
                                        ExclusedPortList.Add(DisplayDevice.HDMI);
                                        break;
                                    case OutputTechnology.Miracast:
                                        ExclusedPortList.Add(DisplayDevice.Miracast);
                                        break;
                                    case OutputTechnology.DisplayPort:
                                        ExclusedPortList.Add(DisplayDevice.DisplayPort);
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }

                        //２つ以上接続していたら返す
                        if (ExclusedPortList.Count > 1)
                        {
                            // The first group in ascending key order with two or more mapped,
                            // connected devices wins: if group 1 has only HDMI connected and group
                            // 2 has HDMI and DVI connected, the result is group 2's two devices.
                            return ExclusedPortList;
                        }
                    }
                }
                catch (Exception)
                {
                }

                // Null when no group qualifies or an exception occurs, while an unsupported BIOS
                // or null port info returns an empty list, so callers must handle both.
                return null;
            }
        }

        //--------------------
        //Warning通知非表示設定取得
        //--------------------
        public static bool IsDisappearWarningMessage()
        {
            try
            {
                // The key is opened read-only and OpenSubKey returns null when it does not exist,
                // which the next check turns into false.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\SOLVIMEX\DisplayUtility\Solvimex.Display.Configuration", false))
                {
                    if (key == null)
                    {
                        //キーが存在しない
                        return false;
                    }
                    // GetValue returns null for a missing value, and the as int? cast also yields
                    // null for non-DWORD data such as a string or QWORD; both cases end in false.
                    int? config_value = key.GetValue("DisappearWarningMessage") as int?;
                    if (config_value != null)
                    {
                        // Any positive value turns the flag on; zero or negative values leave it
                        // off.
                        if (config_value > 0)
                        {
                            return true;
                        }
                    }
                }
            }
            catch(Exception)
            {
            }
            // Reached for a missing value, a non-positive value or any exception, such as denied
            // registry access.
            return false;
        }

        //--------------------
        //Conf通知非表示設定取得
        //--------------------
        public static bool IsDisappearConfigurationMessage()
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\SOLVIMEX\DisplayUtility\Solvimex.Display.Configuration", false))
                {
                    if (key == null)
                    {
                        //キーが存在しない
                        return false;
                    }
                    // Same key and rules as IsDisappearWarningMessage, for the configuration
                    // notice; in /c mode a true result shuts the app down before any other check.
                    int? config_value = key.GetValue("DisappearConfigurationMessage") as int?;
                    if (config_value != null)
                    {
                        if (config_value > 0)
                        {
                            return true;
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
            return false;
        }

        //--------------------
        //Conf通知常時表示設定取得
        //--------------------
        public static bool IsAlwaysShowConfigurationMessage()
        {
            try
            {
                // Read only when the configuration notice is not suppressed; if this flag is
                // false, the notice also needs IsNewConnectorAvailable to be true.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\SOLVIMEX\DisplayUtility\Solvimex.Display.Configuration", false))
                {
                    if (key == null)
                    {
                        //キーが存在しない
                        return false;
                    }
                    // A positive value keeps the configuration notice even when no new connector
                    // is found.
                    int? config_value = key.GetValue("AlwaysShowConfigurationMessage") as int?;
                    if (config_value != null)
                    {
                        if (config_value > 0)
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }
    }
}
