using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Automation.LordaVia
{
	partial class CntrCtrlBase
	{
		private CntrFeatures m_features;
		private double m_nosFltBlockTime;
		private double m_measurementTimeout;
		private bool m_enabled;
		private int m_chStart = -1;	//same as 'chanStart', for it's not a property
		private int m_chCount = 1; //same as 'chanCount', for it's not a property

		protected CntrCtrlBase() { }

		protected CntrCtrlBase(System.ComponentModel.IContainer container) : base(container) { }

		internal override Object xFeature
		{
			get { return Features; }
		}

		// The counter function that the control uses; a channel is offered only when it supports it.
		protected virtual CounterCapability WantedCapability()
		{
			return CounterCapability.Primary;
		}

		protected override bool InitializeControl()
		{
			if (!base.InitializeControl())
				return false;

			// A device with no counter channels fails initialization, so later code can rely on
			// ChannelCountMax being at least 1.
			if (this.Features.ChannelCountMax == 0)
				return false;

			m_nosFltBlockTime = TCntrCtrlBase.getNoiseFilterBlockTime(NativeCtrl);
			m_measurementTimeout = TCntrCtrlBase.getMeasurementTimeout(NativeCtrl);
			// Each successful initialize resets the selection to "no start channel, one channel,
			// disabled" regardless of the previous state.
			m_chStart = -1;
			m_chCount = 1;
			m_enabled = false;
			return true;
		}

		protected override void DeinitializeControl()
		{
			m_chStart = -1;
			m_chCount = 1;
			m_enabled = false;
			base.DeinitializeControl();
		}

		internal override void SerializeControl(SerializationInfo info, StreamingContext context)
		{
			base.SerializeControl(info, context);

			// Channel settings are saved only for an initialized control that has write access;
			// read-only devices save only base state.
			if (!Initialized || SelectedDevice.DeviceMode == AccessMode.ModeRead)
				return;

			info.AddValue("channel", m_chStart);
			info.AddValue("channelCount", m_chCount);
			info.AddValue("enabled", m_enabled);
		}

		internal override void DeserializeControl(SerializationInfo info, StreamingContext context)
		{
			base.DeserializeControl(info, context);

			if (!Initialized || SelectedDevice.DeviceMode == AccessMode.ModeRead)
				return;

            m_chStart = info.GetInt32("channel");
            m_enabled = info.GetBoolean("enabled");
            // "channelCount" may be absent from saved data; in that case the value already held is
            // kept.
            try { m_chCount = info.GetInt32("channelCount"); } catch (SerializationException) { }

            // Native errors from these calls are not checked, so an out-of-range saved value is
            // not reported here.
            TCntrCtrlBase.setChannelStart(NativeCtrl, m_chStart);
            TCntrCtrlBase.setChannelCount(NativeCtrl, m_chCount);
		}
		
		#region Implement IListableProperty interface
		public virtual object[] GetSupportedValues(ITypeDescriptorContext context)
		{
			object values = null;
			string propName = context.PropertyDescriptor.Name;
			switch (propName)
			{
			case "ChannelStart":
				List<int> list1 = new List<int>();
				// Only channels whose capability list includes the wanted capability are offered
				// as start channels.
				for(int i=0; i<Features.ChannelCountMax; ++i)
					if (IsCntrFuncSpted(i, WantedCapability()))
						list1.Add(i);
				values = list1.ToArray();
				break;
			case "ChannelCount":
				List<int> list2 = new List<int>();
				// Counts are offered from 1 through ChannelCountMax inclusive, matching the
				// ChannelCount setter's check.
				for (int i = 1; i <= Features.ChannelCountMax; ++i)
					list2.Add(i);
				values = list2.ToArray();
				break;
			default:
				break;
			}

			return (values == null) ? null : ListablePropertyItem.BuildItems(values);
		}
		#endregion

		protected bool IsCntrFuncSpted(int ch, CounterCapability func)
		{
			CounterCapabilityIndexer caps = Features.Capabilities;
			// A null capability entry means the channel supports nothing. ch must be a valid index
			// into Capabilities.
			if (caps[ch] == null)
				return false;
			return (Array.IndexOf(caps[ch], func) >= 0) ? true : false;
		}

		protected uint CalcChanBitMap(int chStart, int chCount)
		{
			// Channels wrap around: bits shifted past ChannelCountMax fold back to bit 0. With max
			// 8, start 6 and count 4, mask2 is 0x3C0, giving 0xC0 | 0x03 = 0xC3, which selects
			// channels 6, 7, 0 and 1.
			uint mask1 = ((uint)0x00000001 << Features.ChannelCountMax) - (uint)1;
			uint mask2 = (((uint)0x00000001 << chCount) - (uint)1) << chStart;

			return (mask2 & mask1) | ((mask2 & ~mask1) >> Features.ChannelCountMax);
		}

		//For counter control, the global channel map is used. 
		//This method can resync the array ch_map according chStart and chCount.
		protected void ResyncChannelMap(int chStart, int chCount, byte[] ch_map)
		{
			uint mask = CalcChanBitMap(chStart, chCount);
			// ch_map must hold at least ChannelCountMax entries; every entry is overwritten with 0
			// or 1.
			for (int i = 0; i < Features.ChannelCountMax; i++)
				ch_map[i] = ((mask & (1 << i)) == 0) ? (byte)0 : (byte)1;
		}

		//For counter control, the global channel map is used. 
		//This method can calculate and resync the values of chanStart and chanCount
		protected void Resync_CH_Start_Count(byte[] ch_map)
		{
			// mask is built but not used for the result; start is the first index of the set run,
			// which may wrap past the last channel.
			uint mask = 0;
			int start = -1, count = 0;
			for (int i = 0; i < Features.ChannelCountMax; i++)
			{
				if (ch_map[i] != 0)
				{
					mask |= (uint)0x01 << i;
					count++;
					if (start == -1 || ch_map[(i + Features.ChannelCountMax - 1) % Features.ChannelCountMax] == 0)
						start = i;
				}
			}

			// An all-zero map yields start -1 and count 0.
			m_chStart = start;
			m_chCount = count;
		}
	}
}
