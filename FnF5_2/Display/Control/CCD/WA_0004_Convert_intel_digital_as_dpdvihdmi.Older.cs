/*
 * For GPUType.Intel, gives up to two available digital paths an OutputConnectorAlias taken from
 * hotkeyflag when capableflag reports both DisplayPort and TMDS outputs. Candidates are kept in a
 * SortedList keyed by TargetID and relabeled from the highest TargetID downward, each written back
 * into item with SetAt.
 */
using System;
using System.Collections.Generic;
using Solvimex.Display.Type;
using Solvimex.Display.WorkAround;

namespace Solvimex.Display.Control.CCD
{
    internal class WA_0004_Convert_intel_digital_as_dpdvihdmi : WorkAroundFramework
    {
        /// <summary>
        /// Returns early unless IsTarget accepts gputype and capableflag has DISPLAYPORT, TMDS, and
        /// DISPLAYPORT_SST or HDMI.
        /// </summary>
        public static void Converter(GPUType gputype, ref DisplayItem item, UInt32 capableflag, UInt32 hotkeyflag)
        {
            DisplayPathInfo path;
            OutputTechnology tech;
            SortedList<UInt32, int> list = null;
            if (!IsTarget(targetOS, targetGPU, indexwa, gputype))
            {// target-only
                return;
            }

            // キャパビリティフラグが認めていない。通常の手順で処理をします。
            if ((capableflag & DSPHELPER.CONST_MONITOR_CAP_DISPLAYPORT) != DSPHELPER.CONST_MONITOR_CAP_DISPLAYPORT)
            {
                return;
            }
            if ((capableflag & DSPHELPER.CONST_MONITOR_CAP_TMDS) != DSPHELPER.CONST_MONITOR_CAP_TMDS)
            {
                return;
            }
            if (((capableflag & DSPHELPER.CONST_MONITOR_CAP_DISPLAYPORT_SST) != DSPHELPER.CONST_MONITOR_CAP_DISPLAYPORT_SST)
                && ((capableflag & DSPHELPER.CONST_MONITOR_CAP_HDMI) != DSPHELPER.CONST_MONITOR_CAP_HDMI))
            {
                return;
            }
            list = new SortedList<uint, int>();
            
            for (int cnt = 0;cnt < item.Count;cnt++)
            {
                path = item[cnt];
                if(!path.IsTargetAvailable)
                {
                    continue;
                }

                // PCIドライバでは有りません。continue;
                if (!path.AdapterDevicePath.StartsWith("PCI#VEN_8086"))
                {
                    continue;
                }
                
                tech = path.OutputConnector;
                if (tech < OutputTechnology.DVI)
                {
                }
                else if (tech <= OutputTechnology.HDMI)
                {
                    // A repeated TargetID overwrites its entry, so the last path index seen for it
                    // wins.
                    list[path.TargetID] = cnt;
                }
                else if (tech == OutputTechnology.DISPLAYPORT_EXTERNAL)
                {
                    list[path.TargetID] = cnt;
                }
            }
            // リストが空欄であります。なので、続けることはできません。
            if (list.Count < 1)
            {
                return;
            }


            int capnum;
            // capnum starts at the last entry of list.Values, the highest TargetID, and counts
            // down.
            capnum = list.Count - 1;//表示先デバイス番号へのポインタ.
            tech = OutputTechnology.Unknown;
            // DISPLAYPORT in hotkeyflag selects DISPLAYPORT_EXTERNAL, otherwise TMDS selects HDMI;
            // with neither, capnum is not decremented.
            if ((hotkeyflag & DSPHELPER.CONST_MONITOR_CAP_DISPLAYPORT) == DSPHELPER.CONST_MONITOR_CAP_DISPLAYPORT)
            {
                tech = OutputTechnology.DISPLAYPORT_EXTERNAL;
            }
            else if ((hotkeyflag & DSPHELPER.CONST_MONITOR_CAP_TMDS) == DSPHELPER.CONST_MONITOR_CAP_TMDS)
            {
                tech = OutputTechnology.HDMI;
            }

            if (tech != OutputTechnology.Unknown)
            {
                int workint;
                workint = list.Values[capnum];
                DisplayPathInfo workInfo = item[workint];
                workInfo.OutputConnectorAlias = tech;
                // フラグを立てます。
                workInfo.IsUseOutputConnectorAlias = true;
                item.SetAt(workint, workInfo);
                capnum--;

            }
            // With one candidate that just got the first alias, capnum is -1 and the second alias
            // is skipped.
            if (capnum < 0)
            {
                return;
            }


            tech = OutputTechnology.Unknown;
            if ((hotkeyflag & DSPHELPER.CONST_MONITOR_CAP_DISPLAYPORT_SST) == DSPHELPER.CONST_MONITOR_CAP_DISPLAYPORT_SST)
            {
                tech = OutputTechnology.DISPLAYPORT_EXTERNAL;
            }
            else if ((hotkeyflag & DSPHELPER.CONST_MONITOR_CAP_HDMI) == DSPHELPER.CONST_MONITOR_CAP_HDMI)
            {
                tech = OutputTechnology.HDMI;
            }

            // Example: TargetIDs 3 and 7 with DISPLAYPORT and HDMI set give the TargetID 7 path
            // DISPLAYPORT_EXTERNAL and the TargetID 3 path HDMI; if the first alias was skipped,
            // this one goes to TargetID 7 instead.
            if (tech != OutputTechnology.Unknown)
            {

                int workint;
                workint = list.Values[capnum];
                DisplayPathInfo workInfo = item[workint];
                workInfo.OutputConnectorAlias = tech;
                // フラグを立てます。
                workInfo.IsUseOutputConnectorAlias = true;
                item.SetAt(workint, workInfo);

            }
        }

        static GPUType targetGPU = GPUType.Intel;
        static OSType targetOS = OSType.Win7;
        const UInt32 indexwa = 4;


    }
}
