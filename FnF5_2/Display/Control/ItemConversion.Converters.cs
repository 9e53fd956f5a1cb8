namespace Solvimex.Display.Control {
  using Solvimex.Display.DataType;

  internal partial class ItemConversion {
    /// <summary>A conversion with the pre-converters; the backends add their workarounds.</summary>
    public ItemConversion() {
      this.ConversionDelegate  = PreConverter;
      this.ConversionDelegate2 = PreConverter2;
    }

    /// <summary>The conversion of the AMD backend: its folder's workarounds.</summary>
    public static ItemConversion ForAMD {
      get {
        ItemConversion c = new ItemConversion();
        c.ConversionDelegate += AMD.WA_0004_Convert_amd_digital_as_dpdvihdmi.Converter;
        c.ConversionDelegate += AMD.WA_0005_Convert_amd_digital_as_digital.Converter;
        return c;
      }
    }

    /// <summary>Converts with the flags given, without asking the BIOS.</summary>
    public void Convert(GPUType gputype, ref DisplayItem item, uint capableflag, uint hotkeyflag) {
      this.ConversionDelegate(gputype, ref item, capableflag, hotkeyflag);
    }

    private void releaseResources() {
      this.ConversionDelegate  = null;
      this.ConversionDelegate2 = null;
    }
  }
}
