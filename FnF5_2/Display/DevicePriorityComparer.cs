/*
 * Orders adapter/connector pairs so that the more preferred output connector type comes first.
 * convCompareOrder maps each connector type to a rank, and Compare sorts higher ranks earlier.
 * Pairs with equal rank are sorted by larger AdapterID first.
 */
using System.Collections.Generic;

namespace Solvimex.Display
{
    class DevicePriorityComparer : IComparer<AdapterAndConnector>
    {
        #region IComparer<AdapterAndConnector> メンバ

        /// <summary>
        /// Each case adds one and then jumps to the next case, so a value gets one point for every
        /// case from its own down to COMPOSITE_VIDEO. INTERNAL therefore scores 12, LVDS 11, HDMI 7
        /// and COMPOSITE_VIDEO 1. Any type not listed scores 0, which ranks it last.
        /// </summary>
        private int convCompareOrder(OutputTechnology x)
        {
            int ret = 0;

            switch (x)
            {
                case OutputTechnology.INTERNAL:
                    ++ret;
                    goto case OutputTechnology.LVDS;
                case OutputTechnology.LVDS:
                    ++ret;
                    goto case OutputTechnology.DISPLAYPORT_EXTERNAL;
                case OutputTechnology.DISPLAYPORT_EXTERNAL:
                    ++ret;
                    goto case OutputTechnology.DISPLAYPORT_EMBEDDED;
                case OutputTechnology.DISPLAYPORT_EMBEDDED:
                    ++ret;
                    goto case OutputTechnology.DVI;
                case OutputTechnology.DVI:
                    ++ret;
                    goto case OutputTechnology.HDMI;
                case OutputTechnology.HDMI:
                    ++ret;
                    goto case OutputTechnology.HD15;
                case OutputTechnology.HD15:
                    ++ret;
                    goto case OutputTechnology.SDTVDONGLE;
                case OutputTechnology.SDTVDONGLE:
                    ++ret;
                    goto case OutputTechnology.D_JPN;
                case OutputTechnology.D_JPN:
                    ++ret;
                    goto case OutputTechnology.COMPONENT_VIDEO;
                case OutputTechnology.COMPONENT_VIDEO:
                    ++ret;
                    goto case OutputTechnology.SVIDEO;
                case OutputTechnology.SVIDEO:
                    ++ret;
                    goto case OutputTechnology.COMPOSITE_VIDEO;
                case OutputTechnology.COMPOSITE_VIDEO:
                    ++ret;
                    goto default;
                default:
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Returns -1 when x should come before y, so sorting gives descending rank and then
        /// descending AdapterID. For example, INTERNAL (12) against HDMI (7) gives -1, so INTERNAL
        /// comes first. The x == y check comes first and returns 0, so the connector lookup is
        /// skipped when it holds.
        /// </summary>
        public int Compare(AdapterAndConnector x, AdapterAndConnector y)
        {
            int ret;

            if (x == y)
            {
                ret = 0;
            }
            else
            {
                int ox, oy;

                ox = convCompareOrder(x.OutputConnector);
                oy = convCompareOrder(y.OutputConnector);

                if (ox == oy)
                {
                    // Same rank: the higher AdapterID sorts first, and equal IDs count as equal.
                    if (x.AdapterID == y.AdapterID)
                    {
                        ret = 0;
                    }
                    else if (x.AdapterID > y.AdapterID)
                    {
                        ret = -1;
                    }
                    else
                    {
                        ret = 1;
                    }
                }
                else if (ox > oy)
                {
                    ret = -1;
                }
                else
                {
                    ret = 1;
                }
            }

            return ret;
        }

        #endregion
    }
}
