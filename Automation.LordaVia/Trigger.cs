/*
 * Exposes one native trigger's settings as properties for a property grid, each backed by a
 * TriggerDataSet snapshot and a native handle. Getters outside design mode refresh the snapshot
 * from the driver through the TTrigger getters; in design mode they return the cached value.
 * Setters refuse while the owner is running, then check the value against features read from the
 * owner, either by list membership through Utils.CheckValue or by clamping to a range, and write
 * the cache before the native object. The feature names used for those checks come from one table
 * row picked at construction by control type and tag.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;

namespace Automation.LordaVia
{
    /// <summary>
    /// Snapshot of one trigger's settings; it mirrors the native trigger field for field.
    /// </summary>
    internal class TriggerDataSet
    {
        /// <summary>
        /// The fields are plain public values; the checks live in the Trigger setters, and SaveTo
        /// writes whatever these fields hold.
        /// </summary>
        public SignalDrop Source;
        public FilterType FilterType;
        public double FilterCutoffFreq;
        public ActiveSignal Edge;
        public double Level;
        public TriggerAction Action;
        public int DelayCount;
        public double HysteresisIndex;

        /// <summary>
        /// The constructor loads at once, so a snapshot built from a zero handle starts with every
        /// field at its type default.
        /// </summary>
        public TriggerDataSet(IntPtr nativeTrigger)
        {
            LoadFrom(nativeTrigger);
        }
        /// <summary>
        /// A zero native handle leaves every field at its default, which suits triggers the device
        /// lacks. SaveTo has no such guard.
        /// </summary>
        public void LoadFrom(IntPtr nativeTrigger)
        {
            if (nativeTrigger == IntPtr.Zero)
                return;
            Source = TTrigger.getSource(nativeTrigger);
            FilterType = TTrigger.getFilterType(nativeTrigger);
            FilterCutoffFreq = TTrigger.getFilterCutoffFreq(nativeTrigger);
            Edge = TTrigger.getEdge(nativeTrigger);
            Level = TTrigger.getLevel(nativeTrigger);
            Action = TTrigger.getAction(nativeTrigger);
            DelayCount = TTrigger.getDelayCount(nativeTrigger);
            HysteresisIndex = TTrigger.getHysteresisIndex(nativeTrigger);
        }
        /// <summary>
        /// Writes all eight fields in the same order LoadFrom reads them, with no list or range
        /// checks, so values placed directly in the dataset reach the driver without the clamping
        /// the Trigger setters apply.
        /// </summary>
        public void SaveTo(IntPtr nativeTrigger)
        {
            TTrigger.setSource(nativeTrigger, Source);
            TTrigger.setFilterType(nativeTrigger, FilterType);
            TTrigger.setFilterCutoffFreq(nativeTrigger, FilterCutoffFreq);
            TTrigger.setEdge(nativeTrigger, Edge);
            TTrigger.setLevel(nativeTrigger, Level);
            TTrigger.setAction(nativeTrigger, Action);
            TTrigger.setDelayCount(nativeTrigger, DelayCount);
            TTrigger.setHysteresisIndex(nativeTrigger, HysteresisIndex);
        }
    }

    /// <summary>
    /// ExpandableObjectConverter lets the grid open a Trigger row into its individual properties.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class Trigger : IListableProperty
    {
        /// <summary>
        /// The owner supplies the Designing flag, the IsRunning busy check and every ReadFeature
        /// lookup used below.
        /// </summary>
        private DaqCtrlBase m_owner;
        /// <summary>
        /// The snapshot is passed in by the caller, so the same object can be held outside this
        /// wrapper.
        /// </summary>
        private TriggerDataSet m_dataset;
        private IntPtr m_nativeObj;
        /// <summary>
        /// This refers to one row of a static table, so writing into it would change the names for
        /// every Trigger that uses that row.
        /// </summary>
        private string[] m_featNames;

        /// <summary>
        /// Each row holds the feature names for one trigger index, in the order sources, actions,
        /// delay range; the getters and setters index these rows as 0, 1 and 2.
        /// </summary>
        private static readonly string[][] FeatNameTable = new string[][]
        {
            new string[] { "TriggerSources", "TriggerActions", "TriggerDelayRange" },
            new string[] { "Trigger1Sources", "Trigger1Actions", "Trigger1DelayRange" },
            new string[] { "Trigger2Sources", "Trigger2Actions", "Trigger2DelayRange" },
            new string[] { "Trigger3Sources", "Trigger3Actions", "Trigger3DelayRange" }
        };

        /// <summary>
        /// Buffered DI controls have only two trigger rows.
        /// </summary>
        private static readonly string[][] DiFeatNameTable = new string[][]
        {
            new string[] { "DiTriggerSources", "DiTriggerActions", "DiTriggerDelayRange" },
            new string[] { "DiTrigger1Sources", "DiTrigger1Actions", "DiTrigger1DelayRange" }
        };

        /// <summary>
        /// Buffered DO controls have only two trigger rows, the same as DI.
        /// </summary>
        private static readonly string[][] DoFeatNameTable = new string[][]
        {
            new string[] { "DoTriggerSources", "DoTriggerActions", "DoTriggerDelayRange" },
            new string[] { "DoTrigger1Sources", "DoTrigger1Actions", "DoTrigger1DelayRange" }
        };

        /// <summary>
        /// The tag picks the row, so buffered DI and DO controls accept only tags 0 and 1, and
        /// other controls 0 to 3; any other tag throws IndexOutOfRangeException.
        /// </summary>
        internal Trigger(DaqCtrlBase owner, TriggerDataSet dataset, IntPtr nativeTrigger, int tag)
        {
            m_owner = owner;
            m_dataset = dataset;
            m_nativeObj = nativeTrigger;

            // BufferedDiCtrl is tested before BufferedDoCtrl; any other owner type falls through
            // to the general four-row table.
            if (m_owner is BufferedDiCtrl)
                m_featNames = DiFeatNameTable[tag];
            else if (m_owner is BufferedDoCtrl)
                m_featNames = DoFeatNameTable[tag];
            else
                m_featNames = FeatNameTable[tag];
        }

        /// <summary>
        /// Returns an empty string so the collapsed grid row shows no text in place of the type
        /// name.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        [Description("The source of the trigger.")]
        [Editor("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0", typeof(UITypeEditor))]
        public SignalDrop Source
        {
            get
            {
                // At run time the driver's value overwrites the cache, so later design-time reads
                // see the last value read back.
                if (!m_owner.Designing)
                    m_dataset.Source = TTrigger.getSource(m_nativeObj);
                return m_dataset.Source;
            }
            set
            {
                // The busy check comes first, so a running acquisition rejects the write before
                // any feature is read.
                if (m_owner.IsRunning())
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                // The new source must appear in the device's list for this trigger; CheckValue's
                // code is thrown before anything is stored.
                SignalDrop[] vals = (SignalDrop[])m_owner.ReadFeature(m_featNames[0]);
                DaqException.xthrow(Utils.CheckValue(vals, value));
                // The cache is updated before the native write, so the two can disagree if that
                // write does not take effect.
                m_dataset.Source = value;
                TTrigger.setSource(m_nativeObj, value);
            }
        }

        [Editor("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0", typeof(UITypeEditor))]
        [Description("The active trigger edge.")]
        public ActiveSignal Edge
        {
            get
            {
                if (!m_owner.Designing)
                    m_dataset.Edge = TTrigger.getEdge(m_nativeObj);
                return m_dataset.Edge;
            }
            set
            {
                // Edge and Level are not checked against features; any value goes to the driver.
                if (m_owner.IsRunning())
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                m_dataset.Edge = value;
                TTrigger.setEdge(m_nativeObj, value);
            }
        }

        [Description("The active trigger level.")]
        public double Level
        {
            get
            {
                if (!m_owner.Designing)
                    m_dataset.Level = TTrigger.getLevel(m_nativeObj);
                return m_dataset.Level;
            }
            set
            {
                if (m_owner.IsRunning())
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                m_dataset.Level = value;
                TTrigger.setLevel(m_nativeObj, value);
            }
        }

        [Editor("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0", typeof(UITypeEditor))]
        [Description("The action when trigger occurred.")]
        public TriggerAction Action
        {
            get
            {
                if (!m_owner.Designing)
                    m_dataset.Action = TTrigger.getAction(m_nativeObj);
                return m_dataset.Action;
            }
            set
            {
                if (m_owner.IsRunning())
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                // Actions are checked against the list in the second entry of this trigger's row,
                // the same list GetSupportedValues offers.
                TriggerAction[] vals = (TriggerAction[])m_owner.ReadFeature(m_featNames[1]);
                DaqException.xthrow(Utils.CheckValue(vals, value));
                m_dataset.Action = value;
                TTrigger.setAction(m_nativeObj, value);
            }
        }

        [Description("The delay count of each channel.")]
        public int DelayCount
        {
            get
            {
                if (!m_owner.Designing)
                    m_dataset.DelayCount = TTrigger.getDelayCount(m_nativeObj);
                return m_dataset.DelayCount;
            }
            set
            {
                if (m_owner.IsRunning())
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                // Values are compared as unsigned, so a negative delay counts as a very large one
                // and clamps to Max rather than Min.
                MathInterval range = (MathInterval)m_owner.ReadFeature(m_featNames[2]);
                // Example with Min 0 and Max 1000: 5000 clamps to 1000, and -1 becomes 4294967295
                // as uint, so it clamps to 1000 too.
                if ((uint)value < range.Min)
                    value = (int)(uint)range.Min;
                else if ((uint)value > range.Max)
                    value = (int)(uint)range.Max;
                // The clamped value, not the requested one, is cached and sent to the driver.
                m_dataset.DelayCount = value;
                TTrigger.setDelayCount(m_nativeObj, value);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Description("Hysteresis index")]
        [Browsable(false)]
        public double HysteresisIndex
        {
            get
            {
                // Like Level, HysteresisIndex has no feature check; only the busy rule applies.
                if (!m_owner.Designing)
                    m_dataset.HysteresisIndex = TTrigger.getHysteresisIndex(m_nativeObj);
                return m_dataset.HysteresisIndex;
            }
            set
            {
                if (m_owner.IsRunning())
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                m_dataset.HysteresisIndex = value;
                TTrigger.setHysteresisIndex(m_nativeObj, value);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Description("Trigger source filter type.")]
        [Browsable(false)]
        public FilterType FilterType
        {
            get
            {
                if (!m_owner.Designing)
                    m_dataset.FilterType = TTrigger.getFilterType(m_nativeObj);
                return m_dataset.FilterType;
            }
            set
            {
                if (m_owner.IsRunning())
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                // Filter type and cutoff read trigger-wide feature names, not per-trigger rows, so
                // every trigger index shares one range.
                FilterType[] vals = (FilterType[])m_owner.ReadFeature("TriggerFilterTypes");
                // Unlike DelayCount, a filter type outside the list is rejected rather than
                // adjusted.
                DaqException.xthrow(Utils.CheckValue(vals, value));
                m_dataset.FilterType = value;
                TTrigger.setFilterType(m_nativeObj, value);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Description("Trigger source filter cut-off frequency.")]
        [Browsable(false)]
        public double FilterCutoffFreq
        {
            get
            {
                if (!m_owner.Designing)
                    m_dataset.FilterCutoffFreq = TTrigger.getFilterCutoffFreq(m_nativeObj);
                return m_dataset.FilterCutoffFreq;
            }
            set
            {
                if (m_owner.IsRunning())
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                // Out-of-range cutoffs clamp silently to the nearest end rather than raising an
                // error.
                MathInterval range = (MathInterval)m_owner.ReadFeature("TriggerFilterCutoffFreqRange");
                // Example with a range of 10 to 1000: a request of 5 becomes 10, and 2000 becomes
                // 1000.
                if (value < range.Min)
                    value = range.Min;
                else if (value > range.Max)
                    value = range.Max;
                m_dataset.FilterCutoffFreq = value;
                TTrigger.setFilterCutoffFreq(m_nativeObj, value);
            }
        }

        #region Deprecated
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Description("The delay count of each channel for the action.")]
        [Browsable(false)]
        [System.Obsolete("The property is obsolete. Using 'DelayCount' instead.")]
        public int DelayCountPerChannel
        {
            // Forwards to DelayCount, so the old name gets the same busy check and clamping.
            get { return this.DelayCount; }
            set { this.DelayCount = value; }
        }
        #endregion

        #region IListableProperty Members
        /// <summary>
        /// Edge gets a fixed list; Source and Action lists come from the feature named in this
        /// trigger's row; other properties have no list.
        /// </summary>
        object[] IListableProperty.GetSupportedValues(ITypeDescriptorContext context)
        {
            object propValue = null;
            string featureName = null;
            // The switch matches the grid's property name exactly, so a renamed property silently
            // loses its list.
            switch (context.PropertyDescriptor.Name)
            {
                case "Edge":
                    // Edge has no feature behind it, so its list is the same for every device and
                    // trigger index.
                    propValue = GetTriggerEdges();
                    break;
                case "Source":
                    featureName = m_featNames[0];
                    break;
                case "Action":
                    featureName = m_featNames[1];
                    break;
                default:
                    break;
            }
            // Source and Action pass the feature value straight to BuildItems; if ReadFeature
            // returns null, no list is built.
            if (featureName != null)
                propValue = m_owner.ReadFeature(featureName);

            // Properties with no list, such as Level or DelayCount, get null here.
            return (propValue != null) ? ListablePropertyItem.BuildItems(propValue) : null;
        }

        /// <summary>
        /// Only rising and falling edges are offered, whatever else ActiveSignal defines.
        /// </summary>
        private object GetTriggerEdges()
        {
            // A new array is built on every call, so callers may change it without affecting later
            // lists.
            return new ActiveSignal[] { ActiveSignal.RisingEdge, ActiveSignal.FallingEdge };
        }
        #endregion

    }
}
