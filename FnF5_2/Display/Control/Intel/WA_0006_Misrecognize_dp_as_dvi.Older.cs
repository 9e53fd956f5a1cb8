/*
 * For Intel targets, checks whether hotkeyflag announces DisplayPort outputs that the path list
 * does not show as such. If so, it relabels one DVI path as DISPLAYPORT_EXTERNAL through its
 * OutputConnectorAlias.
 */
using System;
using System.Collections.Generic;
using Solvimex.Display.Type;
using Solvimex.Display.WorkAround;

namespace Solvimex.Display.Control.Intel
{
    internal class WA_0006_Misrecognize_dp_as_dvi : WorkAroundFramework
    {
        public static void Converter(GPUType gputype, ref DisplayItem item, UInt32 capableflag, UInt32 hotkeyflag)
        {
            SortedList<UInt32, int> list = null;
            DisplayPathInfo wPHead;
            OutputTechnology tech;
            List<int> foundONLYINT;
            int dvicnt;
            int portdcnt;
            if (!IsTarget(targetOS, targetGPU, indexwa, gputype))
            {// target-only
                return;
            }

            // portdcnt ends at 0 to 2 from the DISPLAYPORT_SST and DISPLAYPORT bits, and dvicnt at
            // 0 or 1 from the DVI bit.
            portdcnt = 0;// HotKeyで指定されたポートDの数
            dvicnt = 0;// HotKeyで指定されたDVIの数
            if ((hotkeyflag & DSPHELPER.CONST_MONITOR_CAP_DISPLAYPORT_SST) == DSPHELPER.CONST_MONITOR_CAP_DISPLAYPORT_SST)
            {
                portdcnt++;
            }
            if ((hotkeyflag & DSPHELPER.CONST_MONITOR_CAP_DISPLAYPORT) == DSPHELPER.CONST_MONITOR_CAP_DISPLAYPORT)
            {
                portdcnt++;
            }
            if ((hotkeyflag & DSPHELPER.CONST_MONITOR_CAP_DVI) == DSPHELPER.CONST_MONITOR_CAP_DVI)
            {
                dvicnt++;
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

                // DVI paths are keyed by TargetID so the lowest one comes first; DisplayPort paths
                // are only counted.
                if (tech == OutputTechnology.DVI) // *Show* OutputTechnology.DVI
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
            if ((list.Count == dvicnt) && (foundONLYINT.Count == portdcnt))
            {
                return;
            }

            if (list.Count <= 0)
            {
                return;
            }


            // DVIフラグの立っているデバイスを順に確認するとともにHotkeyから読み取ったデータを立てる
            int x;
            // Only the DVI path with the lowest TargetID is relabeled. Example: DISPLAYPORT alone
            // in hotkeyflag gives portdcnt 1 and dvicnt 0; DVI paths with TargetIDs 4 and 2 and no
            // DisplayPort path fail the match, so the TargetID 2 path gets DISPLAYPORT_EXTERNAL.
            x = list.Values[0]; // 代表値のみ抜く。
            wPHead = item[x];

            wPHead.OutputConnectorAlias = OutputTechnology.DISPLAYPORT_EXTERNAL;
            // フラグを立てます。
            wPHead.IsUseOutputConnectorAlias = true;
            item.SetAt(x, wPHead);

        }


        static GPUType targetGPU = GPUType.Intel;
        static OSType targetOS = OSType.Win7 | OSType.Vista | OSType.XP;
        const UInt32 indexwa = 6;


    }
}
