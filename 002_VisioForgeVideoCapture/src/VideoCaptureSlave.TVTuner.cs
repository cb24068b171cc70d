/*
 * Reads and applies analog TV tuner settings on a DirectShow tuner device. It works either through
 * the interfaces of the running capture graph or, when capture is not started, through a
 * short-lived graph that holds only the named tuner filter and is released afterwards.
 * TVTunerRead_Main fills the TVTuner_* properties and F* fields from the device, and
 * TVTunerApply_Main pushes those properties back, so the mode and input-type strings written by
 * one must match those compared by the other. Country names and codes come from FCountryCodes,
 * which TVTunerGetTVCountryCodes fills and which both methods and TVTuner_Countries search.
 * Neither method does anything unless TVTuner_Name is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using DirectShowLib;
using VisioForge.MediaFramework.Classes;
using VisioForge.Types;
using VisioForge.MediaFramework.DS;


namespace VisioForge.VideoCapture
{
    /// <summary>
    /// Video capture helper class. Used by the VideoCapture class - do not use.
    /// </summary>
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        #region Private fields

        /// <summary>
        /// Pushes the TVTuner_* properties to the tuner, changing each setting only when the
        /// device's current value differs. A failed put is logged and the remaining steps go on. An
        /// exception stops all later steps and is logged once, and the temporary graph, if one was
        /// built, is released in finally either way.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TVTunerApply_Main()
        {
            IAMTVTuner dsAMTVTuner;
            IAMAnalogVideoDecoder dsAMTVDecoder;
            IFilterGraph2 filterGraph = null;
            ICaptureGraphBuilder2 captureBuilder = null;
            IBaseFilter tvtuner = null;
            int hr;

            if (string.IsNullOrEmpty(TVTuner_Name))
            {
                return;
            }

            // When capture is not started there are no graph interfaces to use, so a graph is
            // built just for this call and torn down at the end.
            bool useTemporaryGraph = (Status != VFVideoCaptureStatus.Started);

            if (useTemporaryGraph)
            {
                filterGraph = new FilterGraph() as IFilterGraph2;
                captureBuilder = (ICaptureGraphBuilder2)new CaptureGraphBuilder2();
                captureBuilder.SetFiltergraph(filterGraph);

                // The tuner filter is found by TVTuner_Name in the KS TV tuner category. The
                // decoder lookup's result is not checked, so dsAMTVDecoder may be null here, and
                // the format step below allows for that.
                tvtuner = FilterGraphTools.AddFilterByName(filterGraph, FilterCategory.AMKSTVTuner, TVTuner_Name);
                captureBuilder.FindInterface(null, null, tvtuner, typeof(IAMAnalogVideoDecoder).GUID, out object o);
                dsAMTVDecoder = o as IAMAnalogVideoDecoder;

                hr = captureBuilder.FindInterface(null, null, tvtuner, typeof(IAMTVTuner).GUID, out o);
                dsAMTVTuner = o as IAMTVTuner;

                // Only the tuner interface is required here. Without it nothing can be applied,
                // and the temporary graph is released.
                if ((hr != 0) || (dsAMTVTuner == null))
                {
                    VisioForge.MediaFramework.DS.DSHelper.ReleaseCOM(tvtuner);
                    ReleaseComObject(dsAMTVDecoder);
                    ReleaseComObject(filterGraph);
                    ReleaseComObject(captureBuilder);
                    return;
                }
            }
            else
            {
                // In a running graph all three graph objects must exist; otherwise the call does
                // nothing.
                if ((dsVidCap == null) || (dsCaptureBuilder == null) || (dsFilterGraph == null))
                {
                    return;
                }

                dsVidCap.GetTVTunerInterfaces(dsCaptureBuilder, out dsAMTVTuner, out _, out dsAMTVDecoder);

                // Unlike the temporary path, a running graph needs both the tuner and the decoder,
                // or nothing is applied.
                if ((dsAMTVTuner == null) || (dsAMTVDecoder == null))
                {
                    return;
                }
            }

            try
            {
                // The country is matched by name in FCountryCodes. If no entry has the name
                // TVTuner_Country, or the list is empty, the country code is left as it is.
                dsAMTVTuner.get_CountryCode(out var countryCode);

                // Set new Country if specified
                for (var i = 0; i < FCountryCodes.Count; i++)
                {
                    if (FCountryCodes[i].Name == TVTuner_Country)
                    {
                        if (FCountryCodes[i].Code != countryCode)
                        {
                            hr = dsAMTVTuner.put_CountryCode(FCountryCodes[i].Code);

                            if (hr != 0)
                            {
                                Logger.Error(VisioForge.VideoCapture.Resources.Resources.Unable_to_set_TV_Tuner_country_code);
                            }
                        }

                        break;
                    }
                }

                TunerInputType inputType;
                // Any value other than "Cable", including null, selects antenna input.
                if (TVTuner_InputType == "Cable")
                {
                    inputType = TunerInputType.Cable;
                }
                else
                {
                    inputType = TunerInputType.Antenna;
                }

                dsAMTVTuner.get_NumInputConnections(out var inputConnections);

                // try to set the video input
                if (inputConnections > 0)
                {
                    // Only input connection 0 is set, and only if the tuner reports at least one
                    // connection.
                    hr = dsAMTVTuner.put_InputType(0, inputType);

                    if (hr != 0)
                    {
                        Logger.Error(GetTvNewInputError());
                    }
                }

                AMTunerModeType newMode;
                // These names match the strings TVTunerRead_Main writes. Any unknown string falls
                // back to Default, as does "Default" itself.
                if (TVTuner_Mode == "Default")
                {
                    newMode = AMTunerModeType.Default;
                }
                else if (TVTuner_Mode == "TV")
                {
                    newMode = AMTunerModeType.TV;
                }
                else if (TVTuner_Mode == "FM Radio")
                {
                    newMode = AMTunerModeType.FMRadio;
                }
                else if (TVTuner_Mode == "AM Radio")
                {
                    newMode = AMTunerModeType.AMRadio;
                }
                else if (TVTuner_Mode == "DSS")
                {
                    newMode = AMTunerModeType.Dss;
                }
                else
                {
                    newMode = AMTunerModeType.Default;
                }

                dsAMTVTuner.get_Mode(out var mode);
                if (mode != newMode)
                {
                    dsAMTVTuner.put_Mode(newMode);
                }

                // The current format is read from the tuner but written through the decoder, so
                // with no decoder the format is left untouched. The two enums are compared as
                // integers because TVTuner_TVFormat is cast straight to AnalogVideoStandard.
                if (dsAMTVDecoder != null)
                {
                    dsAMTVTuner.get_TVFormat(out var currentFormat);
                    if ((int)currentFormat != (int)TVTuner_TVFormat)
                    {
                        dsAMTVDecoder.put_TVFormat((AnalogVideoStandard)TVTuner_TVFormat);
                    }
                }

                // A channel of -1 means radio tuning by TVTuner_Frequency rather than by channel
                // number. It is accepted only when the tuner is in FM Radio mode, which the mode
                // step above may just have set.
                if (TVTuner_Channel == -1)
                {
                    dsAMTVTuner.get_Mode(out mode);
                    if (mode != AMTunerModeType.FMRadio)
                    {
                        Logger.Error(VisioForge.VideoCapture.Resources.Resources.Set_FM_Radio_mode_first);
                    }
                    else
                    {
                        // The sub-channels reported by the tuner are stored before any change, so
                        // the F* fields hold the values from before the new frequency is put.
                        dsAMTVTuner.get_Channel(out var currentFrequency, out var videoSubChannel, out var audioSubChannel);
                        FTVTunerVideoSubChannel = (VFTVTunerSubChannel)videoSubChannel;
                        FTVTunerAudioSubChannel = (VFTVTunerSubChannel)audioSubChannel;

                        if (currentFrequency != TVTuner_Frequency)
                        {
                            hr = dsAMTVTuner.put_Channel(TVTuner_Frequency, AMTunerSubChannel.Default, AMTunerSubChannel.Default);

                            if (hr != 0)
                            {
                                Logger.Error(VisioForge.VideoCapture.Resources.Resources.Unable_to_set_FM_Radio_frequency);
                            }
                        }
                    }
                }
                else
                {
                    // For example, with TVTuner_Channel 5 and the tuner already on channel 5,
                    // nothing is written. With the tuner on channel 3, put_Channel(5, Default,
                    // Default) is called.
                    dsAMTVTuner.get_Channel(out var currentChannel, out var videoSubChannel, out var audioSubChannel);
                    FTVTunerVideoSubChannel = (VFTVTunerSubChannel)videoSubChannel;
                    FTVTunerAudioSubChannel = (VFTVTunerSubChannel)audioSubChannel;

                    if (currentChannel != TVTuner_Channel)
                    {
                        hr = dsAMTVTuner.put_Channel(TVTuner_Channel, AMTunerSubChannel.Default, AMTunerSubChannel.Default);

                        if (hr != 0)
                        {
                            Logger.Error(VisioForge.VideoCapture.Resources.Resources.Unable_to_set_TV_Tuner_channel);
                        }
                    }
                }
            }
            catch
            {
                // Settings put before the exception are not undone here.
                Logger.Error(GetTvTunerParametersError());
            }
            finally
            {
                // Release temporary graph
                if (useTemporaryGraph)
                {
                    // The filter and the tuner interface found on it are both released, along with
                    // the decoder, graph and builder.
                    VisioForge.MediaFramework.DS.DSHelper.ReleaseCOM(tvtuner);
                    VisioForge.MediaFramework.DS.DSHelper.ReleaseCOM(dsAMTVTuner);
                    ReleaseComObject(dsAMTVDecoder);
                    ReleaseComObject(filterGraph);
                    ReleaseComObject(captureBuilder);
                }
            }
        }

        /// <summary>
        /// Fills FCountryCodes through DSHelper. TVTuner_Countries and the country lookups in the
        /// apply and read methods see only what has been loaded there.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TVTunerGetTVCountryCodes()
        {
            DSHelper.TVTunerGetTVCountryCodes(ref FCountryCodes);
        }

        /// <summary>
        /// Rebuilds FTVTunerTVFormats with a fixed list of format names, starting with "Custom".
        /// The list is cleared first, so calling this again adds no duplicates.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Localizable(false)]
        private void TVTunerGetTVFormats()
        {
            try
            {
                FTVTunerTVFormats.Clear();

                FTVTunerTVFormats.Add("Custom");
                FTVTunerTVFormats.Add("NTSC_M");
                FTVTunerTVFormats.Add("NTSC_M_J");
                FTVTunerTVFormats.Add("NTSC_433");
                FTVTunerTVFormats.Add("PAL_B");
                FTVTunerTVFormats.Add("PAL_D");
                FTVTunerTVFormats.Add("PAL_G");
                FTVTunerTVFormats.Add("PAL_H");
                FTVTunerTVFormats.Add("PAL_I");
                FTVTunerTVFormats.Add("PAL_M");
                FTVTunerTVFormats.Add("PAL_N");
                FTVTunerTVFormats.Add("PAL_60");
                FTVTunerTVFormats.Add("SECAM_B");
                FTVTunerTVFormats.Add("SECAM_D");
                FTVTunerTVFormats.Add("SECAM_G");
                FTVTunerTVFormats.Add("SECAM_H");
                FTVTunerTVFormats.Add("SECAM_K");
                FTVTunerTVFormats.Add("SECAM_K1");
                FTVTunerTVFormats.Add("SECAM_L");
                FTVTunerTVFormats.Add("SECAM_L1");
            }
            catch
            {
                Logger.Error(VisioForge.VideoCapture.Resources.Resources.Unable_to_read_TV_formats);
            }
        }


        /// <summary>
        /// Reads the tuner's current state into the TVTuner_* properties and F* fields: frequency,
        /// country, channel and its range, sub-channels, input type, signal, available modes,
        /// current mode and TV format. In the temporary graph, the tuner interface is taken by
        /// casting the filter itself rather than through a capture graph builder.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Localizable(false)]
        private void TVTunerRead_Main()
        {
            IAMTVTuner dsAMTVTuner;
            IBaseFilter tvCapFilter = null;
            IFilterGraph2 filterGraph = null;
            TunerInputType InputType;
            bool filterWasAdded;
            AnalogVideoStandard TVFormat;

            if (string.IsNullOrEmpty(TVTuner_Name))
            {
                return;
            }

            // If the graph isn't running, create a temp one just for the purpose of reading the tuner's properties/capabilities
            filterWasAdded = false;
            if (Status != VFVideoCaptureStatus.Started)
            {
                filterWasAdded = true;

                // Create a new empty graph
                filterGraph = new FilterGraph() as IFilterGraph2;

                tvCapFilter = FilterGraphTools.AddFilterByName(filterGraph, FilterCategory.AMKSTVTuner, TVTuner_Name);
                dsAMTVTuner = tvCapFilter as IAMTVTuner;
            }
            else
            {
                if ((dsVidCap == null) || (dsCaptureBuilder == null))
                {
                    return;
                }

                dsVidCap.GetTVTunerInterfaces(dsCaptureBuilder, out dsAMTVTuner);
            }

            // With no tuner interface every property keeps its value, and only the temporary
            // objects are released.
            if (dsAMTVTuner == null)
            {
                if (filterWasAdded)
                {
                    ReleaseComObject(tvCapFilter);
                    ReleaseComObject(filterGraph);
                }
                return;
            }

            try
            {
                dsAMTVTuner.get_VideoFrequency(out FTVTunerVideoFrequency);

                // Get the country name
                TVTuner_Country = string.Empty;
                // TVTuner_Country is cleared before the lookup, so a code absent from
                // FCountryCodes leaves it empty rather than holding an earlier name.
                dsAMTVTuner.get_CountryCode(out var countryCode);
                foreach (var element in FCountryCodes)
                {
                    if (element.Code == countryCode)
                    {
                        TVTuner_Country = element.Name;
                        break;
                    }
                }

                dsAMTVTuner.get_NumInputConnections(out var InputConnections);
                dsAMTVTuner.get_Channel(out FTVTunerChannel, out var videoSubChannel, out var audioSubChannel);
                FTVTunerVideoSubChannel = (VFTVTunerSubChannel)videoSubChannel;
                FTVTunerAudioSubChannel = (VFTVTunerSubChannel)audioSubChannel;

                // The input type is read for the input the tuner is connected to now, while
                // TVTunerApply_Main only writes input 0.
                dsAMTVTuner.get_ConnectInput(out var inputIndex);
                dsAMTVTuner.get_InputType(inputIndex, out InputType);
                if (InputType == TunerInputType.Cable)
                {
                    TVTuner_InputType = "Cable";
                }
                else
                {
                    TVTuner_InputType = "Antenna";
                }

                dsAMTVTuner.ChannelMinMax(out FTVTunerChannelMin, out FTVTunerChannelMax);

                // Any strength value other than SignalPresent counts as no signal.
                dsAMTVTuner.SignalPresent(out var pSignalStrength);
                if (pSignalStrength == AMTunerSignalStrength.SignalPresent)
                {
                    // The tuner has detected a viable signal
                    FTVTunerSignal = true;
                }
                else
                {
                    // The tuner has NOT detected a viable signal
                    FTVTunerSignal = false;
                }

                // Read available modes - TV, FM Radio etc
                FTVTunerModes.Clear();
                dsAMTVTuner.GetAvailableModes(out var availModes);
                // The mode mask is decoded from the largest flag down by integer division and
                // subtraction. For example, take a mask of 3 (TV plus FM Radio). 3/8 and 3/4 are
                // 0. 3/2 is 1, so "FM Radio" is added and 1 is left. 1/1 is 1, so "TV" is added
                // and 0 is left. "Default" is then added because nothing remains.
                var modes = (int)availModes;

                // DSS
                if (modes / (int)AMTunerModeType.Dss > 0)
                {
                    FTVTunerModes.Add("DSS");
                    modes -= (int)AMTunerModeType.Dss;
                }
                // AM Radio
                if (modes / (int)AMTunerModeType.AMRadio > 0)
                {
                    FTVTunerModes.Add("AM Radio");
                    modes -= (int)AMTunerModeType.AMRadio;
                }
                // FM Radio
                if (modes / (int)AMTunerModeType.FMRadio > 0)
                {
                    FTVTunerModes.Add("FM Radio");
                    modes -= (int)AMTunerModeType.FMRadio;
                }
                // TV
                if (modes / (int)AMTunerModeType.TV > 0)
                {
                    FTVTunerModes.Add("TV");
                    modes -= (int)AMTunerModeType.TV;
                }
                // Default
                if (modes == 0)
                {
                    FTVTunerModes.Add("Default");
                }

                // A mode value outside these five cases leaves TVTuner_Mode as it was.
                dsAMTVTuner.get_Mode(out var active);
                switch (active)
                {
                    // Read the current mode
                    case AMTunerModeType.Default:
                        TVTuner_Mode = "Default";
                        break;
                    case AMTunerModeType.TV:
                        // These strings must match the ones TVTunerApply_Main compares against
                        // ("TV", "DSS"). A mismatch makes Apply fall back to Default mode.
                        TVTuner_Mode = "TV";
                        break;
                    case AMTunerModeType.FMRadio:
                        TVTuner_Mode = "FM Radio";
                        break;
                    case AMTunerModeType.AMRadio:
                        TVTuner_Mode = "AM Radio";
                        break;
                    case AMTunerModeType.Dss:
                        TVTuner_Mode = "DSS";
                        break;
                }

                // Read the current TVFormat
                dsAMTVTuner.get_TVFormat(out TVFormat);
                // The AnalogVideoStandard value is cast straight to VFTVTunerVideoFormat,
                // mirroring the reverse cast in TVTunerApply_Main.
                TVTuner_TVFormat = (VFTVTunerVideoFormat)TVFormat;
            }
            catch
            {
                // A read that throws keeps what was stored before it, and the properties read
                // after that point keep their previous values.
                Logger.Error(VisioForge.VideoCapture.Resources.Resources.Unable_to_read_TV_Tuner_properties);
            }
            finally
            {
                // Did we have to add the video input temporarily to read it's capabilities
                if (filterWasAdded)
                {
                    // The release happens only for the temporary graph, whether or not the reads
                    // above succeeded.
                    VisioForge.MediaFramework.DS.DSHelper.ReleaseCOM(dsAMTVTuner);
                    ReleaseComObject(tvCapFilter);
                    ReleaseComObject(filterGraph);
                }
            }
        }


        #endregion

        #region Public fields

        /// <summary>
        /// Apply TV Tuner settings.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TVTuner_Apply()
        {
            // Exceptions that escape TVTunerApply_Main, such as ones from building the temporary
            // graph, are swallowed here without logging, so callers never get an error.
            try
            {
                TVTunerApply_Main();
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Returns a list of the countries supported by the currently selected device.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> TVTuner_Countries()
        {
            // Returns a new list of names in FCountryCodes order, which is empty when
            // FCountryCodes is.
            var Countries = new List<string>();

            foreach (var element in FCountryCodes)
            {
                Countries.Add(element.Name);
            }

            return Countries;
        }

        #endregion
    }
}
