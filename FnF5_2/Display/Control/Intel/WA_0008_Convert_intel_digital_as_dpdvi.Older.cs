/*
 * Relabels an Intel GPU's digital outputs as DisplayPort or DVI from two hotkey bits. Converter
 * returns early unless IsTarget accepts the OS, GPU and index. It then collects the available
 * digital paths into a list sorted by TargetID and sets one slot per path to Unknown. From hotkey
 * bits 32 and 8 it fills at most slots 0 and 1, and writes each filled slot back into item as an
 * output connector alias. Paths beyond the second never receive an alias here.
 */
using System;
using System.Collections.Generic;
using Solvimex.Display.Type;
using Solvimex.Display.WorkAround;

namespace Solvimex.Display.Control.Intel
{
    /// <summary>
    /// DisplayPort/DVI variant for workaround index 8; needs capability bits 32 and 8 both set.
    /// </summary>
    class WA_0008_Convert_intel_digital_as_dpdvi : WorkAroundFramework
    {
        /// <summary>
        /// These three static values go to IsTarget, which decides whether Converter acts for the
        /// current GPU, OS and workaround index.
        /// </summary>
        static GPUType targetGPU = GPUType.Intel;
        static OSType targetOS = OSType.XP | OSType.Vista | OSType.Win7;
        static uint indexwa = 8;

        /// <summary>
        /// DPとDVIが接続されたタイプの機種はDPがDVIへ変換し、DVIはDPへ変換する
        /// DPとDVIの割り当ては、それぞれのホットキー状態に依存する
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

            // DPとDVIの関係性を設定しているか、を確認する
            if (!IsFlagged(capableflag, 32u) ||
                !IsFlagged(capableflag, 8u))
                return;


            OutputTechnology[] technologies = null;
            SortedList<uint, int> indexes = new SortedList<uint, int>();

            // 対象となる機器一式を把握する
            for (int i = 0; i < item.Count; i++)
            {
                DisplayPathInfo info = item[i];
                // 無効なディスプレイは対象外にする
                if (!info.IsTargetAvailable)
                    continue;

                // 一式のリストに保存する
                OutputTechnology tech1 = info.OutputConnector;
                // Connectors whose enum value lies from DVI up to HDMI, plus external DisplayPort,
                // are collected, so this test depends on the enum's ordering.
                if (tech1 >= OutputTechnology.DVI)
                {
                    if (tech1 <= OutputTechnology.HDMI ||
                        tech1 == OutputTechnology.DISPLAYPORT_EXTERNAL)
                    {
                        // A repeated TargetID keeps its last path.
                        indexes[info.TargetID] = i;
                    }
                }
            }
            // 対象のリストがなければ何もしない
            if (indexes.Count < 1)
                return;
            // There is one slot per distinct TargetID, and the count is at least one here, so slot
            // 0 always exists.
            technologies = new OutputTechnology[indexes.Count];

            // 対象機器の外部出力を初期化する（不正な機器を誤変換させない）
            for (int i = 0; i < technologies.Length; i++)
            {
                technologies[i] = OutputTechnology.Unknown;
            }

            // ディスプレイポートが有効になればディスプレイポートを割り当てる
            if (IsFlagged(hotkeyflag, 32u))
            {
                // Slot 0 belongs to the lowest TargetID. With bit 8 clear, this is the only slot
                // assigned.
                technologies[0] = OutputTechnology.DISPLAYPORT_EXTERNAL;
            }
            // DVIが有効になればDVIを割り当てる
            if (IsFlagged(hotkeyflag, 8u))
            {
                // Bit 8 alone gives DVI on slot 0; with bit 32 also set, slot 0 stays DisplayPort
                // and slot 1 gets DVI when it exists.
                if (!IsFlagged(hotkeyflag, 32u))
                {
                    technologies[0] = OutputTechnology.DVI;
                }
                else
                {
                    // ディスプレイポートもDVIも有効になっていた場合は
                    // ２つ目のモニターをディスプレイポートにすることはできない
                    technologies[0] = OutputTechnology.DISPLAYPORT_EXTERNAL;
                    // Example: three digital paths with both bits set give DisplayPort, DVI and
                    // Unknown, so the third path keeps its connector.
                    if (technologies.Length > 1)
                    {
                        technologies[1] = OutputTechnology.DVI;
                    }
                }
            }

            // 変換対象のリストを走査して、外部出力技術の設定と上書きを確認する
            for (int i = 0; i < technologies.Length; i++)
            {
                // With neither hotkey bit set, every slot stays Unknown and item is left
                // unchanged.
                if (technologies[i] != OutputTechnology.Unknown)
                {
                    // Values follow TargetID order, so this gives the item position that slot i
                    // stands for.
                    int index = indexes.Values[i];
                    DisplayPathInfo info = item[index];
                    info.OutputConnectorAlias = technologies[i];
                    info.IsUseOutputConnectorAlias = true;
                    // Writes the copy back; without this the alias is lost.
                    item.SetAt(index, info);
                }
            }

            technologies = null;
        }
    }
}
