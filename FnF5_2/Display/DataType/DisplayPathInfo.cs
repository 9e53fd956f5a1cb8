/*
 * Holds the description of a display path: which source and target it links, the connector kind
 * with an optional alias, rotation, scaling, scan-line order and refresh rate, together with the
 * timing, color and gamma data of the target mode. DisplayPathInfo owns one SourceModeInfo, one
 * TargetModeInfo and one TargetDeviceName, deep-copies all three in Clone, and writes them last in
 * its XML output, after its own scalar fields. TargetModeInfo clones its color and gamma objects
 * in the same way, compares every field in Equals, and writes and reads its fields as a fixed
 * sequence of named elements. In both classes ReadXml reads the elements in exactly the order
 * WriteXml writes them, so the two methods must change together.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Solvimex.Display.Color.DataType;

namespace Solvimex.Display.DataType {
    /// <summary>
    /// Timing and color description of one target mode: pixel rate, horizontal and vertical sync
    /// rates, active and total region, a video standard code, scan-line order, color data, and a
    /// 1-D and a 3-D gamma table, each table with its own on/off flag. Because it implements
    /// IXmlSerializable, XmlSerializer uses the WriteXml and ReadXml below instead of reflecting
    /// over the public properties.
    /// </summary>
    [Serializable]
    public class TargetModeInfo : 
    	ICloneable, 
    	IEquatable<TargetModeInfo>, 
    	IXmlSerializable
    {
    	
    	/// <summary>
    	/// Signed 64-bit pixel rate; neither the setter, the constructor nor ReadXml checks its
    	/// range or sign.
    	/// </summary>
    	private Int64 pixelRate;

    	private Rational hsyncFreq;

    	private Rational vsyncFreq;
    	
    	private Region2D activeSize;
    	
    	private Region2D totalSize;

    	/// <summary>
    	/// Stored as a raw unsigned number, not an enum, so any value is accepted and compared as
    	/// it is.
    	/// </summary>
    	private UInt32 videoStandard;

    	private ScanlineOrdering scanLineOrdering;
    	
    	private ColorsData colors;
        
        /// <summary>
        /// The 1-D table is kept separate from isUseGammaTable, so a table can be present while
        /// switched off.
        /// </summary>
        private GammaArray gammaTable;

        private Boolean isUseGammaTable;

        /// <summary>
        /// The 3-D table has its own flag, isUseGamma3DTable; nothing in this class ties the two
        /// flags together, so both may be true at once.
        /// </summary>
        private GammaArray3D gamma3DTable;

        private bool isUseGamma3DTable;

    	/// <summary>
    	/// Get the deep copy of this instance.
    	/// </summary>
    	/// <returns></returns>
    	object ICloneable.Clone()
    	{
    		// Forwards to the typed Clone below, so a caller using ICloneable gets the same deep
    		// copy.
    		return Clone();
    	}
    	
    	/// <summary>
    	/// MemberwiseClone copies every field, including the flags and timing values. The three
    	/// checks that follow replace the shared references to colors and to both gamma tables with
    	/// clones of their own, so changing a table in the copy leaves the original alone. A null
    	/// reference stays null in the copy. The Rational and Region2D fields are kept as
    	/// MemberwiseClone left them.
    	/// </summary>
    	public TargetModeInfo Clone()
    	{
    		TargetModeInfo archCopy = (TargetModeInfo)(this.MemberwiseClone());

    		if (this.colors != null)
    		{
    			archCopy.colors = this.colors.Clone();
    		}

            if (this.gammaTable != null)
            {
                archCopy.gammaTable = this.gammaTable.Clone();
            }

            if (this.gamma3DTable != null)
            {
                archCopy.gamma3DTable = this.gamma3DTable.Clone();
            }

    		return archCopy;
    	}
    	
        /// <summary>
        /// Pixel Rate of the target mode
        /// </summary>
    	public Int64 PixelRate { 
    		get { 
    			return this.pixelRate;
    		} 

    		set { 
    			this.pixelRate = value;
    		} 
    	}

    	/// <summary>
    	/// Horizontal Synchronization Frequency of the target mode
    	/// </summary>
    	public Rational hSyncFreq {
    		get { 
    			return this.hsyncFreq;
    		} 
    	
    		set { 
                this.hsyncFreq = value;
    		} 
    	
    	}
    	
    	/// <summary>
    	/// Vertical Synchronization Frequency of the target mode
    	/// </summary>
    	public Rational vSyncFreq { 
    		get { 
    			return this.vsyncFreq;
    		} 
    	
    		set { 
                this.vsyncFreq = value;
    		} 
    	
    	}
    	
    	/// <summary>
    	/// The size of the diaplay active region
    	/// </summary>
    	public Region2D ActiveSize { 
    		get { 
    			return this.activeSize;
    		} 

    		set { 
    			this.activeSize = value;
    		} 
    	}

    	/// <summary>
    	/// The size of the diaplay total region
    	/// </summary>
    	public Region2D TotalSize { 
    		get { 
    			return this.totalSize;
    		} 

    		set { 
    			this.totalSize = value;
    		} 
    	}

    	/// <summary>
    	/// Video Standard of the target mode, see VideoStandard
    	/// </summary>
    	public UInt32 VideoStandard { 
    		get { 
    			return this.videoStandard;
    		} 
    	
    		set { 
    			this.videoStandard = value;
    		} 
    	}


    	/// <summary>
    	/// Scan line order of the target mode.
    	/// </summary>
    	public ScanlineOrdering ScanLineOrdering { 
    		get { 
    			return this.scanLineOrdering;
    		} 

    		set { 
    			this.scanLineOrdering = value;
    		} 
    	}

    	/// <summary>
    	/// Color Properties of target. 
    	/// <see>Solvimex.Display.Color.DataType.ColorsData</see>
    	/// </summary>
    	public ColorsData Colors { 
    		get { 
    			return this.colors;
    		} 

    		set { 
    			this.colors = value;
    		} 
    	}

        /// <summary>
        /// 1-D GammaTable
        /// </summary>
        public GammaArray GammaTable { 
    		get { 
    			return this.gammaTable;
    		} 

    		set { 
    			this.gammaTable = value;
    		} 
    	}

        /// <summary>
        /// Judege whether using 1-D GammaTable
        /// </summary>
        public Boolean IsUseGammaTable { 
    		// MarshalAs U1 makes this bool marshal as a single byte when exposed to native code,
    		// instead of the default four-byte Windows BOOL; the setter's parameter below and the
    		// other flag properties use the same one-byte form.
    		[return: MarshalAs(UnmanagedType.U1)]
    		get { 
    			return this.isUseGammaTable;
    		} 

    		[param: MarshalAs(UnmanagedType.U1)]
    		set { 
    			this.isUseGammaTable = value;
    		} 
    	}

        /// <summary>
        /// 3-D GammaTable
        /// </summary>
        public GammaArray3D Gamma3DTable { 
    		get { 
    			return this.gamma3DTable;
    		} 

    		set { 
    			this.gamma3DTable = value;
    		} 
    	}

        /// <summary>
        /// Judege whether using 3-D GammaTable
        /// </summary>
        public bool IsUseGamma3DTable { 
    		[return: MarshalAs(UnmanagedType.U1)]
    		get { 
    			return this.isUseGamma3DTable;
    		} 

    		[param: MarshalAs(UnmanagedType.U1)]
    		set { 
    			this.isUseGamma3DTable = value;
    		} 
    	}

        /// <summary>
        /// TargetModeInfo constructor.
        /// </summary>
        /// <param name="pr">Pixel Rate of target mode</param>
        /// <param name="hsync">Horizontal Scan-out Frequency of target mode</param>
        /// <param name="vsync">Vertical Refresh Frequency of target mode</param>
        /// <param name="active">Active display Resolution</param>
        /// <param name="total">Total display Resolution</param>
        /// <param name="vs">Video Standard</param>
        /// <param name="slo">Scan line order of the target mode.</param>
    	public TargetModeInfo(
    		Int64 pr, 
    		Rational hsync, 
    		Rational vsync, 
    		Region2D active,
    		Region2D total,
    		UInt32 vs,
    		ScanlineOrdering slo
    		)
    	{
    		// Only the timing values come from the caller. Color data and both gamma tables are
    		// created empty, and both flags start false, so a new mode applies no gamma until a
    		// caller sets IsUseGammaTable or IsUseGamma3DTable.
    		this.pixelRate = pr;
    		this.hsyncFreq = hsync;
    		this.vsyncFreq = vsync;
    		this.activeSize = active;
    		this.totalSize = total;
    		this.videoStandard = vs;
    		this.scanLineOrdering = slo;
    		this.colors = new ColorsData();
    		this.gammaTable = new GammaArray();
    		this.gamma3DTable = new GammaArray3D();
    		this.isUseGammaTable = false;
            this.isUseGamma3DTable = false;
    	}

        /// <summary>
        /// TargetModeInfo default constructor.
        /// </summary>
    	public TargetModeInfo()
    	{
    		// The timing fields keep their type defaults (zero for the integers), but colors and
    		// both gamma tables are still allocated. Clone and Equals therefore find non-null
    		// objects unless a caller or ReadXml later replaces them.
    		this.colors = new ColorsData();
    		this.gammaTable = new GammaArray();
    		this.gamma3DTable = new GammaArray3D();
    		this.isUseGammaTable = false;
            this.isUseGamma3DTable = false;
    	}

    	/// <summary>
    	/// Reference equality is tested first, which also covers both operands being null. The
    	/// casts to object in the next check keep that null test from calling this operator again
    	/// and recursing. Two non-null operands are then compared by Equals(TargetModeInfo).
    	/// </summary>
    	[return: MarshalAs(UnmanagedType.U1)]
    	public static bool operator ==(TargetModeInfo a, TargetModeInfo b)
    	{
    			// If both are null, or both are same instance, return true.
    			if (System.Object.ReferenceEquals(a, b))
    			{
    					return true;
    			}
    			// If one is null, but not both, return false.
    			if (((object)a == null) || ((object)b == null))
    			{
    					return false;
    			}
    			return a.Equals(b);

    	}
    	
    	/// <summary>
    	/// Defined as the negation of ==, so the two operators always give opposite answers for the
    	/// same operands.
    	/// </summary>
    	[return: MarshalAs(UnmanagedType.U1)]
    	public static bool operator !=(TargetModeInfo a, TargetModeInfo b)
    	{
    			return !(a == b);
    	}

    	/// <summary>
    	/// Rejects null and any object whose runtime type differs from this one's, so through this
    	/// overload a subclass instance does not equal a plain TargetModeInfo even when every field
    	/// matches. A matching object is cast and handed to the typed overload.
    	/// </summary>
    	[return: MarshalAs(UnmanagedType.U1)]
    	public override bool Equals(object obj)
    	{
    			// If parameter is null return false.
    			if (obj == null)
    			{
    					return false;
    			}
    			if (this.GetType() != obj.GetType())
    			{
    					return false;
    			}
    			TargetModeInfo tmi = (TargetModeInfo)obj;
    			return Equals(tmi);
    	}
    	
    	/// <summary>
    	/// Compares the plain numeric and enum fields first, then the sync rates and regions
    	/// through their types' static Equals, then the two gamma flags, and last the three nested
    	/// objects; the first mismatch returns false. This overload does not check the runtime
    	/// type, and == calls it directly.
    	/// </summary>
    	[return: MarshalAs(UnmanagedType.U1)]
    	public virtual bool Equals(TargetModeInfo other)
    	{

    			// If parameter is null return false.
    			if ((object)other == null)
    			{
    					return false;
    			}
    			if (this.pixelRate != other.pixelRate)
    			{
    					return false;
    			}
    			if (!Rational.Equals(this.hsyncFreq, other.hsyncFreq))
    			{
    					return false;
    			}
    			if (!Rational.Equals(this.vsyncFreq, other.vsyncFreq))
    			{
    					return false;
    			}
    			if (!Region2D.Equals(this.activeSize, other.activeSize))
    			{
    					return false;
    			}
    			if (!Region2D.Equals(this.totalSize, other.totalSize))
    			{
    					return false;
    			}
    			if (this.videoStandard != other.videoStandard)
    			{
    					return false;
    			}
    			if (this.scanLineOrdering != other.scanLineOrdering)
    			{
    					return false;
    			}

                // The 1-D and 3-D gamma flags are compared by themselves, before the table
                // contents, so two modes with identical tables still differ when only one of them
                // has a table switched on.
                if (this.IsUseGammaTable != other.IsUseGammaTable)
                {
                    return false;
                }
                if (this.isUseGamma3DTable != other.isUseGamma3DTable)
                {
                    return false;
                }

                // Null-aware comparison: when this side is null, the two are equal only if the
                // other side is null too; otherwise ColorsData.Equals decides, and it receives
                // other.colors even when that is null. Example: both null passes; this non-null
                // with other null goes to Equals with a null argument.
                if ((this.colors == null) ? (other.colors != null) : !this.colors.Equals(other.colors))
    			{
    					return false;
    			}

                // Same null-aware pattern, applied to the 1-D gamma table.
                if ((this.gammaTable == null) ? (other.gammaTable != null) : !this.gammaTable.Equals(other.gammaTable))
                {
                    return false;
                }

                // Same null-aware pattern, applied to the 3-D gamma table.
                if ((this.gamma3DTable == null) ? (other.gamma3DTable != null) : !this.gamma3DTable.Equals(other.gamma3DTable))
                {
                    return false;
                }
    			
    			return true;
    	}
    	
        /// <summary>
        /// Writes child elements only; the enclosing element for the mode is written by whoever
        /// serializes it, as IXmlSerializable requires. The order is PixelRate, hSyncFreq,
        /// vSyncFreq, ActiveSize, TotalSize, VideoStandard, ScanLineOrdering, IsUseGammaTable,
        /// IsUseGamma3DTable, Colors, GammaTable and Gamma3DTable. ReadXml reads the same twelve
        /// names in the same sequence, so a new field has to go in at the same position in both
        /// methods.
        /// </summary>
        public virtual void WriteXml(XmlWriter writer)
        {
        	
        	// Serializer
        	XmlSerializer valueSerializer;

        	XmlSerializer arraySerializer;
        	XmlSerializer arraySerializer2;
        	XmlSerializer arraySerializer3;
            XmlSerializer arraySerializer4;
            XmlSerializer arraySerializer5;

            XmlSerializer valueSerializer2;
            XmlSerializer valueSerializer3;
            XmlSerializer valueSerializer6;
            XmlSerializer valueSerializer7;


            // PixelRate
		    valueSerializer = new XmlSerializer(typeof(Int64));
		    ValueSerializeTool<Int64>.Serialize(
                writer,
				"PixelRate",
                this.pixelRate,
			    valueSerializer);

		    // hSyncFreq
		    arraySerializer3 = new XmlSerializer(typeof(Rational));
		    // The Rational serializer built just above also serves vSyncFreq below, so both sync
		    // rates share one serializer instance per call.
		    Rational _hsyncFreq = this.hsyncFreq;

		    ValueSerializeTool<Rational>.Serialize(
                writer, 
				"hSyncFreq", 
				_hsyncFreq,
			    arraySerializer3);

			// vSyncFreq
		    Rational _vsyncFreq = this.vsyncFreq;
		    ValueSerializeTool<Rational>.Serialize(
				writer, 
				"vSyncFreq", 
				_vsyncFreq,
			    arraySerializer3);
        	
			// ActiveSize
		    arraySerializer2 = new XmlSerializer(typeof(Region2D));
		    // One Region2D serializer is used for both ActiveSize and TotalSize.
		    Region2D _activeSize = this.activeSize;
		    ValueSerializeTool<Region2D>.Serialize(
				writer, 
				"ActiveSize", 
				_activeSize,
			    arraySerializer2);
        	
			// TotalSize
		    Region2D _totalSize = this.totalSize;
		    ValueSerializeTool<Region2D>.Serialize(
				writer, 
				"TotalSize", 
				_totalSize,
			    arraySerializer2);
            
            // VideoStandard
		    valueSerializer2 = new XmlSerializer(typeof(UInt32));
		    ValueSerializeTool<UInt32>.Serialize(
                writer,
				"VideoStandard",
                this.videoStandard,
			    valueSerializer2);

		    // ScanLineOrdering
		    valueSerializer3 = new XmlSerializer(typeof(ScanlineOrdering));
		    ValueSerializeTool<ScanlineOrdering>.Serialize(
                writer,
				"ScanLineOrdering",
                this.scanLineOrdering,
			    valueSerializer3);

            // IsUseGammaTable
            valueSerializer7 = new XmlSerializer(typeof(Boolean));
            // The two gamma flags are written before the tables they switch, and ReadXml restores
            // them in that same order.
            ValueSerializeTool<Boolean>.Serialize(
                writer,
                "IsUseGammaTable",
                this.isUseGammaTable,
                valueSerializer7);

            // IsUseGamma3DTable
            valueSerializer6 = new XmlSerializer(typeof(Boolean));
            ValueSerializeTool<Boolean>.Serialize(
                writer,
                "IsUseGamma3DTable",
                this.isUseGamma3DTable,
                valueSerializer6);

            // Colors
		    arraySerializer = new XmlSerializer(typeof(ColorsData));
		    // Colors and both gamma tables are passed exactly as the fields hold them, with no
		    // null test in this method.
		    ValueSerializeTool<ColorsData>.Serialize(
                writer,
                "Colors",
                this.colors,
			    arraySerializer);

            // GammaTable
            arraySerializer4 = new XmlSerializer(typeof(GammaArray));
            ValueSerializeTool<GammaArray>.Serialize(
                writer,
                "GammaTable",
                this.gammaTable,
                arraySerializer4);

            // Gamma3DTable
            arraySerializer5 = new XmlSerializer(typeof(GammaArray3D));
            ValueSerializeTool<GammaArray3D>.Serialize(
                writer,
                "Gamma3DTable",
                this.gamma3DTable,
                arraySerializer5);
    }

        /// <summary>
        /// The reader arrives on the mode's own start element. An empty element is only stepped
        /// over, leaving every field unchanged. Otherwise the reader moves past the start tag,
        /// reads the twelve child elements in WriteXml's order, and consumes the closing tag with
        /// ReadEndElement so the caller's reader ends up after this mode.
        /// </summary>
        public virtual void ReadXml(XmlReader reader)
        {
            if (!reader.IsEmptyElement)
            {
                // Read Start
                if (!reader.Read())
                {
                    // XmlReader.Read returns false when no node is left, so a document cut off
                    // right after the start tag ends here with an XmlException, before any field
                    // is assigned.
                    throw new XmlException("Error in Deserialization");
                }

                // Serializer
                XmlSerializer valueSerializer;

                XmlSerializer arraySerializer;
                XmlSerializer arraySerializer2;
                XmlSerializer arraySerializer3;
                XmlSerializer arraySerializer4;
                XmlSerializer arraySerializer5;

                XmlSerializer valueSerializer2;
                XmlSerializer valueSerializer3;
                XmlSerializer valueSerializer6;
                XmlSerializer valueSerializer7;

                // PixelRate
                valueSerializer = new XmlSerializer(typeof(Int64));
                // Each Deserialize call names the element it expects. The names must match
                // WriteXml's strings exactly, including the lower-case h and v in hSyncFreq and
                // vSyncFreq.
                this.pixelRate = ValueSerializeTool<Int64>.Deserialize(
                                                              reader,
                                                              "PixelRate",
                                                              valueSerializer);

                // hSyncFreq
                arraySerializer3 = new XmlSerializer(typeof(Rational));
                // The same Rational serializer is reused for vSyncFreq, just as in WriteXml.
                this.hsyncFreq = ValueSerializeTool<Rational>.Deserialize(
                                                    reader,
                                                    "hSyncFreq",
                                                    arraySerializer3);

                // vSyncFreq
                this.vsyncFreq = ValueSerializeTool<Rational>.Deserialize(
                                                    reader,
                                                    "vSyncFreq",
                                                    arraySerializer3);

                // ActiveSize
                arraySerializer2 = new XmlSerializer(typeof(Region2D));
                this.activeSize = ValueSerializeTool<Region2D>.Deserialize(
                                                    reader,
                                                    "ActiveSize",
                                                    arraySerializer2);

                // TotalSize
                this.totalSize = ValueSerializeTool<Region2D>.Deserialize(
                                                    reader,
                                                    "TotalSize",
                                                    arraySerializer2);

                // VideoStandard
                valueSerializer2 = new XmlSerializer(typeof(UInt32));
                this.videoStandard = ValueSerializeTool<UInt32>.Deserialize(
                                                      reader,
                                                      "VideoStandard",
                                                      valueSerializer2);

                // ScanLineOrdering
                valueSerializer3 = new XmlSerializer(typeof(ScanlineOrdering));
                this.scanLineOrdering = ValueSerializeTool<ScanlineOrdering>.Deserialize(
                                                                 reader,
                                                                 "ScanLineOrdering",
                                                                 valueSerializer3);

                // IsUseGammaTable
                valueSerializer7 = new XmlSerializer(typeof(Boolean));
                // The flags are stored straight into the fields; nothing here checks them against
                // the tables read afterwards.
                this.isUseGammaTable = ValueSerializeTool<Boolean>.Deserialize(
                                                                 reader,
                                                                 "IsUseGammaTable",
                                                                 valueSerializer7);

                // IsUseGamma3DTable
                valueSerializer6 = new XmlSerializer(typeof(Boolean));
                this.isUseGamma3DTable = ValueSerializeTool<Boolean>.Deserialize(
                                                                 reader,
                                                                 "IsUseGamma3DTable",
                                                                 valueSerializer6);

                // Colors
                arraySerializer = new XmlSerializer(typeof(ColorsData));
                // The deserialized objects replace the ones the constructor allocated, so after a
                // read colors and the gamma tables are whatever Deserialize returned.
                this.colors = ValueSerializeTool<ColorsData>.Deserialize(
                                                              reader,
                                                              "Colors",
                                                              arraySerializer);

                // GammaTable
                arraySerializer4 = new XmlSerializer(typeof(GammaArray));
                this.gammaTable = ValueSerializeTool<GammaArray>.Deserialize(
                                                              reader,
                                                              "GammaTable",
                                                              arraySerializer4);

                // Gamma3DTable
                arraySerializer5 = new XmlSerializer(typeof(GammaArray3D));
                this.gamma3DTable = ValueSerializeTool<GammaArray3D>.Deserialize(
                                                              reader,
                                                              "Gamma3DTable",
                                                              arraySerializer5);
                // Read End
                reader.ReadEndElement();
            }
            else { reader.Read(); }
        }


        /// <summary>
        /// Returning null is the usual IXmlSerializable practice when no schema is supplied.
        /// </summary>
        public virtual XmlSchema GetSchema()
        {
            return null;
        }
    }
}

namespace Solvimex.Display.DataType
{

    /// <summary>
    /// One display path: the source and target IDs it links, target availability, adapter device
    /// path, connector kind with an alias and a switch to use it, a user display name, rotation,
    /// scaling, scan-line order and refresh rate, plus the nested source mode, target mode and
    /// target device objects.
    /// </summary>
    [Serializable]
    public class DisplayPathInfo : 
    	ICloneable,
    	IXmlSerializable
    {
        /// <summary>
        /// The three nested objects are public fields, not properties, so callers can replace them
        /// or set them to null. Clone and the XML methods use them as they stand.
        /// </summary>
        public SourceModeInfo	SourceMode;     // Source Mode Info
        public TargetModeInfo	TargetMode;     // Target Mode Info
        public TargetDeviceName	TargetDevice;   // Edid infomaion class
        /// <summary>
        /// Holds 0xFFFFFFFF, the largest UInt32, which the SourceID notes describe as meaning no
        /// source is available.
        /// </summary>
        public static UInt32 InvalidSourceID = 0xFFFFFFFF;
    	
    	// Member variables
    	private String adapterDevicePath;
    	
    	private OutputTechnology outputConnector;

    	/// <summary>
    	/// Used in place of outputConnector only while isUseOutputConnectorAlias is true; see
    	/// GetOutputConnector.
    	/// </summary>
    	private OutputTechnology outputConnectorAlias;
    	
    	/// <summary>
    	/// Switches GetOutputConnector, and through it OutputConnectorName, to the alias; ToString
    	/// ignores this flag.
    	/// </summary>
    	private Boolean isUseOutputConnectorAlias;
    	
    	/// <summary>
    	/// When null or empty, OutputConnectorName falls back to the type string of the effective
    	/// connector.
    	/// </summary>
    	private String outputConnectorDisplayName;
    	
    	private Rotation rotation;

    	private ScalingType scaling;    // for Scaling

    	private ScanlineOrdering scanLineOrdering;   // for ScanLine Order
    	
    	/// <summary>
    	/// A refresh rate held on the path itself; nothing in this class derives it from, or checks
    	/// it against, TargetMode's sync rates.
    	/// </summary>
    	private Rational refreshRate;

    	private UInt32 sourceID;

    	private UInt32 targetID;
    	
    	private Boolean isTargetAvailable;
    	
    	/// <summary>
    	/// Forwards to the typed Clone, so ICloneable callers get the same deep copy.
    	/// </summary>
    	object ICloneable.Clone()
    	{
    		return Clone();
    	}

        /// <summary>
        /// MemberwiseClone copies the IDs, flags, enums and refreshRate. The nested mode and device
        /// objects are then replaced by clones of their own, and both strings by fresh copies, so
        /// the result shares no nested object or string instance with this path.
        /// </summary>
        public DisplayPathInfo Clone()
        {
            DisplayPathInfo archCopy = (DisplayPathInfo)(this.MemberwiseClone());

            if (this.SourceMode != null)
            {
                archCopy.SourceMode = this.SourceMode.Clone();
            }

            if (this.TargetMode != null)
            {
                archCopy.TargetMode = this.TargetMode.Clone();
            }

            if (this.TargetDevice != null)
            {
                archCopy.TargetDevice = this.TargetDevice.Clone();
            }

            // The path is read through the AdapterDevicePath getter, which turns a null field into
            // String.Empty, so this test passes even then. Example: a source whose field is null
            // gives a clone whose adapterDevicePath is an empty string, not null.
            if (this.AdapterDevicePath != null)
            {
                archCopy.AdapterDevicePath = String.Copy(this.AdapterDevicePath);
            }

            if (this.outputConnectorDisplayName != null)
            {
                archCopy.outputConnectorDisplayName = String.Copy(this.outputConnectorDisplayName);
            }

            return archCopy;
        }

        /// <summary>
        /// Sets both strings to String.Empty, not null, so both string getters keep returning
        /// non-null values. IDs, flags, enums and the nested objects are left untouched.
        /// </summary>
        public void ClearReference()
        {
            this.outputConnectorDisplayName = String.Empty;
            this.adapterDevicePath = String.Empty;

        }

        /// <summary>
        /// The three nested arguments are cloned, not stored, so the caller can go on changing its
        /// own objects without affecting this path. targetMode cannot be null, since
        /// TargetModeInfo.Clone is an instance method.
        /// </summary>
        public DisplayPathInfo(UInt32 sourceId,
    							UInt32 targetId,
    							[MarshalAs(UnmanagedType.U1)]Boolean isTargetAvailable,
    							String adapterdevicePath,
    							OutputTechnology outputConnector,
    							OutputTechnology outputConnectorAlias,
    							[MarshalAs(UnmanagedType.U1)]Boolean isUseOutputConnectorAlias,
    							String outputConnectorDisplayName,
    							Rotation rotation,
    							ScalingType scaling,
    							ScanlineOrdering scanlineorder,
                                Rational refreshRate,
    							SourceModeInfo sourceMode,
    							TargetModeInfo targetMode,
    							TargetDeviceName targetDevice
                                )
    	{
    		this.sourceID = sourceId;
    		this.targetID = targetId;
    		this.isTargetAvailable = isTargetAvailable;
    		// Goes through the property setter, so a null adapterdevicePath leaves the field null,
    		// while the display name on the line below is stored as given.
    		this.AdapterDevicePath = adapterdevicePath;
    		this.outputConnector = outputConnector;
    		this.outputConnectorAlias = outputConnectorAlias;
    		this.isUseOutputConnectorAlias = isUseOutputConnectorAlias;
    		this.outputConnectorDisplayName = outputConnectorDisplayName;
    		this.rotation = rotation;
    		this.scaling = scaling;
            this.scanLineOrdering = scanlineorder;
            this.refreshRate = refreshRate;
    		this.SourceMode = sourceMode.Clone();
    		this.TargetMode = targetMode.Clone();
    		this.TargetDevice = targetDevice.Clone();
    	}
    	
    	/// <summary>
    	/// Allocates the three nested objects and leaves both strings null. sourceID and targetID
    	/// start at 0, and 0 is not InvalidSourceID.
    	/// </summary>
    	public DisplayPathInfo()
    	{
    		this.SourceMode = new SourceModeInfo();
    		this.TargetMode = new TargetModeInfo();
    		this.TargetDevice = new TargetDeviceName();
    	}

    	//
		// Description : output connector
		//		
    	public OutputTechnology OutputConnector  
    	{
    		get 
    		{ 
    			return this.outputConnector;
    		}
    	
    		set 
    		{ 
    			this.outputConnector = value;
    		}
    	}
    	
    	//
		// Description : alias output connector
		//		
    	public OutputTechnology OutputConnectorAlias  
    	{
    		get 
    		{ 
    			return this.outputConnectorAlias;
    		}
    	
    		set 
    		{ 
    			this.outputConnectorAlias = value;
    		}
    	}
    	
    	//
		// Description : choose use of the alias output connector
		//		
    	public Boolean IsUseOutputConnectorAlias  
    	{
    		[return: MarshalAs(UnmanagedType.U1)]
    		get 
    		{ 
    			return this.isUseOutputConnectorAlias;
    		}
    	
    		[param: MarshalAs(UnmanagedType.U1)]
    		set 
    		{ 
    			this.isUseOutputConnectorAlias = value;
    		}
    	}			
    	
    	//
		// Description : user defined display name
		//		
    	public String OutputConnectorDisplayName  
    	{
    		get 
    		{ 
    			return this.outputConnectorDisplayName;
    		}
    	
    		set 
    		{ 
    			this.outputConnectorDisplayName = value;
    		}
    	}

    	//
		// Description : rotation
		//		
    	public Rotation Rotation  
    	{
    		get 
    		{ 
    			return this.rotation;
    		}
    	
    		set 
    		{ 
    			this.rotation = value;
    		}
    	}

    	//
		// Description : scaling
		//		
    	public ScalingType Scaling  
    	{
    		get 
    		{ 
    			return this.scaling;
    		}
    	
    		set 
    		{ 
    			this.scaling = value;
    		}
    	}

    	//
		// Description : scanlineorder
		//		
    	public ScanlineOrdering ScanLineOrdering  
    	{
    		get 
    		{ 
    			return this.scanLineOrdering;
    		}
    	
    		set 
    		{ 
    			this.scanLineOrdering = value;
    		}
    	}

    	//
		// Description : RefreshRate
		//		
    	public Rational RefreshRate
    	{
    		get 
    		{ 
    			return this.refreshRate;
    		}
    	
    		set 
    		{ 
    			this.refreshRate = value;
    		}
    	}

    	//
		// Description : source ID
		// Note        : 0xFFFFFFFFh Invalid Source ID, source not available
		//		
    	public UInt32 SourceID  
    	{
    		get 
    		{ 
    			return this.sourceID;
    		}
    	
    		set 
    		{ 
    			this.sourceID = value;
    		}
    	}

    	//
		// Description : target ID
		//		
    	public UInt32 TargetID  
    	{
    		get 
    		{ 
    			return this.targetID;
    		}
    	
    		set 
    		{ 
    			this.targetID = value;
    		}
    	}
    	
    	//
		// Description : target available sign
		//		
    	public bool IsTargetAvailable  
    	{
    		[return: MarshalAs(UnmanagedType.U1)]
    		get 
    		{ 
    			return this.isTargetAvailable;
    		}
    	
    		[param: MarshalAs(UnmanagedType.U1)]
    		set 
    		{ 
    			this.isTargetAvailable = value;
    		}
    	}

    	//
		// Description : adapter Device Path
		//		
    	public String AdapterDevicePath  
    	{
    		get 
    		{ 
    			// A null field reads as String.Empty. Any other value comes back as a new copy, so
    			// callers never get the stored instance.
    			if (this.adapterDevicePath == null)
    			{
    				return String.Empty;			
    			}
					  
    			return String.Copy(this.adapterDevicePath);
    		}
    	
    		set 
    		{ 
    			// Assigning null is ignored and the previous value stays. Example: set the path to
    			// "A", then to null, and the getter still returns "A".
    			if (value != null)
    			{
    				this.adapterDevicePath = String.Empty;
    				this.adapterDevicePath = String.Copy(value);
    			}
    		}
    	}

    	//
		// Description : display name of the output connector
		//		
    	public String OutputConnectorName  
    	{
    		get 
    		{ 
    			// Example: with a display name of "Left", "Left" is returned whatever the
    			// connectors are. With a null or empty name and isUseOutputConnectorAlias true,
    			// the type string of outputConnectorAlias is returned.
    			if ((this.outputConnectorDisplayName != null) && (this.outputConnectorDisplayName.Length > 0))
    			{
    				return this.outputConnectorDisplayName;
    			}
    			return (OutputType.GetOutputTypeString(this.GetOutputConnector()));
    		}
    	}

    	//
		// Description : get effective output connector
		// Note 	   : if alias is true, return alias.
		//		
    	public OutputTechnology GetOutputConnector()
    	{
    		// The alias flag alone decides; the alias value is not checked before it is returned.
    		if (this.isUseOutputConnectorAlias) {
    			return this.outputConnectorAlias;
    		}
    		else {
    			return this.outputConnector;
    		}
    	}

    	public override String ToString()
    	{
    		// Example: sourceID 1 and targetID 4352 give " s=1 t=1100 / " followed by the
    		// connector and rotation strings. The leading space is part of the format, the target
    		// is printed in upper-case hex, and the connector is outputConnector itself, not the
    		// one GetOutputConnector would pick.
    		return String.Format(" s={0} t={1:X} / {2} {3}",
    			this.sourceID,
    			this.targetID,
    			Solvimex.Display.DataType.OutputType.GetOutputTypeString(this.outputConnector),
    			Solvimex.Display.DataType.OutputType.GetRotationString(this.rotation));
    	}

        /// <summary>
        /// Writes child elements only, in this order: SourceID, TargetID, IsTargetAvailable,
        /// AdapterDevicePath, OutputConnector, OutputConnectorAlias, IsUseOutputConnectorAlias,
        /// OutputConnectorDisplayName, Rotation, Scaling, ScanLineOrdering, RefreshRate,
        /// SourceMode, TargetMode and TargetDevice. ReadXml expects the same fifteen names in the
        /// same sequence.
        /// </summary>
        public virtual void WriteXml(XmlWriter writer)
        {
			
		// Serializer
		XmlSerializer arraySerializer;
		XmlSerializer valueSerializer;
		XmlSerializer valueSerializer2;
		XmlSerializer valueSerializer3;
		XmlSerializer valueSerializer4;
		XmlSerializer arraySerializer2;
		XmlSerializer valueSerializer5;
		XmlSerializer valueSerializer6;
		XmlSerializer valueSerializer7;
		XmlSerializer valueSerializer8;

		// SourceID
		valueSerializer = new XmlSerializer(typeof(UInt32));
		// One UInt32 serializer is used for both SourceID and TargetID.
		ValueSerializeTool<UInt32>.Serialize(
		    writer, 
			"SourceID",
		    this.SourceID,
		    valueSerializer);
    	
    	// TargetID
		ValueSerializeTool<UInt32>.Serialize(
		    writer, 
			"TargetID",
		    this.TargetID,
		    valueSerializer);

		// This Boolean serializer serves both IsTargetAvailable and IsUseOutputConnectorAlias.
		valueSerializer4 = new XmlSerializer(typeof(Boolean));

		// IsTargetAvailable
		ValueSerializeTool<Boolean>.Serialize(
		    writer, 
			"IsTargetAvailable",
		    this.IsTargetAvailable,
		    valueSerializer4);

		// This String serializer serves both strings. The path is written through its getter, so a
		// null path is written as an empty string, while the display name is written from the
		// field and may be null.
		valueSerializer2 = new XmlSerializer(typeof(String));

		// AdapterDevicePath
		ValueSerializeTool<String>.Serialize(
		    writer, 
			"AdapterDevicePath",
		    this.AdapterDevicePath,
		    valueSerializer2);
    	
		// One OutputTechnology serializer covers both the connector and its alias.
		valueSerializer3 = new XmlSerializer(typeof(OutputTechnology));

		// OutputConnector
		ValueSerializeTool<OutputTechnology>.Serialize(
		    writer, 
			"OutputConnector",
		    this.outputConnector,
		    valueSerializer3);

		// OutputConnectorAlias
		ValueSerializeTool<OutputTechnology>.Serialize(
		    writer, 
			"OutputConnectorAlias",
		    this.outputConnectorAlias,
		    valueSerializer3);

		// IsUseOutputConnectorAlias
		ValueSerializeTool<Boolean>.Serialize(
		    writer, 
			"IsUseOutputConnectorAlias",
		    this.isUseOutputConnectorAlias,
		    valueSerializer4);
		
		// OutputConnectorDisplayName
		ValueSerializeTool<String>.Serialize(
		    writer, 
			"OutputConnectorDisplayName",
		    this.outputConnectorDisplayName,
		    valueSerializer2);
		
		// Rotation
		valueSerializer5 = new XmlSerializer(typeof(Rotation));
		ValueSerializeTool<Rotation>.Serialize(
		    writer, 
			"Rotation",
		    this.rotation,
		    valueSerializer5);

		// Scaling
		valueSerializer6 = new XmlSerializer(typeof(ScalingType));
		ValueSerializeTool<ScalingType>.Serialize(
		    writer, 
			"Scaling",
		    this.scaling,
		    valueSerializer6);

		// ScanLineOrdering
		valueSerializer7 = new XmlSerializer(typeof(ScanlineOrdering));
		ValueSerializeTool<ScanlineOrdering>.Serialize(
		    writer, 
			"ScanLineOrdering",
		    this.scanLineOrdering,
		    valueSerializer7);
    	
		// RefreshRate
		valueSerializer8 = new XmlSerializer(typeof(Rational));
		ValueSerializeTool<Rational>.Serialize(
		    writer, 
			"RefreshRate",
		    this.refreshRate,
		    valueSerializer8);

		// SourceMode
		arraySerializer = new XmlSerializer(typeof(SourceModeInfo));
		ValueSerializeTool<SourceModeInfo>.Serialize(
		    writer, 
			"SourceMode",
		    this.SourceMode,
		    arraySerializer);
		
		// TargetMode
		arraySerializer2 = new XmlSerializer(typeof(TargetModeInfo));
		// TargetModeInfo implements IXmlSerializable, so a serializer built for it writes this
		// element's content through TargetModeInfo.WriteXml.
		ValueSerializeTool<TargetModeInfo>.Serialize(
		    writer, 
			"TargetMode",
		    this.TargetMode,
		    arraySerializer2);

		// TargetDevice
    	XmlSerializer arraySerializer3 = new XmlSerializer(typeof(TargetDeviceName));
		ValueSerializeTool<TargetDeviceName>.Serialize(
		    writer, 
			"TargetDevice",
		    this.TargetDevice,
		    arraySerializer3);
}

        /// <summary>
        /// Mirrors WriteXml. An empty element is stepped over and leaves every field unchanged.
        /// Otherwise the fifteen child elements are read in WriteXml's order and the closing tag is
        /// consumed with ReadEndElement.
        /// </summary>
        public virtual void ReadXml (XmlReader reader)
        {
            if (!reader.IsEmptyElement)
            {
                // Read Start
                if (!reader.Read())
                {
                    // Thrown when the reader has no node after the start tag, before any field is
                    // assigned.
                    throw new XmlException("Error in Deserialization");
                }

                // Serializer
                XmlSerializer arraySerializer;
                XmlSerializer valueSerializer;
                XmlSerializer valueSerializer2;
                XmlSerializer valueSerializer3;
                XmlSerializer valueSerializer4;
                XmlSerializer arraySerializer2;
                XmlSerializer valueSerializer5;
                XmlSerializer valueSerializer6;
                XmlSerializer valueSerializer7;
                XmlSerializer valueSerializer8;

                // SourceID
                valueSerializer = new XmlSerializer(typeof(UInt32));
                this.sourceID = ValueSerializeTool<UInt32>.Deserialize(
                    reader, 
                    "SourceID",
                    valueSerializer);

                // TargetID
                this.targetID = ValueSerializeTool<UInt32>.Deserialize(
                    reader,
                    "TargetID",
                    valueSerializer);

                 valueSerializer4 = new XmlSerializer(typeof(Boolean));

                // IsTargetAvailable
                this.isTargetAvailable = ValueSerializeTool<Boolean>.Deserialize(
                    reader,
                    "IsTargetAvailable",
                    valueSerializer4);

                // The path is assigned through its property, so a null result keeps the previous
                // path. The display name below is assigned to the field directly and can become
                // null.
                valueSerializer2 = new XmlSerializer(typeof(String));

                // AdapterDevicePath
                this.AdapterDevicePath = ValueSerializeTool<String>.Deserialize(
                     reader, 
                    "AdapterDevicePath",
                    valueSerializer2);
                
                valueSerializer3 = new XmlSerializer(typeof(OutputTechnology));

                // OutputConnector
                this.outputConnector = ValueSerializeTool<OutputTechnology>.Deserialize(
                    reader, 
                    "OutputConnector",
                    valueSerializer3);
                // OutputConnectorAlias
                this.outputConnectorAlias = ValueSerializeTool<OutputTechnology>.Deserialize(
                    reader, 
                    "OutputConnectorAlias",
                    valueSerializer3);
                // IsUseOutputConnectorAlias
                this.isUseOutputConnectorAlias = ValueSerializeTool<Boolean>.Deserialize(
                    reader, 
                    "IsUseOutputConnectorAlias",
                    valueSerializer4);

                // OutputConnectorDisplayName
                this.outputConnectorDisplayName = ValueSerializeTool<String>.Deserialize(
                    reader,
                    "OutputConnectorDisplayName",
                    valueSerializer2);

                // Rotation
                valueSerializer5 = new XmlSerializer(typeof(Rotation));
                this.rotation = ValueSerializeTool<Rotation>.Deserialize(
                     reader, 
                    "Rotation",
                    valueSerializer5);

                // Scaling
                valueSerializer6 = new XmlSerializer(typeof(ScalingType));
                this.scaling = ValueSerializeTool<ScalingType>.Deserialize(
                     reader, 
                    "Scaling",
                    valueSerializer6);

                // ScanLineOrdering
                valueSerializer7 = new XmlSerializer(typeof(ScanlineOrdering));
                this.scanLineOrdering = ValueSerializeTool<ScanlineOrdering>.Deserialize(
                    reader, 
                    "ScanLineOrdering",
                    valueSerializer7);

                // RefreshRate
                valueSerializer8 = new XmlSerializer(typeof(Rational));
                this.refreshRate = ValueSerializeTool<Rational>.Deserialize(
                     reader, 
                    "RefreshRate",
                    valueSerializer8);

                // SourceMode
                arraySerializer = new XmlSerializer(typeof(SourceModeInfo));
                // The deserialized objects replace the ones the constructor created, so the nested
                // fields hold whatever Deserialize returns.
                this.SourceMode = ValueSerializeTool<SourceModeInfo>.Deserialize(
                    reader, 
                    "SourceMode",
                    arraySerializer);

                // TargetMode
                arraySerializer2 = new XmlSerializer(typeof(TargetModeInfo));
                // TargetModeInfo.ReadXml runs for this element and consumes it up to its closing
                // tag.
                this.TargetMode = ValueSerializeTool<TargetModeInfo>.Deserialize(
                    reader, 
                    "TargetMode",
                    arraySerializer2);

                // TargetDevice
                XmlSerializer arraySerializer3 = new XmlSerializer(typeof(TargetDeviceName));
                this.TargetDevice = ValueSerializeTool<TargetDeviceName>.Deserialize(
                    reader, 
                    "TargetDevice",
                    arraySerializer3);

                // Read End
                reader.ReadEndElement();
            }
            else { reader.Read(); }
        }
        
        /// <summary>
        /// Returning null is the usual IXmlSerializable practice when no schema is supplied.
        /// </summary>
        public virtual XmlSchema GetSchema()
        {
            return null;
        }
    }
}
