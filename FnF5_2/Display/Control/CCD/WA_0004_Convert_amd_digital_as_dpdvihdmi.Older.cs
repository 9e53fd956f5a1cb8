/*
 * When run for GPUType.AMD, gives up to two digital paths an OutputConnectorAlias chosen from
 * hotkeyflag. Candidates are collected in a SortedList keyed by TargetID and relabeled in
 * ascending TargetID order. Each relabeled path is written back into item with SetAt and flagged
 * to use its alias.
 */
using System;
using System.Collections.Generic;
using Solvimex.Display.Type;
using Solvimex.Display.WorkAround;

namespace Solvimex.Display.Control.CCD
{
    internal class WA_0004_Convert_amd_digital_as_dpdvihdmi : WorkAroundFramework
    {
        /// <summary>
        /// Does nothing unless IsTarget accepts this workaround for gputype and capableflag holds
        /// both the DISPLAYPORT and TMDS bits plus at least one of DISPLAYPORT_SST or HDMI.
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
                // Only available targets on adapters whose device path starts with the tested
                // prefix become candidates.
                if(!path.IsTargetAvailable)
                {
                    continue;
                }

                // PCIドライバでは有りません。continue;
                if (!path.AdapterDevicePath.StartsWith("PCI#VEN_1002"))
                {
                    continue;
                }
                
                tech = path.OutputConnector;
                // Relies on enum order: connectors before DVI are ignored, while those from DVI
                // through HDMI, and DISPLAYPORT_EXTERNAL, are kept.
                if (tech < OutputTechnology.DVI)
                {
                }
                else if (tech <= OutputTechnology.HDMI)
                {
                    // A TargetID that appears twice among the candidates is kept once, with its
                    // last path.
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
            // capnum indexes list.Values, which is ordered by TargetID; it advances only when the
            // first alias is applied.
            capnum = 0;//表示先デバイス番号へのポインタ.
            tech = OutputTechnology.Unknown;
            // The first alias prefers DisplayPort: DISPLAYPORT in hotkeyflag gives
            // DISPLAYPORT_EXTERNAL, else TMDS gives HDMI, else nothing is set.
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
                capnum++;

            }
            // With one candidate and the first alias set, capnum is 1 and Count 1 < 2, so the
            // second alias is skipped.
            if (list.Count < capnum + 1)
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

            // If the first alias was not applied, capnum is still 0 and this alias lands on the
            // lowest-TargetID path. Example: TargetID 7 at index 2 and TargetID 3 at index 0, with
            // DISPLAYPORT and HDMI in hotkeyflag, give item[0] DISPLAYPORT_EXTERNAL and item[2]
            // HDMI.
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


        
        static GPUType targetGPU = GPUType.AMD;
        static OSType targetOS = OSType.Win7;
        const UInt32 indexwa = 4;


    }
}
