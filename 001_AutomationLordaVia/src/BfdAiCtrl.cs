/*
 * Provides base controls for digital I/O devices, plus an event-args type that carries an offset
 * and a count. At initialization, DioCtrlBase reads one direction byte per port from the module,
 * and DiCtrlBase also reads one noise-filter byte per channel. The PortDirection and
 * NoiseFilterChannel wrappers are built lazily and call back through the explicit interface
 * methods. Setters check edit rights and validity, change the cached byte, and then write the
 * whole array back through UpdateHardware. Serialization saves and restores these arrays and
 * pushes them to the hardware, and deinitialization clears the caches so the wrappers are rebuilt.
 * DioCtrlBase's GetFeatures returns null, so its feature data comes only from a subclass override
 * such as DiCtrlBase's.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Automation.LordaVia
{
  public class BfdAiEventArgs : EventArgs
  {
    private int  m_offset;
    private int m_count;

    public BfdAiEventArgs(int offset, int count)
    {
      m_offset = offset;
      m_count = count;
    }

    public int Offset { get { return m_offset; } set { m_offset = value; } }
    public int Count { get { return m_count; } set { m_count = value; } }

    /// <summary>
    /// Hides EventArgs.Empty with an instance whose offset and count are both 0.
    /// </summary>
    public static readonly new BfdAiEventArgs Empty = new BfdAiEventArgs(0, 0);
  }

  [DesignTimeVisible(false), ToolboxItem(false)]  
  public class DioCtrlBase : DeviceCtrlBase, IPortDirection
  {
    /// <summary>
    /// Holds one raw direction byte per port, filled in InitializeControl and indexed by port
    /// number.
    /// </summary>
    protected byte[] m_portDir;
    /// <summary>
    /// Lazy cache of port wrappers, built by the PortDirection getter.
    /// </summary>
    protected PortDirection[] m_ports;

    public DioCtrlBase()
      : base()
    {
    }

    public DioCtrlBase(IContainer container)
      : base(container)
    {
    }

    protected virtual DioFeatures GetFeatures()
    {
      return null;
    }

    #region DioCtrlBase Public properties
    [Description("The count of ports.")]
    public int PortCount { get { return GetFeatures().PortCount; } }

    [Description("The direction of the port.")]
    public PortDirection[]  PortDirection
    {
      get
      {
        // Returns null before initialization and on devices whose ports are not programmable.
        if (!Initialized || !GetFeatures().PortProgrammable) { return null; }

        // Wrappers are created once per initialization, and DeinitializeControl resets this to
        // null.
        if (m_ports == null)
        {
          m_ports = new PortDirection[GetFeatures().PortCount];
          for (int i = 0; i < GetFeatures().PortCount; i++)
          {
            m_ports[i] = new PortDirection(this, i);
          }
        }

        return m_ports;
      }
    }
 
    #endregion

    protected override ModuleType SptedType()
    {
      return ModuleType.DaqDio;
    }

    protected override bool IsSuitable(LordaViaModule module)
    {
      return module is LordaViaDio;
    }

    protected override bool InitializeControl()
    {
      if (!base.InitializeControl())
        return false;

      // A device reporting zero channels fails initialization.
      if (GetFeatures().ChannelCountMax == 0)
        return false;

      int count = GetFeatures().PortCount;
      m_portDir = new byte[count];
      // Fills m_portDir with count bytes from the module.
      Module.Property.Get(PropertyId.CFG_DirectionOfPorts, count, m_portDir);

      return true;
    }

    protected override void DeinitializeControl()
    {
      m_portDir = null;
      // Clearing the wrapper cache here makes the getter rebuild it for the next initialized
      // device.
      m_ports = null;
      base.DeinitializeControl();
    }  

    internal override void SerializeControl(SerializationInfo info, StreamingContext context)
    {
      base.SerializeControl(info, context);
      // Writes nothing when uninitialized or in default device mode; DeserializeControl uses the
      // same guard, so it reads only what was written.
      if (!Initialized || SelectedDevice.DeviceMode == DeviceMode.Default) { return; }
      info.AddValue("portDir", m_portDir);
    }  

    internal override void DeserializeControl(SerializationInfo info, StreamingContext context)
    {
      base.DeserializeControl(info, context);
      if (!Initialized || SelectedDevice.DeviceMode == DeviceMode.Default) { return; }

      // A missing key throws SerializationException, which is swallowed, so the directions read at
      // initialization stay and nothing is sent to hardware.
      try
      {
        m_portDir = (byte[])info.GetValue("portDir", typeof(byte[]));
        UpdateHardware(PropertyId.CFG_DirectionOfPorts);
      }
      catch (SerializationException)
      { }
    }          
    #region IPortDirection Member

    byte IPortDirection.getPortType(int port)
    {
     return GetFeatures().PortsType[port];
    }

    DioPortDir[] IPortDirection.getSptedDirection(int port)
    {
       DioPortDir[] sptDir = null;
      byte portType = GetFeatures().PortsType[port];
      // Type 0 maps to input only, types 2 and 3 to input or output, and type 4 adds the two split
      // modes. Type 5 yields null, and every other type, including 1, maps to output only.
      switch (portType)
      {
        case 0:
          sptDir = new DioPortDir[] { DioPortDir.Input };
          break;
        case 2:
        case 3:
          sptDir = new DioPortDir[] { DioPortDir.Input, DioPortDir.Output };
          break;
        case 4:
          sptDir = new DioPortDir[] { DioPortDir.Input, DioPortDir.Output, DioPortDir.LoutHin, DioPortDir.LinHout };
          break;
        case 5:
          break;
        default:
          sptDir = new DioPortDir[] { DioPortDir.Output };
          break;

      }
      return sptDir;
    }
    DioPortDir IPortDirection.getPortDirection(int port)
    {
      // Returns the stored byte as an enum value; the setter accepts only bytes allowed by
      // IsPortDirValid.
      return (DioPortDir)m_portDir[port];
    }

    void IPortDirection.setPortDirection(int port, DioPortDir value)
    {
      if (!CanEditProperty)
        throw new Exception(ErrorCode.ErrorPrivilegeNotAvailable.ToString());
      // For example, 0x0F on a type 2 port is rejected here, while the same value on a type 4 port
      // is accepted.
      if (!IsPortDirValid(port, (byte)value))
        throw new Exception(ErrorCode.ErrorPropValueNotSpted.ToString());

      m_portDir[port] = (byte)value;
      // The whole direction array is sent, not just this port's byte.
      UpdateHardware(PropertyId.CFG_DirectionOfPorts);
    }
    /// <summary>
    /// Type 5 accepts any byte. Types 2 and 3 accept only 0x00 or 0xFF, for a whole port in or out. Type
    /// 4 also accepts 0x0F and 0xF0, the two half-port splits. Every other type rejects every
    /// value.
    /// </summary>
    protected bool IsPortDirValid(int port, byte value)
    {
      bool ret = false;

       byte portType = GetFeatures().PortsType[port];
      switch (portType)
      {
        case 5:
          ret = true; break;
        case 2:
        case 3:
          if (value == 0x00 || value == 0xFF)
            ret = true;
          break;
        case 4:
          if (value == 0x0F || value == 0xF0 ||
            value == 0x00 || value == 0xFF)
            ret = true;
          break;

      }
      return ret;
    }
    #endregion

    /// <summary>
    /// In design mode nothing reaches the hardware and Success is returned. Only the port-direction
    /// id is handled.
    /// </summary>
    protected ErrorCode UpdateHardware(PropertyId id)
    {
      if (DesignMode) { return ErrorCode.Success; }

      switch (id)
      {
        case PropertyId.CFG_DirectionOfPorts:
          return Module.Property.Set(id, GetFeatures().PortCount, m_portDir);
      }
      return ErrorCode.ErrorPropNotSpted;
    }

  }

  [DesignTimeVisible(false), ToolboxItem(false)]  
  public class DiCtrlBase : DioCtrlBase, INoiseFilterChannel
  {
    /// <summary>
    /// Created in the constructor, so Features is non-null even before initialization.
    /// </summary>
    protected DiFeatures m_features;
    /// <summary>
    /// One byte per channel, where nonzero means the filter is enabled.
    /// </summary>
    protected byte[] m_noiseFilter;
    protected NoiseFilterChannel[] m_noiseFilterCh;

    public DiCtrlBase()
      : base()
    {
      m_features = new DiFeatures(this);
      
    }

    public DiCtrlBase(IContainer container)
      : base(container)
    {
      m_features = new DiFeatures(this);
    }

    #region DioCtrlBase Public properties

    [Browsable(false)]
    public DiFeatures Features { get { return m_features; } }     

    [Description("The noise filter settings."), Browsable(false)]
    public NoiseFilterChannel[] NoiseFilter
    {
      get
      {
        if (!Initialized || !m_features.NoiseFilterSupported) { return null; }

        // Only channels with a nonzero NoiseFilterOfChannels entry get a wrapper, so array
        // positions can differ from channel numbers; for example, filter {0,1,1} gives two
        // wrappers, for channels 1 and 2.
        if (m_noiseFilterCh == null && m_features.NoiseFilterSupported)
        {
          List<NoiseFilterChannel> nsc = new List<NoiseFilterChannel>();

          byte[] filter = m_features.NoiseFilterOfChannels;
          for (int i = 0; i < m_features.ChannelCountMax; i++)
          {
            if (filter[i] != 0)
              nsc.Add(new NoiseFilterChannel(this, i));
          }
          m_noiseFilterCh = nsc.ToArray();
        }

        return m_noiseFilterCh;
      }
    }
    #endregion

    #region Protected
    protected override bool  IsSuitable(LordaViaModule module)
    {
      int portCount;
       byte[] type;
      if (base.IsSuitable(module))
      {
      // Port count and types are read from the candidate module itself, not from m_features.
      module.Property.Get(PropertyId.CFG_FeaturePortsCount, out portCount);        
         type = new byte[portCount];
        module.Property.Get(PropertyId.CFG_FeaturePortsType, portCount, type);

        // Accepts the module if any port type is not 1. A module whose ports are all type 1, which
        // getSptedDirection treats as output only, or that has no ports, is rejected.
        foreach (byte t in type)
        {
          if (t != 1)
            return true;
        }
      }
      return false;      
    }

    protected override DioFeatures GetFeatures()
    {
      return m_features;
    }

    protected override bool InitializeControl()
    {
      if (!base.InitializeControl())
        return false;

      // Besides the channel-count check, the device must report digital input support.
      if (m_features.ChannelCountMax == 0 || !m_features.DiSupported)
        return false;

      int count = m_features.PortCount;
      int chCount = m_features.ChannelCountMax;

      m_noiseFilter = new byte[chCount];
      // Fills m_noiseFilter with one byte per channel from the module.
      Module.Property.Get(PropertyId.CFG_NoiseFilterEnabledChannels, chCount, m_noiseFilter);

      return true;
    }

    protected override void DeinitializeControl()
    {
      m_noiseFilterCh = null;
      m_noiseFilter = null;

      base.DeinitializeControl();
    }  

    internal override void SerializeControl(SerializationInfo info, StreamingContext context)
    {
      base.SerializeControl(info, context);
      if (!Initialized || SelectedDevice.DeviceMode == DeviceMode.Default) { return; }

      // Saved only under the same guard as the base port-direction data.
      info.AddValue("noiseFilter", m_noiseFilter);
    }

    internal override void DeserializeControl(SerializationInfo info, StreamingContext context)
    {
      base.DeserializeControl(info, context);
      if (!Initialized || SelectedDevice.DeviceMode == DeviceMode.Default) { return; }

      try
      {
        // As in the base class, a missing key leaves the values read at initialization unchanged.
        m_noiseFilter = (byte[])info.GetValue("noiseFilter", typeof(byte[]));

        UpdateHardware(PropertyId.CFG_NoiseFilterEnabledChannels);
      }
      catch (SerializationException)
      { }
    }
    #endregion

    #region INoiseFilterChannel Member

    bool INoiseFilterChannel.IsNosFltSpted(int ch)
    {
      if (m_features.NoiseFilterOfChannels[ch] != 0)
        return true;
      return false;
    }

    bool INoiseFilterChannel.getNosFltEnabled(int ch)
    {
      // Any nonzero byte reads as enabled.
      return m_noiseFilter[ch] == 0 ? false : true;
    }

    void INoiseFilterChannel.setNosFltEnabled(int ch, bool value)
    {
      if (!CanEditProperty)
        throw new Exception("Property value cannot be edited at present!");
      // Channels without filter support are ignored silently, and no hardware write occurs.
      if (m_features.NoiseFilterOfChannels[ch] != 0)
      {
        m_noiseFilter[ch] = (byte)(value ? 1 : 0);
        UpdateHardware(PropertyId.CFG_NoiseFilterEnabledChannels);
      }
    }
    #endregion
    /// <summary>
    /// Treats chanParam as eight bytes per port and returns true if the port lies within the array
    /// and any of its eight bytes is nonzero. For example, with 16 bytes, port 1 checks indices 8
    /// to 15 and port 2 returns false.
    /// </summary>
    protected bool IsPortParamValid(int port, byte[] chanParam)
    {
      if (port < chanParam.Length / 8)
      {
        for (int ch = 0; ch < 8; ch++)
        {
          if (chanParam[port * 8 + ch] != 0)
            return true;
        }
      }
      return false;
    }
    /// <summary>
    /// Has the same signature as DioCtrlBase.UpdateHardware and hides it, so calls inside
    /// DiCtrlBase reach this version and handle only the noise-filter id, while DioCtrlBase's own
    /// calls still reach its version.
    /// </summary>
    protected ErrorCode UpdateHardware(PropertyId id)
    {
      if (DesignMode) { return ErrorCode.Success; }

      switch (id)
      {
        case PropertyId.CFG_NoiseFilterEnabledChannels:
          return Module.Property.Set(id, m_features.ChannelCountMax, m_noiseFilter);
       
      }
      return ErrorCode.ErrorPropNotSpted;
    }


  }
}
