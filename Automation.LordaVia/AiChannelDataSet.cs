/*
 * Mirrors the analog-input settings of each channel in parallel arrays, one slot per channel, so
 * they can be edited in managed code and moved to and from a native channel array. The constructor
 * sizes the arrays from the feature limits and fills them through LoadFrom. SaveTo writes the
 * stored values back through the TAiChannel setters.
 */
using System;

namespace Automation.LordaVia
{
	internal class AiChannelDataSet
	{
        /// <summary>
        /// Burnout and filter arrays are created only when the features report support for them;
        /// otherwise they stay null, and LoadFrom and SaveTo test those nulls to skip the matching
        /// native calls.
        /// </summary>
        public AiChannelDataSet(AiFeatures features, nint nativeChannels)
		{
			int dim = features.ChannelCountMax;
			VrgType = new int[dim];
			SignalType = new int[dim];
			if (features.BurnoutDetectSupported)
			{
				BurnoutRetType = new int[dim];
				BurnoutRetValue = new double[dim];
				BurnShortRetValue = new double[dim];
			}
            if (features.FilterTypes != null)
			{
				FilterType = new int[dim];
				FilterCutoffFreq = new double[dim];
				FilterCutoffFreq1 = new double[dim];
			}
			CouplingType = new int[dim];
			IepeType = new int[dim];
			ImpedanceType = new int[dim];
			SensorDescription = new string[dim];

			LoadFrom(nativeChannels);
		}

        /// <summary>
        /// Walks the native array by its own length, so it expects no more items than
        /// ChannelCountMax. With ChannelCountMax 8 and 4 native channels, slots 4 to 7 keep their
        /// earlier values.
        /// </summary>
        public void LoadFrom(nint nativeChannels)
		{
			int dim = TArray.getLength(nativeChannels);
			for (int i = 0; i < dim; i++)
			{
                nint nativeChannel = TArray.getItem(nativeChannels, i);
				VrgType[i] = (int)TAiChannel.getValueRange(nativeChannel);
				SignalType[i] = (int)TAiChannel.getSignalType(nativeChannel);
				CouplingType[i] = (int)TAiChannel.getCouplingType(nativeChannel);
				IepeType[i] = (int)TAiChannel.getIepeType(nativeChannel);
				ImpedanceType[i] = (int)TAiChannel.getImpedanceType(nativeChannel);
				if (BurnoutRetType != null)
				{
					BurnoutRetType[i] = (int)TAiChannel.getBurnoutRetType(nativeChannel);
					BurnoutRetValue[i] = TAiChannel.getBurnoutRetValue(nativeChannel);
					BurnShortRetValue[i] = TAiChannel.getBurnShortRetValue(nativeChannel);
				}
				if (FilterType != null)
				{
					FilterType[i] = (int)TAiChannel.getFilterType(nativeChannel);
					FilterCutoffFreq[i] = TAiChannel.getFilterCutoffFreq(nativeChannel);
					FilterCutoffFreq1[i] = TAiChannel.getFilterCutoffFreq1(nativeChannel);
				}
				SensorDescription[i] = TAiChannel.getSensorDescription(nativeChannel);
			}
		}
		/// <summary>
		/// Each stored int goes back to its enum by a plain cast, with no range check here; only
		/// channels present in the native array are written.
		/// </summary>
		public void SaveTo(nint nativeChannels)
		{
			int dim = TArray.getLength(nativeChannels);
			for (int i = 0; i < dim; i++)
			{
                nint nativeChannel = TArray.getItem(nativeChannels, i);
				TAiChannel.setSignalType(nativeChannel, (AiSignalType)SignalType[i]);
				TAiChannel.setValueRange(nativeChannel, (ValueRange)VrgType[i]);
				if (BurnoutRetType != null)
				{
					TAiChannel.setBurnoutRetType(nativeChannel, (BurnoutRetType)BurnoutRetType[i]);
					TAiChannel.setBurnoutRetValue(nativeChannel, BurnoutRetValue[i]);
					// A failure while setting the burn-short value is swallowed, so the rest of
					// this channel's settings and the following channels are still written.
					try
					{
						TAiChannel.setBurnShortRetValue(nativeChannel, BurnShortRetValue[i]);
					}
					catch (Exception)
					{
                        // ignore
					}
				}
				if (FilterType != null)
				{
					TAiChannel.setFilterType(nativeChannel, (FilterType)FilterType[i]);
					TAiChannel.setFilterCutoffFreq(nativeChannel, FilterCutoffFreq[i]);
					TAiChannel.setFilterCutoffFreq1(nativeChannel, FilterCutoffFreq1[i]);
				}
				if (CouplingType!= null)
					TAiChannel.setCouplingType(nativeChannel, (CouplingType)CouplingType[i]);
				if (IepeType != null)
					TAiChannel.setIepeType(nativeChannel, (IepeType)IepeType[i]);
				if (ImpedanceType != null)
					TAiChannel.setImpedanceType(nativeChannel, (ImpedanceType)ImpedanceType[i]);
				// A null description leaves the native channel's text unchanged.
				if (SensorDescription[i] != null)
					TAiChannel.setSensorDescription(nativeChannel, SensorDescription[i]);
			}
		}


		/// <summary>
		/// As built by the constructor, every non-null array has ChannelCountMax slots, and an
		/// index is a channel number.
		/// </summary>
		public int[] VrgType;
		public int[] SignalType;
		public int[] BurnoutRetType;
		public double[] BurnoutRetValue;
		public double[] BurnShortRetValue;
		public int[] FilterType;
		public double[] FilterCutoffFreq;
		public double[] FilterCutoffFreq1;
		public int[] CouplingType;
		public int[] IepeType;
		public int[] ImpedanceType;
		public string[] SensorDescription;

	}

}
