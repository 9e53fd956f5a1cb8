/*
 * Sets connector aliases on an AMD display list for Vista or Win7, and does nothing unless
 * IsTarget accepts the GPU and capableflag holds 32, 16 and either 128 or 64. Available paths
 * whose connector is DVI through HDMI in enum order, or DISPLAYPORT_EXTERNAL, are gathered in
 * TargetID order. The first hotkey group (32 before 16) sets an alias on the lowest-TargetID path.
 * The second group (128 before 64) sets one on the next path, or on the lowest path if the first
 * group set nothing. Each change is written back into item with SetAt.
 */
using System;
using System.Collections.Generic;
using Solvimex.Display.Type;
using Solvimex.Display.WorkAround;

namespace Solvimex.Display.Control.AMD
{
    class WA_0004_Convert_amd_digital_as_dpdvihdmi : WorkAroundFramework
    {
        static GPUType targetGPU = GPUType.AMD;
        static OSType targetOS = OSType.Vista | OSType.Win7;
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

            // Maps TargetID to the path's position in item; SortedList keeps keys ascending, so
            // Values[0] is the path with the lowest TargetID, and a repeated TargetID keeps the
            // last position seen.
            SortedList<uint, int> indexes = new SortedList<uint, int>();

            // 対象となるデジタル機器一式を把握する（ディスプレイポートとDVIまたはHDMI）
            for (int i = 0; i < item.Count; i++)
            {
                DisplayPathInfo info = item[i];
                // 無効なディスプレイは対象外にする
                if (!info.IsTargetAvailable)
                    continue;

                // 一式のリストに保存する
                OutputTechnology tech1 = info.OutputConnector;
                // The range test depends on the numeric order of OutputTechnology: everything from
                // DVI up to HDMI passes, plus DISPLAYPORT_EXTERNAL outside that range.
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

            // targetIndex is the next slot in indexes to alias; it advances only when the first
            // hotkey group applied, so otherwise the second group reuses slot 0.
            Int32 targetIndex = 0;
            OutputTechnology tech2 = OutputTechnology.Unknown;

            // HotKeyでDP、HDMIの順で優先的に切替える
            if (IsFlagged(hotkeyflag, 32u))
            {
                tech2 = OutputTechnology.DISPLAYPORT_EXTERNAL;
            }
            else if (IsFlagged(hotkeyflag, 16u))
            {
                tech2 = OutputTechnology.HDMI;                
            }

            if (tech2 != OutputTechnology.Unknown)
            {
                int index = indexes.Values[targetIndex];
                DisplayPathInfo info = item[index];
                info.OutputConnectorAlias = tech2;
                info.IsUseOutputConnectorAlias = true;
                item.SetAt(index, info);

                targetIndex++;
            }

            //1モニタのみなら処理を抜ける
            if (indexes.Count < (targetIndex+1))
                return;

            tech2 = OutputTechnology.Unknown;

            // HotKeyでDP、HDMIの順で優先的に切替える
            if (IsFlagged(hotkeyflag, 128u))
            {
                tech2 = OutputTechnology.DISPLAYPORT_EXTERNAL;
            }
            else if (IsFlagged(hotkeyflag, 64u))
            {
                tech2 = OutputTechnology.HDMI;
            }

            if (tech2 != OutputTechnology.Unknown)
            {
                int index = indexes.Values[targetIndex];
                DisplayPathInfo info = item[index];
                info.OutputConnectorAlias = tech2;
                info.IsUseOutputConnectorAlias = true;
                item.SetAt(index, info);
            }

        }

    }
}
