namespace Solvimex.BIOS {
  using System;
  using System.Text;
  using System.Collections.Generic;
  using System.Runtime.InteropServices;
  using Solvimex.Display;

  /// <summary>
  /// BIOS access through the interface's register calls: AX holds get or set, BX the function,
  /// CX the argument and DX the value.
  /// </summary>
  public partial class BIOSHandler {
    private const uint HCI_GET = 0xF300;
    private const uint HCI_SET = 0xF400;
    private const uint HCI_MEMORY = 0x0060;
    private const uint HCI_EC_CONFIG = 0x0061;
    private const uint HCI_DISPLAY_HOTKEY = 0x0068;
    private const uint HCI_DIGITAL_PORT = 0x0069;

    [return: MarshalAs(UnmanagedType.U1)]
    private unsafe bool callHCI(uint ax, uint bx, ref uint cx, ref uint dx) {
      GHCI_INTERFACE reg = new GHCI_INTERFACE();
      reg.EAX = ax;
      reg.EBX = bx;
      reg.ECX = cx;
      reg.EDX = dx;
      if (!this.CallBIOS(&reg) || !this.CheckAXStatus(reg.EAX)) return false;
      cx = reg.ECX;
      dx = reg.EDX;
      return true;
    }

    /// <summary>Physical address of the paragraph in the F segment that starts with the signature, or 0.</summary>
    private uint getSignatureBaseAddress(string signature) {
      if (!this.IsSupportHCI()) return 0;
      for (uint addr = 0xF0000; addr < 0x100000; addr += 0x10) {
        if (memoryValue2String(addr, signature.Length) == signature) return addr;
      }
      return 0;
    }

    /// <summary>A 32-bit little-endian memory value; 0 when it cannot be read.</summary>
    private uint memoryValue2UInt32(uint address) {
      uint cx = address, dx = 0;
      return callHCI(HCI_GET, HCI_MEMORY, ref cx, ref dx) ? dx : 0;
    }

    private ushort memoryValue2UInt16(uint address) {
      return (ushort)memoryValue2UInt32(address);
    }

    private byte memoryValue2Byte(uint address) {
      return (byte)memoryValue2UInt32(address);
    }

    /// <summary>Up to length ASCII characters from memory, ending early at a zero byte.</summary>
    private string memoryValue2String(uint address, int length) {
      StringBuilder sb = new StringBuilder();
      for (uint i = 0; i < length; i++) {
        byte b = memoryValue2Byte(address + i);
        if (b == 0) break;
        sb.Append((char)b);
      }
      return sb.ToString();
    }

    /// <summary>An EC config register; 0 when it cannot be read.</summary>
    public byte ReadECConfig(ECConfigType type, uint register) {
      uint cx = ((uint)type << 16) | register, dx = 0;
      return callHCI(HCI_GET, HCI_EC_CONFIG, ref cx, ref dx) ? (byte)dx : (byte)0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool WriteECConfig(ECConfigType type, uint register, byte value) {
      uint cx = ((uint)type << 16) | register, dx = value;
      return callHCI(HCI_SET, HCI_EC_CONFIG, ref cx, ref dx);
    }

    /// <summary>The GPU capable flags and the display hotkey flags (HotKey bits).</summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool GetDisplayHotkeyFlag(ref uint gpucapableflag, ref uint disphotkeyflag) {
      uint cx = 0, dx = 0;
      if (!callHCI(HCI_GET, HCI_DISPLAY_HOTKEY, ref cx, ref dx)) return false;
      gpucapableflag = cx;
      disphotkeyflag = dx;
      return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsSupportGetDigitalDisplayPortInfo() {
      if (IsOverrideDigitalDisplayPortInfo) return OverridedIsSupportGetDigitalDisplayPortInfo;
      uint cx = 0, dx = 0;
      return callHCI(HCI_GET, HCI_DIGITAL_PORT, ref cx, ref dx);
    }

    /// <summary>
    /// The four arrays of four port words (group, type, plug, priority; CX = array &lt;&lt; 8 | word)
    /// and the groups decoded from them; null when they cannot be read.
    /// </summary>
    public SortedDictionary<int, DigitalDisplayGroupInfo> GetDigitalDisplayPortInfo(out uint[] exarray, out uint[] typearray, out uint[] plugarray, out uint[] priorarray) {
      exarray = typearray = plugarray = priorarray = null;
      if (IsOverrideDigitalDisplayPortInfo) return OverridedDigitalDisplayPortInfo;
      uint[][] words = new uint[4][];
      for (uint a = 0; a < 4; a++) {
        words[a] = new uint[4];
        for (uint i = 0; i < 4; i++) {
          uint cx = (a << 8) | i, dx = 0;
          if (!callHCI(HCI_GET, HCI_DIGITAL_PORT, ref cx, ref dx)) return null;
          words[a][i] = dx;
        }
      }
      exarray = words[0];
      typearray = words[1];
      plugarray = words[2];
      priorarray = words[3];
      return getDigitalDisplayPortInfoFromArray(exarray, typearray, plugarray, priorarray);
    }
  }
}
