/*
 * Holds one B-scan measurement: raw, measured and reconstructed sample arrays plus a BscanConfig.
 * It stores the measurement as a folder named after the scan, holding a JSON config, a plain-text
 * parameter list and binary data files. Save first renames, moving any existing folder, and then
 * writes every file. Load resets the object to its default state, then reads the config and both
 * 16-bit data files, and reads the 32-bit reconstructed file only when AppSettings enables it.
 * BscanConfig extends SaftConfig with hardware settings and converts between millimetres and
 * 1-based pixel indices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalbetor.Ogl.Compute;
using System.IO;
using Jalbetor.Utils;
using CoreLibrary.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Vector3 = OpenTK.Vector3;
using MathHelper = CoreLibrary.Utils.MathHelper;

namespace Jalbetor.Classes
{
  [DataContract]
  public class MeasureBscan
  {
    public const string CONFIG_FILE = "config.json";
    public const string RAW_DATA_FILE = "raw_data.bin";
    public const string RECONSTRUCT_DATA_FILE = "saft_data.bin";
    public const string MEASURE_DATA_FILE = "vel_data.bin";
    public const string EXPORT_PARAMS_FILE = "params.txt";
    public const string DEFAULT_NAME = "tmp";

    /// <summary>
    /// Evaluated once when the type is initialised; every unnamed scan shares this one folder.
    /// </summary>
    public static readonly string DEFAULT_PATH = FileHelper.GetBscanPath(DEFAULT_NAME);

    public float[] MeasureData { get; set; }
    public float[] RawData { get; set; }
    public float[] ReconstructedData { get; set; }
    public string Name { get; set; }
    /// <summary>
    /// Derived from Name on each read, so assigning Name changes where Save, Delete and Load act. A
    /// null or empty Name maps to the shared DEFAULT_NAME folder.
    /// </summary>
    public virtual string FilePath { get { return FileHelper.GetBscanPath(IsDefault ? DEFAULT_NAME : Name); } }
    public bool IsDefault { get { return String.IsNullOrEmpty(Name); } }
    [DataMember]
    [JsonProperty("config")]
    public BscanConfig Config { get; set; } = new BscanConfig();
    /// <summary>
    /// Not a DataMember, so CopyProperties never copies it; MakeDefault empties it.
    /// </summary>
    public IList<Strobe2D> Strobes { get; protected set; } = new List<Strobe2D>();

    private int _velocity;
    [DataMember]
    [JsonProperty("computed_velocity")]
    public int Velocity { get => _velocity; set => _velocity = MathHelper.Clamp(value, 0, 9999); }

    [DataMember]
    [JsonProperty("computed_delay")]
    public int Delay { get; set; }

    public Vector3 SizeInPx
    {
      // Width and height come from static SaftConfig image sizes, shared by all instances; depth
      // is this config's slice count.
      get => new Vector3(SaftConfig.ImageWidth, SaftConfig.ImageHeight, Config.SliceCount);
    }

    public Vector3 SizeInMm
    {
      // The third extent is 0 for a single slice and 100 otherwise. This matches
      // GetConvertParamsY, which maps 100 units onto SliceCount - 1 steps.
      get => new Vector3(Config.SaftArea.Width(), Config.SaftArea.Height(), Config.SliceCount == 1 ? 0 : 100);
    }

    /// <summary>
    /// Copies only public MeasureBscan properties marked DataMember that have a setter. Config is
    /// not replaced: its DataMember properties are written into the existing Config object, so code
    /// holding a reference to Config sees the loaded values. Values are assigned by reflection as
    /// they are, not cloned.
    /// </summary>
    public void CopyProperties(MeasureBscan bscan)
    {
      var props = typeof(MeasureBscan).GetProperties().Where(prop => prop.IsDefined(typeof(DataMemberAttribute), false));
      foreach (var prop in props)
      {
        if (prop.Name == "Config")
        {
          // GetProperties on BscanConfig also returns public properties inherited from SaftConfig,
          // so marked base settings are copied too.
          var configProps = typeof(BscanConfig).GetProperties().Where(prop => prop.IsDefined(typeof(DataMemberAttribute), false));
          foreach (var configProp in configProps)
          {
            if (configProp.CanWrite)
              configProp.SetValue(Config, configProp.GetValue(bscan.Config));
          }
        }
        else
        {
          if (prop.CanWrite)
            prop.SetValue(this, prop.GetValue(bscan));
        }
      }
    }

    /// <summary>
    /// Clears data, name, velocity and strobes, then restores config defaults; the folder on disk
    /// is left untouched.
    /// </summary>
    public void Reset()
    {
      MakeDefault();
      Config.Reset();
    }

    public void Delete()
    {
      // The shared default folder is never removed here; DeleteDefault handles that. MakeDefault
      // runs even when nothing was deleted.
      if (!IsDefault && Directory.Exists(FilePath))
      {
        Directory.Delete(FilePath, true);
      }
      MakeDefault();
    }

    public void Clear()
    {
      // Delete must run first, while Name still points at the scan's folder; Reset then restores
      // the config defaults that Delete leaves alone.
      Delete();
      Reset();
    }

    /// <summary>
    /// A null or empty name returns without writing anything. Rename runs first so FilePath already
    /// refers to the target folder; an unsaved scan's default folder is moved there if it exists.
    /// FileMode.Create overwrites existing files.
    /// </summary>
    public void Save(string name)
    {
      if (String.IsNullOrEmpty(name))
        return;
      Rename(name);
      if (!Directory.Exists(FilePath))
        Directory.CreateDirectory(FilePath);
      using (var file = new FileStream(Path.Combine(FilePath, CONFIG_FILE), FileMode.Create, FileAccess.Write))
      using (var bw = new StreamWriter(file))
      {
        bw.Write(Serialize(this));
      }
      using (var file = new FileStream(Path.Combine(FilePath, EXPORT_PARAMS_FILE), FileMode.Create, FileAccess.Write))
      using (var bw = new StreamWriter(file))
      {
        bw.Write(SerializeToHumanFormat(this));
      }
      // Raw and measured arrays are stored as 16-bit samples, so fractions are lost; a null array
      // simply skips its file.
      if (RawData != null)
        using (var file = new FileStream(Path.Combine(FilePath, RAW_DATA_FILE), FileMode.Create, FileAccess.Write))
        using (var bw = new BinaryWriter(file))
        {
          bw.Write(RawDataToBytes(RawData));
        }
      if (MeasureData != null)
        using (var file = new FileStream(Path.Combine(FilePath, MEASURE_DATA_FILE), FileMode.Create, FileAccess.Write))
        using (var bw = new BinaryWriter(file))
        {
          bw.Write(RawDataToBytes(MeasureData));
        }
      // The reconstructed array keeps full 32-bit floats and is written only when the app setting
      // allows it.
      if (AppSettings.SaveReconstructedData && ReconstructedData != null)
        using (var file = new FileStream(Path.Combine(FilePath, RECONSTRUCT_DATA_FILE), FileMode.Create, FileAccess.Write))
        using (var bw = new BinaryWriter(file))
        {
          bw.Write(DataToBytes(ReconstructedData));
        }
    }

    /// <summary>
    /// MakeDefault clears everything but Config before anything is read. A missing folder restores
    /// Name to null and returns false. A missing config or data file logs the error and returns
    /// false, but Name stays set and any values already copied remain. Only FileNotFoundException
    /// is caught here; other I/O errors propagate to the caller.
    /// </summary>
    public bool Load(string name = null)
    {
      MakeDefault();
      if (String.IsNullOrEmpty(name))
        return false;
      Name = name;
      if (!Directory.Exists(FilePath))
      {
        Name = null;
        return false;
      }
      try
      {
        var configJson = File.ReadAllText(Path.Combine(FilePath, CONFIG_FILE));
        var data = Deserialize(configJson);
        CopyProperties(data);
        var rawData = File.ReadAllBytes(Path.Combine(FilePath, RAW_DATA_FILE));
        RawData = BytesToRawData(rawData);
        var measureData = File.ReadAllBytes(Path.Combine(FilePath, MEASURE_DATA_FILE));
        MeasureData = BytesToRawData(measureData);
      }
      catch (FileNotFoundException exc)
      {
        CoreLibrary.Utils.Log.Error(exc.Message);
        return false;
      }
      // A missing reconstructed file is only logged; Load still returns true and ReconstructedData
      // stays null.
      if (AppSettings.SaveReconstructedData)
      {
        try
        {
          var saftData = File.ReadAllBytes(Path.Combine(FilePath, RECONSTRUCT_DATA_FILE));
          ReconstructedData = BytesToData(saftData);
        }
        catch (FileNotFoundException exc)
        {
          CoreLibrary.Utils.Log.Error(exc.Message);
        }
      }
      return true;
    }

    /// <summary>
    /// A null or empty name is ignored. The base scan folder is ensured before comparing, and
    /// renaming to the current name does nothing. Any existing folder with the new name is deleted
    /// before the move, so renaming onto another scan's name replaces that scan. When the source
    /// folder does not exist, only Name changes.
    /// </summary>
    public void Rename(string name)
    {
      if (String.IsNullOrEmpty(name))
        return;
      EnsureFolder();
      if (name == Name)
        return;
      var from = FilePath;
      Name = name;
      var to = FilePath;
      if (Directory.Exists(to))
      {
        Directory.Delete(to, true);
      }
      if (Directory.Exists(from))
      {
        Directory.Move(from, to);
      }
    }

    /// <summary>
    /// Leaves Config and Delay untouched; Reset and Load depend on callers restoring or overwriting
    /// those separately.
    /// </summary>
    protected void MakeDefault()
    {
      Name = null;
      MeasureData = null;
      RawData = null;
      ReconstructedData = null;
      Velocity = 0;
      Strobes.Clear();
    }

    /// <summary>
    /// Overridable step that Rename calls before any folder is moved.
    /// </summary>
    protected virtual void EnsureFolder()
    {
      FileHelper.CreateBscanFolder();
    }

    /// <summary>
    /// Reads consecutive byte pairs as 16-bit signed integers in platform byte order and widens
    /// each to float; 4 bytes give 2 samples.
    /// </summary>
    public static float[] BytesToRawData(byte[] bytes)
    {
      var byteCount = bytes.Length;
      var count = byteCount / 2;
      var temp = new short[count];
      Buffer.BlockCopy(bytes, 0, temp, 0, byteCount);
      var data = new float[count];
      for (int i = 0; i < count; ++i)
      {
        data[i] = temp[i];
      }
      return data;
    }

    /// <summary>
    /// Inverse of BytesToRawData. The cast to short drops the fraction toward zero: 3.7 becomes 3
    /// and -2.9 becomes -2. Each sample takes 2 bytes.
    /// </summary>
    public static byte[] RawDataToBytes(float[] data)
    {
      var count = data.Length;
      var byteCount = 2 * count;
      var temp = new short[count];
      for (int i = 0; i < count; ++i)
      {
        temp[i] = (short)data[i];
      }
      var bytes = new byte[byteCount];
      Buffer.BlockCopy(temp, 0, bytes, 0, byteCount);
      return bytes;
    }

    /// <summary>
    /// Reinterprets every 4 bytes as one float in platform byte order, with no value conversion.
    /// </summary>
    public static float[] BytesToData(byte[] bytes)
    {
      var byteCount = bytes.Length;
      var data = new float[byteCount / 4];
      Buffer.BlockCopy(bytes, 0, data, 0, byteCount);
      return data;
    }

    /// <summary>
    /// Exact byte image of the array, 4 bytes per float, read back by BytesToData.
    /// </summary>
    public static byte[] DataToBytes(float[] data)
    {
      var count = data.Length;
      var byteCount = 4 * count;
      var bytes = new byte[byteCount];
      Buffer.BlockCopy(data, 0, bytes, 0, byteCount);
      return bytes;
    }

    /// <summary>
    /// Resolves the folder by name through a temporary instance. A null or empty name makes that
    /// instance default, so nothing is deleted.
    /// </summary>
    public static void DeleteByName(string name)
    {
      var bscan = new MeasureBscan() { Name = name };
      bscan.Delete();
    }

    /// <summary>
    /// The only path that removes the shared default folder, which instance Delete deliberately
    /// skips.
    /// </summary>
    public static void DeleteDefault()
    {
      var path = DEFAULT_PATH;
      if (Directory.Exists(path))
      {
        Directory.Delete(path, true);
      }
    }

    public static MeasureBscan Deserialize(string json)
    {
      var obj = JObject.Parse(json);
      var verToken = obj["config"]["version"];
      if (verToken != null && verToken.Type == JTokenType.String)
      {
        var ver = verToken.Value<string>();
      }
      // Field mapping follows the JsonProperty names declared on this class and BscanConfig.
      return CoreLibrary.Utils.JsonSerializer.Deserialize<MeasureBscan>(json);
    }

    public static string Serialize(MeasureBscan data, bool pretty = false)
    {
      return CoreLibrary.Utils.JsonSerializer.Serialize(data, pretty);
    }

    /// <summary>
    /// Lines are joined with CRLF: the version, the config lines from ToHumanLines, then the
    /// computed velocity and delay. These last two are taken from Config, not from this object's
    /// own Velocity and Delay.
    /// </summary>
    public static string SerializeToHumanFormat(MeasureBscan data)
    {
      var dlist = new List<string>();
      dlist.Add("version : " + data.Config.HumanVersion);
      dlist.AddRange(BscanConfig.ToHumanLines(data.Config));
      dlist.Add("computed velocity [m/s] : " + data.Config.ComputedMaterialSpeed);
      dlist.Add("computed delay [smp] : " + data.Config.ComputedTractDelay);
      return String.Join("\r\n", dlist);
    }
  }

  /// <summary>
  /// Scan settings layered on SaftConfig. Hardware-marked values are clamped into their ranges on
  /// every set. View options are marked Software or left unmarked. Conversions turn millimetres
  /// into 1-based pixel indices and back, per axis.
  /// </summary>
  [DataContract]
  public class BscanConfig : SaftConfig
  {
    public const int MIN_ANALOG_GAIN = 0;
    public const int MAX_ANALOG_GAIN = 36;
    public BscanConfig()
      : base()
    {
      InternalReset();
    }

    private int _analogGain;
    [DataMember]
    [JsonProperty("analog_gain")]
    [Jalbetor.Utils.Hardware]
    public int AnalogGain { get => _analogGain; set => _analogGain = MathHelper.Clamp(value, MIN_ANALOG_GAIN, MAX_ANALOG_GAIN); }

    private float _tgc;
    [DataMember]
    [JsonProperty("tgc")]
    [Jalbetor.Utils.Hardware]
    public float TGC { get => _tgc; set => _tgc = MathHelper.Clamp(value, 0, 0.5f); } //dB/mcs

    private int _tgcDelay;
    [DataMember]
    [JsonProperty("tgc_delay")]
    [Jalbetor.Utils.Hardware]
    public int TGCDelay { get => _tgcDelay; set => _tgcDelay = MathHelper.Clamp(value, 0, 100); } //mcs

    private float _periodsCount;
    [DataMember]
    [JsonProperty("period_count")]
    [Jalbetor.Utils.Hardware]
    public float TractPeriods { get => _periodsCount; set => _periodsCount = MathHelper.Clamp(value, 0.5f , 10f); }

    /// <summary>
    /// Setters are protected, so outside this hierarchy these change only through AscanMode.
    /// </summary>
    public ConfigAscanView AscanView { get; protected set; }
    public ConfigAscanType AscanType { get; protected set; }

    private ConfigAscanEnum _ascanMode;
    /// <summary>
    /// Setting the mode also derives the other two values. Off gives view Off; any other mode gives
    /// StaticBoth. Only Filled gives type Filled; everything else, Off included, gives Empty.
    /// </summary>
    [Software]
    public ConfigAscanEnum AscanMode
    {
      get => _ascanMode;
      set
      {
        _ascanMode = value;
        AscanView = _ascanMode == ConfigAscanEnum.Off ? ConfigAscanView.Off : ConfigAscanView.StaticBoth;
        AscanType = _ascanMode == ConfigAscanEnum.Filled ? ConfigAscanType.Filled : ConfigAscanType.Empty;
      }
    }

    [Software]
    public int SliceStartIndex { get; set; }

    /// <summary>
    /// Index is inclusive: the reset value is MatrixSliceCount - 1.
    /// </summary>
    [Software]
    public int SliceEndIndex { get; set; }

    public ConfigCursorType CursorType { get; set; }

    public ConfigProjectionView ProjectionType { get; set; }

    public ConfigFitMode FitMode { get; set; }

    public bool OfflineMode { get; set; }

    /// <summary>
    /// The base reset runs first so InternalReset can use refreshed base values such as
    /// MatrixSliceCount.
    /// </summary>
    public override void Reset()
    {
      base.Reset();
      InternalReset();
    }

    /// <summary>
    /// For each axis it takes (mm - offset) * resolution, truncates toward zero, floors at 0 and
    /// adds 1, so indices start at 1. With offset 10 and resolution 2, 13.4 mm gives 6.8, then 6,
    /// then pixel 7. Any value below the offset gives 1.
    /// </summary>
    public Vector3 MmToPx(Vector3 mm)
    {
      GetConvertParamsX(out double xres, out double xoffset);
      GetConvertParamsY(out double yres, out double yoffset);
      GetConvertParamsZ(out double zres, out double zoffset);
      return new Vector3(
        (float)(Math.Max((int)((mm.X - xoffset) * xres), 0) + 1),
        (float)(Math.Max((int)((mm.Y - yoffset) * yres), 0) + 1),
        (float)(Math.Max((int)((mm.Z - zoffset) * zres), 0) + 1)
        );
    }

    /// <summary>
    /// Inverse of MmToPx up to truncation: pixel 7 with offset 10 and resolution 2 gives 10 + 6 / 2
    /// = 13 mm. Pixels below 1 are treated as 1.
    /// </summary>
    public Vector3 PxToMm(Vector3 px)
    {
      GetConvertParamsX(out double xres, out double xoffset);
      GetConvertParamsY(out double yres, out double yoffset);
      GetConvertParamsZ(out double zres, out double zoffset);
      return new Vector3(
        (float)(xoffset + Math.Max(px.X - 1, 0) / xres),
        (float)(yoffset + Math.Max(px.Y - 1, 0) / yres),
        (float)(zoffset + Math.Max(px.Z - 1, 0) / zres)
        );
    }

    /// <summary>
    /// The horizontal axis always uses X. With yAxis set, the vertical axis depends on
    /// ProjectionType, as chosen in GetConvertParams.
    /// </summary>
    public double MmToPx(double mm, bool yAxis = false)
    {
      GetConvertParams(yAxis, out double resolution, out double offset);
      return (int)(Math.Max((mm - offset) * resolution, 0)) + 1;
    }

    public double PxToMm(double px, bool yAxis = false)
    {
      GetConvertParams(yAxis, out double resolution, out double offset);
      return offset + Math.Max(px - 1, 0) / resolution;
    }

    /// <summary>
    /// In a C-scan projection the vertical axis runs across slices (Y); in every other projection
    /// it runs through depth (Z).
    /// </summary>
    protected void GetConvertParams(bool yAxis, out double resolution, out double offset)
    {
      if (yAxis)
      {
        if (ProjectionType == ConfigProjectionView.CScan)
        {
          GetConvertParamsY(out resolution, out offset);
        }
        else
        {
          GetConvertParamsZ(out resolution, out offset);
        }
      }
      else
      {
        GetConvertParamsX(out resolution, out offset);
      }
    }

    protected virtual void GetConvertParamsX(out double resolution, out double offset)
    {
      // Scales SaftResolution.X by (W - 1) / W: for W = 100 and SaftResolution.X = 4 that gives
      // 3.96. The offset is the left edge of SaftArea.
      resolution = (double)(SaftConfig.ImageWidth - 1) / SaftConfig.ImageWidth * SaftResolution.X;
      offset = SaftArea.Left;
    }

    protected virtual void GetConvertParamsY(out double resolution, out double offset)
    {
      // Slices are spread over 100 units starting at 0. With 11 slices the resolution is 0.1; with
      // 1 slice it is 0, so MmToPx always returns 1.
      resolution = (SliceCount - 1) / 100.0f;
      offset = 0;
    }

    protected virtual void GetConvertParamsZ(out double resolution, out double offset)
    {
      // Same scheme as X, using the image height, SaftResolution.Y and the top edge of SaftArea.
      resolution = (double)(SaftConfig.ImageHeight - 1) / SaftConfig.ImageHeight * SaftResolution.Y;
      offset = SaftArea.Top;
    }

    /// <summary>
    /// Called by the constructor and by Reset; it sets AscanMode through its setter so that
    /// AscanView and AscanType are derived too.
    /// </summary>
    private void InternalReset()
    {
      AnalogGain = 20;
      TractPeriods = 1;
      TGC = 0;
      TGCDelay = 0;
      AscanMode = ConfigAscanEnum.Filled;
      SliceStartIndex = 0;
      SliceEndIndex = MatrixSliceCount - 1;
      CursorType = ConfigCursorType.Area;
      ProjectionType = ConfigProjectionView.BScan;
      FitMode = ConfigFitMode.TrueSize;
      OfflineMode = false;
    }

    /// <summary>
    /// Copies DataMember properties that have setters, inherited ones included, by direct
    /// assignment. Reference-typed values therefore end up shared between src and dst.
    /// </summary>
    public static void Copy(BscanConfig src, BscanConfig dst)
    {
      var props = typeof(BscanConfig).GetProperties().Where(prop => prop.IsDefined(typeof(DataMemberAttribute), false));
      foreach (var prop in props)
      {
        if (prop.CanWrite)
          prop.SetValue(dst, prop.GetValue(src));
      }
    }

    public static BscanConfig Deserialize(string json)
    {
      return CoreLibrary.Utils.JsonSerializer.Deserialize<BscanConfig>(json);
    }

    public static String Serialize(BscanConfig data)
    {
      return CoreLibrary.Utils.JsonSerializer.Serialize(data, false);
    }

    /// <summary>
    /// Each line is a label with its unit; numbers pass through MathHelper.FormatNumber with the
    /// decimal count given, such as 1 for periods and 2 for TGC and frame edges.
    /// </summary>
    public static List<string> ToHumanLines(BscanConfig config)
    {
      var dlist = new List<string>();
      dlist.Add("analog gain [dB] : " + config.AnalogGain);
      dlist.Add("operating frequency [kHz] : " + config.FilterFrequency);
      dlist.Add("period count : " + MathHelper.FormatNumber(config.TractPeriods, 1));
      dlist.Add("tgc [dB/mus] : " + MathHelper.FormatNumber(config.TGC, 2));
      dlist.Add("tgc delay [mus] : " + config.TGCDelay);
      dlist.Add("material velocity [m/s] : " + config.MaterialSpeed);
      dlist.Add("filter bandwidth [kHz] : " + config.FilterBandwidth);
      dlist.Add("sw compensation : " + (config.UseSWCompensation ? "true" : "false"));
      dlist.Add("compute velocity : " + (config.UseMeasuredValues ? "true" : "false"));
      dlist.Add("image smoothing : " + config.Smoothing.ToString().ToLower());
      dlist.Add("color gain [dB] : " + config.ColorGain);
      dlist.Add("frame width [pt] : " + config.Width);
      dlist.Add("frame height [pt] : " + config.Height);
      dlist.Add("frame count : " + config.Depth);
      dlist.Add("frame step [mm] : " + MathHelper.FormatNumber(config.MatrixReconstructStep, 1));
      dlist.Add("frame left [mm] : " + MathHelper.FormatNumber(config.SaftArea.Left, 2));
      dlist.Add("frame right [mm] : " + MathHelper.FormatNumber(config.SaftArea.Right, 2));
      dlist.Add("frame top [mm] : " + MathHelper.FormatNumber(config.SaftArea.Top, 2));
      dlist.Add("frame bottom [mm] : " + MathHelper.FormatNumber(config.SaftArea.Bottom, 2));
      return dlist;
    }
  }
}
