/*
 * For Intel targets, compares the HDMI and DisplayPort counts announced in hotkeyflag with those
 * found among available paths. When they differ, it relabels the HDMI path with the lowest
 * TargetID as DISPLAYPORT_EXTERNAL through its OutputConnectorAlias.
 */
using System;
using System.Collections.Generic;
using Solvimex.Display.Type;
using Solvimex.Display.WorkAround;

namespace Solvimex.Display.Control.Intel
{
    internal class WA_0007_Misrecognize_dp_as_hdmi : WorkAroundFramework
    {
        public static void Converter(GPUType gputype, ref DisplayItem item, UInt32 capableflag, UInt32 hotkeyflag)
        {
            SortedList<UInt32, int> list = null;
            DisplayPathInfo wPHead;
            OutputTechnology tech;
            List<int> foundONLYINT;
            int hdmicnt;
            int portdcnt;
            if (!IsTarget(targetOS, targetGPU, indexwa, gputype))
            {// target-only
                return;
            }

            // portdcnt can reach 2 when both DISPLAYPORT_SST and DISPLAYPORT are set; hdmicnt is 0
            // or 1.
            portdcnt = 0;// HotKeyで指定されたポートDの数
            hdmicnt = 0;// HotKeyで指定されたHDMIの数
            if ((hotkeyflag & DSPHELPER.CONST_MONITOR_CAP_DISPLAYPORT_SST) == DSPHELPER.CONST_MONITOR_CAP_DISPLAYPORT_SST)
            {
                portdcnt++;
            }
            if ((hotkeyflag & DSPHELPER.CONST_MONITOR_CAP_DISPLAYPORT) == DSPHELPER.CONST_MONITOR_CAP_DISPLAYPORT)
            {
                portdcnt++;
            }
            if ((hotkeyflag & DSPHELPER.CONST_MONITOR_CAP_HDMI) == DSPHELPER.CONST_MONITOR_CAP_HDMI)
            {
                hdmicnt++;
            }

            // 条件が満たされない場合は、気にいたしません。
            if (portdcnt <= 0)
            {
                return;
            }

            foundONLYINT = new List<int>();
            list = new SortedList<UInt32, int>();


            for (int i = 0; i < item.Count; i++)
            {
                wPHead = item[i];

                if(!wPHead.IsTargetAvailable)
                {
                    continue;
                }

                tech = wPHead.OutputConnector;

                // *Show* OutputTechnology.HDMI
                if (tech == OutputTechnology.HDMI)
                {
                    list[wPHead.TargetID] = i;
                }
                // *Show* OutputTechnology.*_EXT
                else if (tech == OutputTechnology.DISPLAYPORT_EXTERNAL)
                {
                    foundONLYINT.Add(i);
                }

            }

            // 条件が満たされない場合は、気にいたしません。
            if ((list.Count == hdmicnt) && (foundONLYINT.Count == portdcnt))
            {
                return;
            }

            // If the mismatch comes from DisplayPort paths alone, no HDMI path exists to relabel.
            if (list.Count <= 0)
            {
                return;
            }


            // HDMIフラグの立っているデバイスを順に確認するとともにHotkeyから読み取ったデータを立てる
            int x;
            // Example: DISPLAYPORT_SST and DISPLAYPORT set give portdcnt 2; HDMI paths with
            // TargetIDs 5 and 1 plus one DisplayPort path differ from 0 and 2, so the TargetID 1
            // path is relabeled.
            x = list.Values[0]; // 代表値のみ抜く。
            wPHead = item[x];

            wPHead.OutputConnectorAlias = OutputTechnology.DISPLAYPORT_EXTERNAL;
            // フラグを立てます。
            wPHead.IsUseOutputConnectorAlias = true;
            item.SetAt(x, wPHead);

        }


        static GPUType targetGPU = GPUType.Intel;
        static OSType targetOS = OSType.Win7 | OSType.Vista | OSType.XP;
        const UInt32 indexwa = 7;


    }
}
