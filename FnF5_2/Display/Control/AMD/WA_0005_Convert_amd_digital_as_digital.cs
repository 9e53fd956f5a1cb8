/*
 * Sets connector aliases on AMD under XP from the HotKey flags alone, without reading capableflag.
 * When any of the four change flags is set, available DVI-to-HDMI or DISPLAYPORT_EXTERNAL paths
 * are collected, and a technologies array with one Unknown slot per path is filled from the flags.
 * HDMIxDPChange, then DVIxDpChange, decide slot 0 and let slot 1 follow DPxDVIChange or
 * DPxHDMIChange; otherwise those two flags set slot 0 only. Slots that are no longer Unknown are
 * then written back as aliases.
 */
using System;
using System.Collections.Generic;
using Solvimex.Display.DataType;
using Solvimex.Display.WorkAround;

namespace Solvimex.Display.Control.AMD
{
    class WA_0005_Convert_amd_digital_as_digital : WorkAroundFramework
    {
        /// <summary>
        /// Together with indexwa, these targets are passed to IsTarget, which gates the whole
        /// conversion.
        /// </summary>
        static GPUType targetGPU = GPUType.AMD;
        static OSType targetOS = OSType.XP;
        static uint indexwa = 5;

        /// <summary>
        /// リストにある機器よりﾎｯﾄｷｰの組み合わせを優先して表示する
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

            // HotKey状態以外のCapFlagは参照しないで出力設定を叩く
            if (IsFlagged(hotkeyflag, (uint)HotKey.DVIxDpChange) ||
                IsFlagged(hotkeyflag, (uint)HotKey.DPxDVIChange) ||
                IsFlagged(hotkeyflag, (uint)HotKey.HDMIxDPChange) ||
                IsFlagged(hotkeyflag, (uint)HotKey.DPxHDMIChange))
            {
                // Stays null until at least one matching path has been collected.
                OutputTechnology[] technologies = null;
                // Sorted by TargetID so slot 0 and slot 1 follow TargetID order; a duplicate
                // TargetID keeps its last path.
                SortedList<uint, int> indexes = new SortedList<uint, int>();

                // 対象となるDVI/HDMI機器一式を把握する
                for (int i = 0; i < item.Count; i++)
                {
                    DisplayPathInfo info = item[i];
                    // 無効なディスプレイは対象外にする
                    if (!info.IsTargetAvailable)
                        continue;

                    // 一式のリストに保存する
                    OutputTechnology tech1 = info.OutputConnector;
                    // Same enum-order range test as the other workarounds: DVI through HDMI, or
                    // DISPLAYPORT_EXTERNAL.
                    if (tech1 >= OutputTechnology.DVI)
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

                // Slots beyond index 1 are never assigned below, so with three or more paths only
                // the two lowest TargetIDs can receive an alias.
                technologies = new OutputTechnology[indexes.Count];
                // 対象機器の外部出力を初期化する（不正な機器を誤変換させない）
                for (int i = 0; i < technologies.Length; i++)
                {
                    technologies[i] = OutputTechnology.Unknown;
                }

                // Example: HDMIxDPChange plus DPxDVIChange with paths at TargetIDs 0x100 and 0x200
                // gives slot 0 (0x100) HDMI and slot 1 (0x200) DISPLAYPORT_EXTERNAL; with only one
                // path, the Length check skips slot 1.
                if (IsFlagged(hotkeyflag, (uint)HotKey.HDMIxDPChange))
                {
                    technologies[0] = OutputTechnology.HDMI;
                    if (technologies.Length > 1)
                    {
                        if (IsFlagged(hotkeyflag, (uint)HotKey.DPxDVIChange))
                        {
                            technologies[1] = OutputTechnology.DISPLAYPORT_EXTERNAL;
                        }
                        else if (IsFlagged(hotkeyflag, (uint)HotKey.DPxHDMIChange))
                        {
                            technologies[1] = OutputTechnology.HDMI;
                        }
                    }
                }
                else if (IsFlagged(hotkeyflag, (uint)HotKey.DVIxDpChange))
                {
                    technologies[0] = OutputTechnology.DISPLAYPORT_EXTERNAL;
                    if (technologies.Length > 1)
                    {
                        if (IsFlagged(hotkeyflag, (uint)HotKey.DPxDVIChange))
                        {
                            technologies[1] = OutputTechnology.DISPLAYPORT_EXTERNAL;
                        }
                        else if (IsFlagged(hotkeyflag, (uint)HotKey.DPxHDMIChange))
                        {
                            technologies[1] = OutputTechnology.HDMI;
                        }
                    }
                }
                else if (IsFlagged(hotkeyflag, (uint)HotKey.DPxDVIChange))
                {
                    // Reached only when neither HDMIxDPChange nor DVIxDpChange is set, so a single
                    // slot gets an alias even if several paths exist.
                    technologies[0] = OutputTechnology.DISPLAYPORT_EXTERNAL;
                }
                else if (IsFlagged(hotkeyflag, (uint)HotKey.DPxHDMIChange))
                {
                    technologies[0] = OutputTechnology.HDMI;
                }

                // 変換対象のリストを走査して、外部出力技術の設定と上書きを確認する
                for (int i = 0; i < technologies.Length; i++)
                {
                    // Unknown slots are skipped and those paths get no alias; Values[i] turns slot
                    // i back into the path's position in item.
                    if (technologies[i] != OutputTechnology.Unknown)
                    {
                        int index = indexes.Values[i];
                        DisplayPathInfo info = item[index];
                        info.OutputConnectorAlias = technologies[i];
                        info.IsUseOutputConnectorAlias = true;
                        item.SetAt(index, info);
                    }
                }

                technologies = null;
            }
        }
    }
}
