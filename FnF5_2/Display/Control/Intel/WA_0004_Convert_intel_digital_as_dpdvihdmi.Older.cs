/*
 * Sets connector aliases on an Intel display list for XP, Vista or Win7, gated like the AMD
 * variant on capableflag holding 32, 16 and either 128 or 64. Available DVI-to-HDMI or
 * DISPLAYPORT_EXTERNAL paths are collected in TargetID order into a technologies array of Unknown
 * slots. The hotkey flags then choose all DP, all HDMI or a mixed pair. Two values read from
 * Module1 further decide the mixed order and whether a primary swap happens. Each slot that is no
 * longer Unknown is written back as an alias with SetAt, and when the swap is on, TargetIDs 0x100
 * and 0x200 are exchanged first.
 */
using System;
using System.Collections.Generic;
using Solvimex.Display.Type;
using Solvimex.Display.WorkAround;

namespace Solvimex.Display.Control.Intel
{
    class WA_0004_Convert_intel_digital_as_dpdvihdmi : WorkAroundFramework
    {
        static GPUType targetGPU = GPUType.Intel;
        static OSType targetOS = OSType.XP | OSType.Vista | OSType.Win7;
        static uint indexwa = 4;

        /// <summary>
        /// DPとDVIもしくはHDMIが接続されたタイプの機種は
        /// DPをDVIもしくはHDMIへ変換し、DVIもしくはHDMIをDPへ変換する
        /// DPとDVIもしくはHDMIの割り当ては、それぞれのホットキー状態に依存する
        /// </summary>
        /// <param name="gputype">グラフィックスチップ</param>
        /// <param name="item">ディスプレイリスト</param>
        /// <param name="capableflag">対応機器のフラグ</param>
        /// <param name="hotkeyflag">液晶・外部出力切替ホットキーの状態</param>
        public static void Converter(GPUType gputype, ref DisplayItem item, uint capableflag, uint hotkeyflag)
        {
            // 未対応機種ならば即座に返却する
            if (!IsTarget(targetOS, targetGPU, indexwa, gputype))
                return;

            // 対応機器のディスプレイポートまたはデジタル出力がない場合は何もしない
            if (!IsFlagged(capableflag, 32u) ||
                !IsFlagged(capableflag, 16u) ||
                !(IsFlagged(capableflag, 128u) ||
                  IsFlagged(capableflag, 64u)))
                return;

            OutputTechnology[] technologies = null;
            // Keyed by TargetID, so slot i of technologies maps to the i-th lowest TargetID; a
            // duplicate TargetID keeps its last path.
            SortedList<uint, int> indexes = new SortedList<uint, int>();
            // Set only in the both-DP case for the drv/equ pairs below; it makes the write-back
            // loop exchange TargetIDs 0x100 and 0x200.
            bool PrimaryShiftForDualMonitor = false;
            // Marks that the drv/equ-specific mixed order was applied, so the default mixed order
            // is not used.
            bool isInitialized = false;

            // 対象となるデジタル機器一式を把握する（ディスプレイポートとDVIまたはHDMI）
            for (int i = 0; i < item.Count; i++)
            {
                DisplayPathInfo info = item[i];
                // 無効なディスプレイは対象外にする
                if (!info.IsTargetAvailable)
                    continue;

                // 一式のリストに保存する
                OutputTechnology tech1 = info.OutputConnector;
                if (tech1 >= OutputTechnology.DVI )
                {
                    if (tech1 <= OutputTechnology.HDMI ||
                        tech1 == OutputTechnology.DISPLAYPORT_EXTERNAL)
                    {
                        indexes[info.TargetID] = i;
                    }
                }
            }
            // 対象のリストがなければ何もしない
            if (indexes.Count < 1)
                return;

            // One slot per collected path; slots left Unknown are skipped in the write-back, so
            // those paths get no alias.
            technologies = new OutputTechnology[indexes.Count];

            // 対象機器の外部出力を初期化する（不正な機器を誤変換させない）
            for (int i = 0; i < technologies.Length; i++)
            {
                technologies[i] = OutputTechnology.Unknown;
            }

            // drv and equ are compared with fixed pairs in the mixed and both-DP branches; any
            // other values leave the default choices.
            uint drv = Module1.aza;
            uint equ = Module1.ayz;

            if (IsFlagged(hotkeyflag, 32u) &&
                IsFlagged(hotkeyflag, 128u))
            {
                // ホットキーの状態がデジタルは共にディスプレイポートの場合
                for (int i = 0; i < technologies.Length; i++)
                {
                    technologies[i] = OutputTechnology.DISPLAYPORT_EXTERNAL;
                }

                // Example: drv 7 with equ 5 or 3 turns on the primary swap; drv 7 with any other
                // equ keeps all DP without it.
                if ((drv == 7 && equ == 5) ||
                    (drv == 7 && equ == 3))
                { 
                    PrimaryShiftForDualMonitor = true;
                }
            }
            else if (IsFlagged(hotkeyflag, 16u) &&
                     IsFlagged(hotkeyflag, 64u))
            {
                // HDMIの初期値を設定する
                for (int i = 0; i < technologies.Length; i++)
                {
                    technologies[i] = OutputTechnology.HDMI;
                }
            }
            else if ((IsFlagged(hotkeyflag, 32u) &&
                      IsFlagged(hotkeyflag, 64u)) ||
                     (IsFlagged(hotkeyflag, 16u) &&
                      IsFlagged(hotkeyflag, 128u)))
            {
                // Only the 64-and-32 combination can take the alternative order; 16 and 128
                // without 32 and 64 always get the default DP-then-HDMI order.
                if ((IsFlagged(hotkeyflag, 64u) && IsFlagged(hotkeyflag, 32u)))
                {
                    // drv 3 or 5 with equ 3 or 5 puts HDMI in slot 0 and DISPLAYPORT_EXTERNAL in
                    // slot 1, the reverse of the default.
                    if ((drv == 3 && equ == 5) ||
                        (drv == 3 && equ == 3) ||
                        (drv == 5 && equ == 5) ||
                        (drv == 5 && equ == 3))
                    {
                        if (technologies.Length > 1)
                        {
                            technologies[1] = OutputTechnology.DISPLAYPORT_EXTERNAL;
                        }
                        technologies[0] = OutputTechnology.HDMI;
                        isInitialized = true;
                    }
                }

                // デフォルトの設定値
                if (!isInitialized)
                {
                    technologies[0] = OutputTechnology.DISPLAYPORT_EXTERNAL;
                    if (technologies.Length > 1)
                    {
                        technologies[1]= OutputTechnology.HDMI;
                    }
                }
            }
            else
            {
                // Covers hotkeys with flags from only one group; for example, 32 alone gives all
                // DP, while 32 with 16 (neither 64 nor 128) matches neither test and leaves every
                // slot Unknown, so nothing changes.
                if ((IsFlagged(hotkeyflag, 16u) ||
                     IsFlagged(hotkeyflag, 64u)) &&
                    !(IsFlagged(hotkeyflag, 32u) ||
                      IsFlagged(hotkeyflag, 128u)))
                {
                    // DVIかHDMIは有効かつ、ディスプレイポートは無効の場合、
                    for (int i = 0; i < technologies.Length; i++)
                    {
                        technologies[i] = OutputTechnology.HDMI;
                    }
                }
                else if ((IsFlagged(hotkeyflag, 32u) ||
                          IsFlagged(hotkeyflag, 128u)) &&
                         !(IsFlagged(hotkeyflag, 16u) ||
                           IsFlagged(hotkeyflag, 64u)))
                {
                    // ディスプレイポートは有効かつ、DVIかHDMIは無効の場合、
                    for (int i = 0; i < technologies.Length; i++)
                    {
                        technologies[i] = OutputTechnology.DISPLAYPORT_EXTERNAL;
                    }
                }
            }

            // 変換対象のリストを走査して、外部出力技術の設定と上書きを確認する
            for (int i = 0; i < technologies.Length; i++)
            {
                if (technologies[i] != OutputTechnology.Unknown)
                {
                    // Values[i] maps slot i back to the path's position in item; every slot is set
                    // when the swap is on, so every path with TargetID 0x100 or 0x200 is
                    // exchanged.
                    int index = indexes.Values[i];
                    DisplayPathInfo info = item[index];
                    info.OutputConnectorAlias = technologies[i];
                    info.IsUseOutputConnectorAlias = true;

                    // プライマリを入れ替える
                    if (PrimaryShiftForDualMonitor && info.TargetID == 0x00000100)
                    {
                        // Example: item[0] holding 0x100 and item[2] holding 0x200 end up holding
                        // 0x200 and 0x100 respectively.
                        info.TargetID = 0x00000200;
                    }
                    else if (PrimaryShiftForDualMonitor && info.TargetID == 0x00000200)
                    {
                        info.TargetID = 0x00000100;
                    }

                    item.SetAt(index, info);
                }
            }

            technologies = null;
        }

    }
}
