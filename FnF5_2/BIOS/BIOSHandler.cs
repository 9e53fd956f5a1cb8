/*
 * Reads machine identification and firmware version data, either from physical-memory tables found
 * by their signatures ("$TIT", "$BID", "SCT") through the memoryValue2* helpers, or from embedded
 * controller configuration bytes through ReadECConfig and WriteECConfig. A TVald instance created
 * by the constructor carries the HCI calls, and Dispose releases it, so every call that forwards
 * to it must come before Dispose. The power-board version can also be fetched by driving the
 * controller's I2C registers in a fixed write-then-poll sequence that restores register 0x81
 * afterwards. Packed 4-bit port descriptors are regrouped into sorted digital display groups.
 */
namespace Solvimex.BIOS {
  using System;
  using System.Runtime.InteropServices;
  using System.Collections.Generic;
  using System.Threading;
  using Microsoft.Win32;
  using Solvimex.Display;

  public partial class BIOSHandler : System.IDisposable {
    #region Declaration Constants
    /// <summary>
    /// This key's presence is the only thing IsSolvimexManufacture checks; its values are never
    /// read.
    /// </summary>
    private const string Reg_ACPI_Inhouse = @"SYSTEM\CurrentControlSet\Enum\ACPI\TOS6208";
    #endregion

    #region Private Variables
    /// <summary>
    /// Created by the constructor and set back to null by releaseTvald, so CallBIOS, IsSupportHCI
    /// and GetMachineTypeName rely on Dispose not having run yet.
    /// </summary>
    private TVald tvald = null;
    /// <summary>
    /// Returns the absolute address of the first match, or 0 when nothing matches, so a match at
    /// address 0 cannot be told apart from a miss. Offsets run from 0 to searchLength minus the
    /// signature length, inclusive. For example, "SOLVIMEX" (8 characters) searched over 0x1000
    /// bytes tests offsets 0 to 0xFF8.
    /// </summary>
    private uint searchString(string signature, uint baseAddress, uint searchLength) {
      uint ofs;
      string keystr_r;
      string keystr;

      if (signature.Length <= 0) return 0;
      // Besides rejecting a window too small for the signature, this keeps the unsigned expression
      // searchLength - signature.Length in the loop condition from wrapping below zero.
      if (signature.Length > searchLength) return 0;

      // The signature is split so that a one-byte read can reject most offsets before the longer
      // read of the remaining characters is made.
      keystr = signature.Substring(0, 1);
      keystr_r = signature.Substring(1, signature.Length - 1);

      ofs = 0;
      // A do-while always tests offset 0, so a signature exactly as long as the window is checked
      // at that one offset.
      do {
        if (memoryValue2String(ofs + baseAddress, 1) == keystr &&
            memoryValue2String(ofs + baseAddress + 1, signature.Length - 1) == keystr_r) {
          return ofs + baseAddress;
        }
        ofs++;
      } while (ofs <= searchLength - signature.Length);

      return 0;
    }

    private static Solvimex.Display.OutputTechnology getOutputTechFromDigitalDisplayPortType(uint val) {
      // The raw value is matched against each enum member; a value that is not a member, or a
      // member without a case below, falls through to Unknown.
      foreach (DigitalDisplayPortType ddpt in Enum.GetValues(typeof(DigitalDisplayPortType))) {
        if (val != (uint)ddpt) continue;
        switch (ddpt) {
        case DigitalDisplayPortType.DisplayPort   : return Solvimex.Display.OutputTechnology.DISPLAYPORT_EXTERNAL;
        case DigitalDisplayPortType.HDMI          : return Solvimex.Display.OutputTechnology.HDMI;
        case DigitalDisplayPortType.DVI           : return Solvimex.Display.OutputTechnology.DVI;
        case DigitalDisplayPortType.DP_RGB        : return Solvimex.Display.OutputTechnology.HD15;
        }
      }
      return Solvimex.Display.OutputTechnology.Unknown;
    }
    #endregion

    /// <summary>
    /// Tvaldbridgeに、呼び出しを委譲する関数
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    private unsafe bool CallBIOS(GHCI_INTERFACE* reg) {
      return this.tvald.CallBIOS(reg);
    }
    /// <summary>
    /// AXレジスタの値がエラーかどうか判定する
    /// </summary>
    /// <param name="ax">AXレジスタの値</param>
    /// <returns>成功:true 失敗:false</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    private bool CheckAXStatus(uint ax) {
      // Success means the AH byte (bits 8 to 15) is zero; for example, 0x0044 passes and 0x8000
      // fails.
      return (ax & 0x0000FF00) == 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    private Boolean IsSupportHCI() {
      return this.tvald.IsSupportHCI();
    }

    /// <summary>
    /// Each array element packs four 4-bit fields in its low 16 bits, and the same nibble position
    /// across the arrays describes one connector: exarray gives its group number, typearray its
    /// port type, priorarray its priority and plugarray its plug state.
    /// </summary>
    internal static SortedDictionary<int, DigitalDisplayGroupInfo> getDigitalDisplayPortInfoFromArray(uint[] exarray, uint[] typearray, uint[] plugarray, uint[] priorarray) {
      #region Creat Information List of Digital display
      // exarray, typearray and plugarray must each hold exactly four elements; otherwise null is
      // returned instead of an empty dictionary.
      if (
        exarray      == null || typearray == null || plugarray == null ||
        exarray.Length != 4 || typearray.Length != 4 || plugarray.Length != 4
      )  return null;
      SortedDictionary<int, DigitalDisplayGroupInfo>  listDigitalDisplayGroupInfo = new SortedDictionary<int, DigitalDisplayGroupInfo>();
      uint exbit, bits, priority, plug, xor;
      // Only group numbers 1 to 7 are collected, so nibbles holding 0 or 8 to 15 in exarray belong
      // to no group.
      for (int pi = 1; pi < 8; pi = pi + 1) {
        DigitalDisplayGroupInfo  ddgi = new DigitalDisplayGroupInfo();
        uint bi;
        // The group number is copied into all four nibbles; for example, pi = 3 gives 0x3333.
        uint pbi = (uint)((((pi << 4) | pi) << 4 | pi) << 4 | pi);
        for (int i = 0 ; i < 4 ; i++) {
          // XOR leaves a zero nibble exactly where exarray holds the group number; for example,
          // exarray[0] = 0x0021 and pi = 1 give 0x1130, whose lowest nibble is zero, so connector
          // 0 of that element joins group 1.
          xor = ((exarray[i] ^ pbi));
          for (bi = 0; bi < 16 ; bi = bi + 4) {
            exbit = (uint)15 << (int)bi;
            if ((exbit & xor) == 0) {
              bool f;
              bits     = (uint)((typearray[i] & exbit) >> (int)bi);
              priority = (uint)((priorarray[i] & exbit) >> (int)bi);
              plug     = (uint)((plugarray[i] & exbit) >> (int)bi);
              // Only a plug nibble equal to 1 sets the flag; any other value leaves it false.
              f = (plug == 1);
              // Connectors are keyed by their priority nibble, so the priority decides the order
              // of connectors within a group.
              ddgi.Connectors.Add((int)priority, new DigitalDisplayPortInfo(BIOSHandler.getOutputTechFromDigitalDisplayPortType(bits), f));
            }
          }
        }
        // Groups with no connectors are left out, so the result can have gaps in its keys or be
        // empty.
        if (ddgi.Connectors.Count > 0) {
          listDigitalDisplayGroupInfo.Add(pi, ddgi);
        }
      }
      #endregion
      return listDigitalDisplayGroupInfo;
    }

    #region Ctor

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public BIOSHandler() {
      this.tvald = new TVald();
      return;
    }


    /// <summary>
    /// リソースの破棄
    /// </summary>
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
      if (disposing) {
        // Only the managed path releases tvald; a call with disposing false does nothing.
        this.releaseTvald();
      }
    }

    /// <summary>
    /// リソースの破棄
    /// </summary>
    public void Dispose() {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    private void releaseTvald() {
      // The null check and reset make a second Dispose call do nothing.
      if (this.tvald != null) {
        this.tvald.Dispose();
        this.tvald = null;
      }
    }

    #endregion Ctor

    #region  [1] Get BIOS Informations

    /// <summary> [1-0] 機種識別子を返す </summary>
    public byte GetLegacyMachineID1() {
      // $TITテーブルのポインタを取得している場合
      uint titAddress = getSignatureBaseAddress("$TIT");
      // The $TIT table holds 8-byte entries starting at offset 8, bounded by the 16-bit size at
      // offset 4; for example, a size of 0x20 scans the entries at offsets 8, 0x10 and 0x18.
      if (titAddress > 0) {
        uint indexAddress =  0;
        ushort titSize = this.memoryValue2UInt16(titAddress + 4);
        uint addr = 8;
        while (addr < titSize){
          // The entry whose first two words are 0x06 and 0x05 carries a 32-bit pointer at its
          // offset 4, and the ID byte is read from that address.
          if (this.memoryValue2UInt16(addr + titAddress) == 0x06 && this.memoryValue2UInt16(addr + titAddress + 2) == 0x05) {
            indexAddress = this.memoryValue2UInt32(addr + titAddress + 4);
            break;
          }
          addr = addr + 8;
        }
        // No matching entry, or a stored pointer of 0, falls back to the fixed address 0xFFFFFFFE.
        if (indexAddress == 0) indexAddress = 0xFFFFFFFE;
        return this.memoryValue2Byte(indexAddress);
      }
      // $TITが無い古い機種 & SCTテーブルのポインタを取得している場合
      uint sctAddress = getSignatureBaseAddress("SCT");
      if (sctAddress > 0) { return this.memoryValue2Byte(sctAddress + 0xF000A); }
      // どちらも無い場合
      return this.memoryValue2Byte(0xFFFFFFFE);
    }

    /// <summary>
    /// Sources are tried in the order $TIT, $BID, SCT and then a fixed address; the $TIT and fixed
    /// paths return a single byte widened to ushort, while the $BID and SCT paths read a 16-bit
    /// word.
    /// </summary>
    public ushort GetLegacyMachineID2() {
      // $TITテーブルのポインタを取得できた場合
      uint titAddress = getSignatureBaseAddress("$TIT");
      if (titAddress > 0) {
        uint indexAddress =  0;
        ushort titSize = this.memoryValue2UInt16(titAddress + 4);
        uint addr = 8;
        while (addr < titSize){
          if (this.memoryValue2UInt16(addr + titAddress) == 0x06 && this.memoryValue2UInt16(addr + titAddress + 2) == 0x05) {
            // This reads the byte after the one GetLegacyMachineID1 uses; a stored pointer of 0
            // yields address 1 rather than the fallback.
            indexAddress = this.memoryValue2UInt32(addr + titAddress + 4) + 1;
            break;
          }
          addr = addr + 8;
        }
        if (indexAddress == 0) indexAddress = 0xFFFFFFFA;
        return this.memoryValue2Byte(indexAddress);
      }
      // $TITが無い古い機種 &電源盤PIXIE対応IDテーブルのポインタを取得している場合
      uint bidAddress = getSignatureBaseAddress("$BID");
      if (bidAddress > 0) { return this.memoryValue2UInt16(bidAddress + 5); }
      uint sctAddress = getSignatureBaseAddress("SCT");
      if (sctAddress > 0) { return this.memoryValue2UInt16(sctAddress + 0xF000B); }
      // どちらも無い場合
      return this.memoryValue2UInt16(0xFFFFFFFA);
    }

    // 備考:2012/12/16 - ボードIDとシステムIDが16bit分、取得できるのは下位の8bit分だけだった
    // 備考:2012/12/19 - マシン情報の下位8bitを取得する処理に変更した。
    public String GetMachineTypeName() {
      // Without HCI support the score can only be 0, 1 or 2, and with it only 7, 8 or 9, so a
      // score of 8 does not tell which of the two signatures was found.
      int matchPoint = 0;
      Boolean isSupportHCI = this.tvald.IsSupportHCI();
      // Scoring: HCI support counts 7, and the SOLVIMEX string and the $BID table count 1 each, so
      // the total runs from 0 to 9. For example, HCI plus both signatures gives 9, and HCI alone
      // gives 7.
      matchPoint = (isSupportHCI) ? 7:0;

      // The "SOLVIMEX" string is searched within the 4 KB window starting at 0x0FE000.
      uint stringPtr = searchString("SOLVIMEX", 0x0FE000, 0x1000);
      if (stringPtr != 0) matchPoint++;

      stringPtr = getSignatureBaseAddress("$BID");
      if (stringPtr != 0) matchPoint++;

      switch (matchPoint) {
      case 0 :
        // 非SOLVIMEXマシン
        return "Non-Solvimex Bios";
      case 1 :
      case 2 :
      case 3 :
      case 4 :
      case 5 :
      case 6 :
        return "SOLVIMEX Bios(Not support HCI)";
      case 7 :
        return "Non-Solvimex Bios(Support HCI)";
      case 8 :
        return "Solvimex Bios(without HCI 0069H function)";
      case 9 :
        return "Solvimex Bios(with HCI 0069H function)";
      default:
        return "Other undefined Machine";
      }
    }

    public String GetBoolBlockVersion() {
      uint bid_ptr;
      bid_ptr = getSignatureBaseAddress("$BID");
      // With a $BID table, the version is 8 characters at offset 12; otherwise 6 characters are
      // read from a fixed address.
      if (bid_ptr > 0) { return this.memoryValue2String(bid_ptr + 12, 8); }
      return this.memoryValue2String(0xFFFFC018, 6);
    }

    public String GetSystemBIOSVersion() {
      // Read as 7 characters at a fixed address, with no signature lookup or check.
      return this.memoryValue2String(0xFE008, 7);
    }

    public String GetSystemBIOSDate() {
      return this.memoryValue2String(0xFFFF5, 8);
    }

    public String GetECType() {
      return this.memoryValue2String(0xFFFFC020, 4);
    }
    /// <summary>
    /// The low nibble of this same byte selects the controller-based path in GetECVersion,
    /// GetKBCVersion and GetPSCVersion.
    /// </summary>
    public byte GetECRegister00() {
      return ReadECConfig(ECConfigType.EC1_1,0);
    }

    public String GetVBIOSVersion() {
      uint ret = 0;

      // Searches the first 8 KB from 0xC0000; the version is the 6 characters starting 19 bytes
      // after the match, and null is returned when nothing matches.
      ret = searchString("SOLVIMEX", 0xC0000, 0x2000);
      if (ret > 0) { return this.memoryValue2String(ret + 19, 6); }
      return null;
    }

    public String GetECVersion() {
      // When the low nibble of EC offset 0 is 1, the major byte comes from offset 193 and the
      // minor from 192; for example, 0x1 and 0x05 format as "v1.05".
      if ((this.ReadECConfig(ECConfigType.EC1_1, 0) & 0x0f) == 0x01) {
        return
          string.Format("v{0:X}.{1:X2}",
            this.ReadECConfig(ECConfigType.EC1_1, 193),
            this.ReadECConfig(ECConfigType.EC1_1, 192));
      } else {
        uint ret1 = getSignatureBaseAddress("SCT");
        if (ret1 > 0) {
          // Here the low byte of the word is the major part and the high byte the minor; for
          // example, 0x0502 formats as "v2.05".
          ushort ec = this.memoryValue2UInt16(ret1 + 0xF0020);
          return string.Format("v{0:X}.{1:X2}", (ec & 0x0FF), (ec >> 8));
        }
      }

      return null;
    }

    public String GetKBCVersion() {
      // Unlike the EC and PSC versions, there is no SCT fallback, so any other low nibble gives
      // null.
      if ((this.ReadECConfig(ECConfigType.EC1_1, 0) & 0x0f) == 0x01) {
        return
          string.Format("v{0:X}.{1:X2}",
            this.ReadECConfig(ECConfigType.EC1_1, 206),
            this.ReadECConfig(ECConfigType.EC1_1, 205));
      }
      return null;
    }

    public String GetPSCVersion() {
      if ((this.ReadECConfig(ECConfigType.EC1_1, 0) & 0x0f) == 0x01) {
        return
          string.Format("v{0:X}.{1:X2}",
            this.ReadECConfig(ECConfigType.EC1_1, 197),
            this.ReadECConfig(ECConfigType.EC1_1, 196));
      } else {
        // Same SCT layout as GetECVersion, but the word is read at offset 0xF001E instead of
        // 0xF0020.
        uint ret1 = getSignatureBaseAddress("SCT");
        if (ret1 > 0) {
          ushort ec = this.memoryValue2UInt16(ret1 + 0xF001E);
          return string.Format("v{0:X}.{1:X2}", (ec & 0x0FF), (ec >> 8));
        }
      }
      return null;
    }

    /// <summary>
    /// 電源盤のソフトウェアバージョンをI2C経由で直接取得する
    /// </summary>
    public string GetPSCVersionByI2C() {
      byte backup = 0;
      bool isBackedUp = false;
      try {
        // EC Config の 0x80(ONBOARD_I2C_2_CONTROL)bit7 が 0 だと何らかのエラーを含んでいるので
        // 取得しない（例外発生）
        // A bus whose ready bit (bit 7) is clear is not used at all, and nothing has been written
        // to the EC yet at this point.
        byte status = this.ReadECConfig(ECConfigType.EC1_1, 0x80);
        if ((status & 0x80) == 0) {
          throw new Exception(string.Format("Config 80h bit7 is Zero val = {0:X2}h", status));
        }

        // 0x81 の値をバックアップしておく
        backup = this.ReadECConfig(ECConfigType.EC1_1, 0x81);
        isBackedUp = true;

        // I2Cの設定値を以下のように決めておきましょう。
        // 0x81  : 0x00
        // 0x83  : 0x28
        // 0x90  : 0x01
        // 0x91  : @Slave address（0xE0) 0xE0 = Power Board
        // 0x82  : @呼び出しコマンド = 0x01
        // ただし、「E0」は電源盤への接続固定なので、決め打ちとのこと
        byte[, ,] param = new byte[1, 3, 2] { { { 0x81,0x00 },{ 0x83,0x28 },{ 0x90,0x01 } } };
        // The three setup registers are written in the order 0x81, 0x83 and 0x90, and the first
        // failed write stops the sequence.
        for (byte i = 0; i < 3; i++) {
          if (this.WriteECConfig(ECConfigType.EC1_1, param[0, i, 0], param[0, i, 1]) == false) {
            throw new Exception(
              string.Format("Write at {0:X2} val = {1:X2}", param[0, i, 0], param[0, i, 1])
              );
          }
        }

        // The slave address must be set before the command write to 0x82 that starts the transfer;
        // this first transfer, with 0xE0, returns the minor part.
        if (this.WriteECConfig(ECConfigType.EC1_1, 0x91, 0xE0) == false) {
          throw new Exception(
            string.Format("Write at {0:X2} val = {1:X2}", 0x91, 0xE0)
            );
        }

        if (this.WriteECConfig(ECConfigType.EC1_1, 0x82, 0x01) == false) {
          throw new Exception(
            string.Format("Write at {0:X2} val = {1:X2}", 0x82, 0x01)
            );
        }
        status = 0; byte i1;
        // Up to five reads 10 ms apart, accepting only the exact value 0x80, so any other bit
        // still set counts as not ready.
        for (i1 = 0; i1 < 5; i1++) {
          status = this.ReadECConfig(ECConfigType.EC1_1, 0x80);
          if (status == 0x80) break;
          Thread.Sleep(10);
        }
        if (status != 0x80) {
          throw new Exception(
            string.Format("Error at {0:X2} is not 80h /  val = {1:X2}", 0x80, status)
            );
        }
        status = 0;
        // Up to twenty reads 10 ms apart, waiting for 0x92 at 0x9F before the result byte at 0x9A
        // is read.
        for (i1 = 0; i1 < 20; i1++) {
          status = this.ReadECConfig(ECConfigType.EC1_1, 0x9F);
          if (status == 0x92) break;
          Thread.Sleep(10);
        }
        if (status != 0x92) {
          throw new Exception(
          string.Format("Error at {0:X2} is not 92h /  val = {1:X2}", 0x9F, status)
            );
        }
        byte minor = this.ReadECConfig(ECConfigType.EC1_1, 0x9A);
        // The second transfer repeats the same sequence with slave address 0xE1 and returns the
        // major part.
        if (this.WriteECConfig(ECConfigType.EC1_1, 0x91, 0xE1) == false) {
          throw new Exception(
            string.Format("Write at {0:X2} val = {1:X2}", 0x91, 0xE1)
            );
        }
        if (this.WriteECConfig(ECConfigType.EC1_1, 0x82, 0x01) == false) {
          throw new Exception(
            string.Format("Write at {0:X2} val = {1:X2}", 0x82, 0x01)
            );
        }
        status = 0;
        for (i1 = 0; i1 < 5; i1++) {
          status = this.ReadECConfig(ECConfigType.EC1_1, 0x80);
          if (status == 0x80) break;
          Thread.Sleep(10);
        }
        if (status != 0x80) {
          throw new Exception(
            string.Format("Error at {0:X2} is not 80h /  val = {1:X2}", 0x80, status)
            );
        }
        status = 0;
        for (i1 = 0; i1 < 20; i1++) {
          status = this.ReadECConfig(ECConfigType.EC1_1, 0x9F);
          if (status == 0x92) break;
          Thread.Sleep(10);
        }
        if (status != 0x92) {
          throw new Exception(
          string.Format("Error at {0:X2} is not 92h /  val = {1:X2}", 0x9F, status)
            );
        }
        byte major = this.ReadECConfig(ECConfigType.EC1_1, 0x9A);

        // バックアップしておいた値を戻す
        this.WriteECConfig(ECConfigType.EC1_1, 0x81, backup);

        return string.Format("v{0:X}.{1:X2}", major, minor);
      }
      catch (Exception ex) {
        // A failed transfer still gives 0x81 its backed-up value back.
        if (isBackedUp) this.WriteECConfig(ECConfigType.EC1_1, 0x81, backup);
        throw ex;
      }
    }
    public Solvimex.BIOS.DockerStatus GetDockerStatus() {
      // The raw byte is cast without a range check, so a value that matches no DockerStatus member
      // is passed through unchanged.
      return (Solvimex.BIOS.DockerStatus)this.ReadECConfig(ECConfigType.EC1_1, 0x26);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsACOnline() {
      // Only bit 0 of EC offset 0x03 is tested; the other bits do not affect the result.
      return ((this.ReadECConfig(ECConfigType.EC1_1, 0x03) & 0x01) != 0);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsSolvimexManufacture() {
      // 結果をこのフラグへ格納
      bool ret = false;
      RegistryKey rk = null;
      try {
        // ACPIのdevキーを見ると判定できる
        rk = Registry.LocalMachine.OpenSubKey(Reg_ACPI_Inhouse, false);
        ret = (rk != null);
      }
      catch (Exception) {
        /* Nothing */
      }
      finally {
        if (rk != null) {
          rk.Close();
        }
      }
      return ret;
    }
    #endregion AccessBIOS

    #region DisplayAccessManager

    #region Get Digital DeviceData

    public SortedDictionary<int, DigitalDisplayGroupInfo> GetDigitalDisplayPortInfo() {
      uint[] exarray, typearray, plugarray, priorarray;
      // Forwards to the overload with four out parameters and discards the arrays that it fills.
      return GetDigitalDisplayPortInfo(out exarray , out typearray, out plugarray, out priorarray);
    }

    public static SortedDictionary<int, DigitalDisplayGroupInfo> GetDigitalDisplayPortInfoFromArray(uint[] exarray, uint[] typearray, uint[] plugarray, uint[] priorarray) {
      // Public entry point to the same decoding, so that arrays obtained elsewhere can be turned
      // into display groups without a BIOSHandler instance.
      return BIOSHandler.getDigitalDisplayPortInfoFromArray(exarray, typearray, plugarray, priorarray);
    }

    /// <summary>
    /// Get or Set User flag to override Digital Port Info IF the flag is true.
    /// </summary>
    public static bool IsOverrideDigitalDisplayPortInfo { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }

    /// <summary>
    /// 取得する値を強制的に入れ替えて返すフラグ
    /// </summary>
    public static bool OverridedIsSupportGetDigitalDisplayPortInfo { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }

    /// <summary>
    /// 取得する値を強制的に入れ替えて返す
    /// </summary>
    public static SortedDictionary<int, DigitalDisplayGroupInfo> OverridedDigitalDisplayPortInfo { get; set; }

    #endregion Get Digital DeviceData
    #endregion DisplayAccessManager
  }
}
