/*
 * Checks BIOSHandler against Machine fixtures. Each fixture is built from a script whose lines set
 * digital ports, EC registers, the hotkey word, I2C registers, or bytes and text at hex memory
 * addresses. Each handler is created after its fixture in nested using blocks, so both are
 * disposed at the block's end. The last test creates a handler with no fixture and expects every
 * call to give its unsupported result.
 */
using System;
using System.Collections.Generic;
using Solvimex.BIOS;
using Solvimex.Display;
using Xunit;

namespace FnF5_2.Tests
{
    public class BIOSTests
    {
        // Group 1: slot 0 DisplayPort (plugged, priority 0), slot 1 HDMI (priority 1); group 2: DVI.
        const string Ports = "ports 0011 0002 0 0  0021 0003 0 0  0001 0 0 0  0010 0 0 0\n";

        [Fact]
        public void DigitalPortGroupsComeFromThePortWords()
        {
            using (new Machine(Ports))
            using (BIOSHandler h = new BIOSHandler())
            {
                Assert.True(h.IsSupportGetDigitalDisplayPortInfo());
                uint[] ex, type, plug, prior;
                SortedDictionary<int, DigitalDisplayGroupInfo> groups = h.GetDigitalDisplayPortInfo(out ex, out type, out plug, out prior);
                // The first slot's four words come back raw in ex: 0011 and 0002, read as hex,
                // give 0x11 and 2.
                Assert.Equal(new uint[] { 0x11, 2, 0, 0 }, ex);
                // The groups are the keys of a sorted dictionary, so they come back in ascending
                // order.
                Assert.Equal(new[] { 1, 2 }, groups.Keys);
                Assert.Equal(OutputTechnology.DISPLAYPORT_EXTERNAL, groups[1].Connectors[0].OutputConnector);
                Assert.True(groups[1].Connectors[0].IsConnected);
                Assert.Equal(OutputTechnology.HDMI, groups[1].Connectors[1].OutputConnector);
                Assert.False(groups[1].Connectors[1].IsConnected);
                Assert.Equal(OutputTechnology.DVI, groups[2].Connectors[0].OutputConnector);
            }
        }

        [Fact]
        public void PortFunctionMissingFailsOnTheAXStatusAndOverridesReplaceBoth()
        {
            using (new Machine("ec 0 1\n"))
            using (BIOSHandler h = new BIOSHandler())
            {
                Assert.False(h.IsSupportGetDigitalDisplayPortInfo());
                Assert.Null(h.GetDigitalDisplayPortInfo());
                SortedDictionary<int, DigitalDisplayGroupInfo> mine = new SortedDictionary<int, DigitalDisplayGroupInfo>();
                // The overrides are static, so they act on every handler, this one included; they
                // are reset in finally even when an assertion fails.
                BIOSHandler.IsOverrideDigitalDisplayPortInfo = true;
                BIOSHandler.OverridedIsSupportGetDigitalDisplayPortInfo = true;
                BIOSHandler.OverridedDigitalDisplayPortInfo = mine;
                try
                {
                    Assert.True(h.IsSupportGetDigitalDisplayPortInfo());
                    // Same, not Equal: the override hands back the caller's own dictionary
                    // instance.
                    Assert.Same(mine, h.GetDigitalDisplayPortInfo());
                }
                finally
                {
                    BIOSHandler.IsOverrideDigitalDisplayPortInfo = false;
                    BIOSHandler.OverridedDigitalDisplayPortInfo = null;
                }
            }
        }

        [Fact]
        public void HotkeyFlagsDockingACAndECRegister()
        {
            using (new Machine("hotkey 1 F8\nec 26 1\nec 3 1\nec 0 11\n"))
            using (BIOSHandler h = new BIOSHandler())
            {
                uint capable = 0, hotkey = 0;
                // From "hotkey 1 F8", capable is 1 and hotkey is 0xF8; EC register 26 at 1 reads
                // as docking and register 3 at 1 as AC online.
                Assert.True(h.GetDisplayHotkeyFlag(ref capable, ref hotkey));
                Assert.Equal(1u, capable);
                Assert.Equal(0xF8u, hotkey);
                Assert.Equal(DockerStatus.DOCKKING, h.GetDockerStatus());
                Assert.True(h.IsACOnline());
                Assert.Equal(0x11, h.GetECRegister00());
            }
            using (new Machine("ec 3 2\n"))
            using (BIOSHandler h = new BIOSHandler())
            {
                // Both start at 7, so the test can see that a failed call leaves hotkey untouched.
                uint capable = 7, hotkey = 7;
                Assert.False(h.GetDisplayHotkeyFlag(ref capable, ref hotkey));
                Assert.Equal(7u, hotkey);
                // Register 3 at 2 instead of 1 reads as AC offline.
                Assert.False(h.IsACOnline());
            }
        }

        [Fact]
        public void VersionsFromECRegisters()
        {
            using (new Machine("ec 0 1\nec C1 1\nec C0 5\nec CE 2\nec CD 10\nec C5 3\nec C4 0\n"))
            using (BIOSHandler h = new BIOSHandler())
            {
                // The major version comes from the higher register and the minor from the lower,
                // printed as two digits: C1=1 and C0=5 give v1.05, CE=2 and CD=10 give v2.10, and
                // C5=3 and C4=0 give v3.00.
                Assert.Equal("v1.05", h.GetECVersion());
                Assert.Equal("v2.10", h.GetKBCVersion());
                Assert.Equal("v3.00", h.GetPSCVersion());
            }
        }

        [Fact]
        public void VersionsFromTheSCTTableAndWithoutIt()
        {
            // With the SCT mark at F0100, the versions come from memory: 2 and 5 at 1E0120 give
            // v2.05, 4 and 1 at 1E011E give v4.01, and no KBC version is found.
            using (new Machine("text F0100 SCT\nmem 1E0120 2 5\nmem 1E011E 4 1\nmem 1E010A 9 21 43\n"))
            using (BIOSHandler h = new BIOSHandler())
            {
                Assert.Equal("v2.05", h.GetECVersion());
                Assert.Equal("v4.01", h.GetPSCVersion());
                Assert.Null(h.GetKBCVersion());
                Assert.Equal(9, h.GetLegacyMachineID1());
                // The bytes 21 43 form the little-endian word 0x4321.
                Assert.Equal(0x4321, h.GetLegacyMachineID2());
            }
            using (new Machine("ec 0 2\n"))
            using (BIOSHandler h = new BIOSHandler())
            {
                // With register 0 at 2 and no SCT table, neither version is found.
                Assert.Null(h.GetECVersion());
                Assert.Null(h.GetPSCVersion());
            }
        }

        [Fact]
        public void PSCVersionOverI2C()
        {
            using (new Machine("ec 80 80\nec 81 33\ni2c E0 5\ni2c E1 1\n"))
            using (BIOSHandler h = new BIOSHandler())
            {
                // Register 80 has bit 7 set (0x80), so the version is read over I2C: E1=1 as major
                // and E0=5 as minor give v1.05.
                Assert.Equal("v1.05", h.GetPSCVersionByI2C());
                Assert.Equal(0x33, h.ReadECConfig(ECConfigType.EC1_1, 0x81));
            }
            using (new Machine("ec 80 80\nec 81 33\n"))
            using (BIOSHandler h = new BIOSHandler())
            {
                // Without the I2C registers the read throws, yet plain EC reads still work
                // afterwards.
                Exception e = Assert.Throws<Exception>(() => h.GetPSCVersionByI2C());
                Assert.Contains("is not 92h", e.Message);
                Assert.Equal(0x33, h.ReadECConfig(ECConfigType.EC1_1, 0x81));
            }
            using (new Machine("ec 80 0\n"))
            using (BIOSHandler h = new BIOSHandler())
            {
                // Register 80 at 0 has bit 7 clear, and the read throws with that message.
                Assert.Contains("bit7 is Zero", Assert.Throws<Exception>(() => h.GetPSCVersionByI2C()).Message);
            }
        }

        const string Memory =
            "text F0200 $TIT\nmem F0204 10 0\nmem F0208 6 0 5 0 0 3 F 0\nmem F0300 42 43\n" +
            "text F0400 $BID\ntext F040C BB012345\ntext FE010 SOLVIMEX\n" +
            "text FE008 V1.20  \ntext FFFF5 12/01/15\ntext FFFFC020 KBC1\ntext C0100 SOLVIMEX VGA BIOS, V2.345\n";

        [Fact]
        public void MachineIdentityAndVersionStringsFromMemory()
        {
            using (new Machine(Memory))
            using (BIOSHandler h = new BIOSHandler())
            {
                // ID1 and ID2 are the single bytes 42 and 43 at F0300.
                Assert.Equal(0x42, h.GetLegacyMachineID1());
                Assert.Equal(0x43, h.GetLegacyMachineID2());
                Assert.Equal("Solvimex Bios(with HCI 0069H function)", h.GetMachineTypeName());
                Assert.Equal("BB012345", h.GetBoolBlockVersion());
                // The version text keeps its trailing spaces.
                Assert.Equal("V1.20  ", h.GetSystemBIOSVersion());
                Assert.Equal("12/01/15", h.GetSystemBIOSDate());
                Assert.Equal("KBC1", h.GetECType());
                // Only the text after the comma in the VGA BIOS string is returned.
                Assert.Equal("V2.345", h.GetVBIOSVersion());
            }
        }

        [Fact]
        public void MissingTablesFallBackToFixedAddresses()
        {
            using (new Machine("mem FFFFFFFE 7\nmem FFFFFFFA 8 9\ntext F0400 $BID\nmem F0405 34 12\n"))
            using (BIOSHandler h = new BIOSHandler())
            {
                // ID1 is the byte at FFFFFFFE; ID2 is 0x1234, built from the little-endian bytes
                // 34 12 at F0405, not from the bytes at FFFFFFFA.
                Assert.Equal(7, h.GetLegacyMachineID1());
                Assert.Equal(0x1234, h.GetLegacyMachineID2());
                Assert.Equal("Solvimex Bios(without HCI 0069H function)", h.GetMachineTypeName());
                Assert.Null(h.GetVBIOSVersion());
            }
        }

        [Fact]
        public void WithoutTheDeviceEveryCallTakesItsUnsupportedBranch()
        {
            using (BIOSHandler h = new BIOSHandler())
            {
                Assert.False(h.IsSupportGetDigitalDisplayPortInfo());
                Assert.Null(h.GetDigitalDisplayPortInfo());
                uint capable = 0, hotkey = 0;
                Assert.False(h.GetDisplayHotkeyFlag(ref capable, ref hotkey));
                Assert.Equal("Non-Solvimex Bios", h.GetMachineTypeName());
                Assert.Null(h.GetECVersion());
                Assert.Null(h.GetVBIOSVersion());
                // The system BIOS version is empty rather than null here, unlike the other version
                // getters.
                Assert.Equal("", h.GetSystemBIOSVersion());
                Assert.False(h.IsACOnline());
                // Writes fail too, and the I2C read throws instead of returning null.
                Assert.False(h.WriteECConfig(ECConfigType.EC1_1, 0x81, 1));
                Assert.Throws<Exception>(() => h.GetPSCVersionByI2C());
            }
        }
    }
}
