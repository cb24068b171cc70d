using DirectShowLib;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using VisioForge.MediaFramework;
using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.VisioForge;
using VisioForge.Types;

namespace VisioForge.VideoCapture
{
    /// <summary>
    /// Slave video capture object.
    /// </summary>
    public sealed partial class VideoCaptureSlave : IDisposable
    {
		/// <summary>
		/// Returns preferred TV format for specified country
		/// </summary>
		/// <param name="country">Country name</param>
		/// <returns>Preferred TV format </returns>
		#if RELEASE
		[MethodImpl(MethodImplOptions.NoInlining)]
		#endif
		public string TVTuner_Countries_GetPreferredFormatForCountry(string country)
		{
			for (int i = 0; i < this.FCountryCodes.Count; i++)
			{
				if (this.FCountryCodes[i].Name == country)
				{
					return this.FCountryCodes[i].AnalogStandard;
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Devices.
		/// </summary>
		#if RELEASE
		[MethodImpl(MethodImplOptions.NoInlining)]
		#endif
		public List<string> TVTuner_Devices()
		{
			try
			{
				return this.FTVTunerDevices;
			}
			catch
			{
				return new List<string>();
			}
		}

		/// <summary>
		/// Modes.
		/// </summary>
		#if RELEASE
		[MethodImpl(MethodImplOptions.NoInlining)]
		#endif
		public List<string> TVTuner_Modes()
		{
			try
			{
				return this.FTVTunerModes;
			}
			catch
			{
				return new List<string>();
			}
		}

		/// <summary>
		/// Reads list of device tuners from the system.
		/// </summary>
		#if RELEASE
		[MethodImpl(MethodImplOptions.NoInlining)]
		#endif
		public void TVTuner_Read()
		{
			try
			{
				this.TVTunerRead_Main();
			}
			catch (Exception exception)
			{
				LogError(Logger, nameof(TVTuner_Read) + ": " + exception.Message);
			}
		}

		/// <summary>
		/// Tune TV Channels
		/// </summary>
		#if RELEASE
		[MethodImpl(MethodImplOptions.NoInlining)]
		#endif
		public void TVTuner_TuneChannels_Start()
		{
			try
			{
				TVTuner_TuneChannels_Start_Main(this);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Stops TV Channels tuning.
		/// </summary>
		#if RELEASE
		[MethodImpl(MethodImplOptions.NoInlining)]
		#endif
		public void TVTuner_TuneChannels_Stop()
		{
			this.FStopTuning = true;
		}

		/// <summary>
		/// Return video format from string representation
		/// </summary>
		/// <param name="format">Video format string</param>
		#if RELEASE
		[MethodImpl(MethodImplOptions.NoInlining)]
		#endif
		public VFTVTunerVideoFormat TVTuner_TVFormat_FromString(string format)
		{
			switch (format)
			{
				case "NTSC_M":
					return VFTVTunerVideoFormat.AS_NTSC_M;
				case "NTSC_M_J":
					return VFTVTunerVideoFormat.AS_NTSC_M_J;
				case "NTSC_433":
					return VFTVTunerVideoFormat.AS_NTSC_433;
				case "PAL_M":
					return VFTVTunerVideoFormat.AS_PAL_M;
				case "PAL_N":
					return VFTVTunerVideoFormat.AS_PAL_N;
				case "PAL_B":
					return VFTVTunerVideoFormat.AS_PAL_B;
				case "PAL_D":
					return VFTVTunerVideoFormat.AS_PAL_D;
				case "PAL_G":
					return VFTVTunerVideoFormat.AS_PAL_G;
				case "PAL_H":
					return VFTVTunerVideoFormat.AS_PAL_H;
				case "SECAM_B":
					return VFTVTunerVideoFormat.AS_SECAM_B;
				case "SECAM_D":
					return VFTVTunerVideoFormat.AS_SECAM_D;
				case "SECAM_G":
					return VFTVTunerVideoFormat.AS_SECAM_G;
				case "SECAM_K":
					return VFTVTunerVideoFormat.AS_SECAM_K;
				case "SECAM_K1":
					return VFTVTunerVideoFormat.AS_SECAM_K1;
				case "SECAM_L":
					return VFTVTunerVideoFormat.AS_SECAM_L;
				case "SECAM_L1":
					return VFTVTunerVideoFormat.AS_SECAM_L1;
			}

			Logger.Error(GetTvFormatError());
			return VFTVTunerVideoFormat.AS_NONE;
		}

		/// <summary>
		/// TVTuner_TVFormats.
		/// </summary>
		#if RELEASE
		[MethodImpl(MethodImplOptions.NoInlining)]
		#endif
		public List<string> TVTuner_TVFormats()
		{
			try
			{
				return this.FTVTunerTVFormats;
			}
			catch
			{
				return new List<string>();
			}
		}

		#if RELEASE
		[MethodImpl(MethodImplOptions.NoInlining)]
		#endif
		private static void TVTuner_TuneChannels_Start_Main(object slaveObject)
		{
			VideoCaptureSlave slave = (VideoCaptureSlave)slaveObject;
			VFTVChannel channel = default(VFTVChannel);

			if (IsStringNullOrEmpty(slave.TVTuner_Name))
			{
				return;
			}

			if (ReadStatus(slave) != VFVideoCaptureStatus.Started)
			{
				Logger.Error(Resources.Resources.You_must_use_Preview_mode_for_this_function);
				return;
			}

			if (slave.Mode != VFVideoCaptureMode.VideoPreview && ReadMode(slave) != VFVideoCaptureMode.AudioPreview)
			{
				Logger.Error(Resources.Resources.You_must_use_Preview_mode_for_this_function);
				return;
			}

			if (slave.dsCaptureBuilder == null)
			{
				return;
			}

			if (slave.dsVidCap == null)
			{
				return;
			}

			slave.FStopTuning = false;
			IAMTVTuner tuner = null;
			object tunerObject;
			if (slave.dsCaptureBuilder.FindInterface(null, null, slave.dsVidCap.dsVideoIn.Filter, typeof(IAMTVTuner).GUID, out tunerObject) == 0)
			{
				tuner = tunerObject as IAMTVTuner;
			}

			if (tuner == null)
			{
				return;
			}

			try
			{
				AMTunerModeType tunerMode;
				tuner.get_Mode(out tunerMode);
				AMTunerSignalStrength signalStrength;
				int frequency;
				int progress = 0;

				if (tunerMode == AMTunerModeType.FMRadio)
				{
					int minChannel;
					int maxChannel;
					tuner.ChannelMinMax(out minChannel, out maxChannel);

					if (maxChannel > 1000)
					{
						for (int fmFrequency = ReadFmStartFrequency(slave); fmFrequency <= slave.TVTuner_FM_Tuning_StopFrequency; fmFrequency += ReadFmTuningStep(slave))
						{
							if (slave.FStopTuning)
							{
								break;
							}

							if (SetTvTunerChannel(tuner, fmFrequency, AMTunerSubChannel.Default, AMTunerSubChannel.Default) != 0)
							{
								Logger.Error(Resources.Resources.Unable_to_tune_FM_channel + fmFrequency);
							}

							tuner.SignalPresent(out signalStrength);
							tuner.get_AudioFrequency(out frequency);

							if (slave.tuneChannelsHandler != null)
							{
								progress = (int)((long)(fmFrequency - ReadFmStartFrequency(slave)) * 100 / (slave.TVTuner_FM_Tuning_StopFrequency - slave.TVTuner_FM_Tuning_StartFrequency));
								if (signalStrength > AMTunerSignalStrength.NoSignal)
								{
									slave.tuneChannelsHandler(slave, new TVTunerTuneChannelsEventArgs(true, fmFrequency, frequency, progress));
								}
								else
								{
									slave.tuneChannelsHandler(slave, new TVTunerTuneChannelsEventArgs(false, fmFrequency, frequency, progress));
								}
							}
						}
					}
					else
					{
						for (int channelNumber = slave.FTVTunerChannelMin; channelNumber <= slave.FTVTunerChannelMax; channelNumber++)
						{
							if (slave.FStopTuning)
							{
								break;
							}

							if (SetTvTunerChannel(tuner, channelNumber, AMTunerSubChannel.Default, AMTunerSubChannel.Default) != 0)
							{
								Logger.Error(string.Concat(GetFmTuneErrorMessage(), channelNumber));
							}

							tuner.SignalPresent(out signalStrength);
							tuner.get_VideoFrequency(out frequency);

							if (slave.tuneChannelsHandler != null)
							{
								progress = (channelNumber - ReadTvChannelMin(slave)) * 100 / (ReadTvChannelMax(slave) - slave.TVTuner_ChannelMin);
								if (signalStrength > AMTunerSignalStrength.NoSignal)
								{
									slave.tuneChannelsHandler(slave, new TVTunerTuneChannelsEventArgs(true, channelNumber, frequency, progress));
								}
								else
								{
									slave.tuneChannelsHandler(slave, new TVTunerTuneChannelsEventArgs(false, channelNumber, frequency, progress));
								}
							}
						}
					}
				}
				else
				{
					for (int channelNumber = slave.TVTuner_ChannelMin; channelNumber <= ReadTvChannelMax(slave); channelNumber++)
					{
						if (slave.FStopTuning)
						{
							break;
						}

						if (SetTvTunerChannel(tuner, channelNumber, AMTunerSubChannel.Default, AMTunerSubChannel.Default) != 0)
						{
							Logger.Error(ConcatObjects(GetTvTuneErrorMessage(), channelNumber));
						}

						tuner.SignalPresent(out signalStrength);

						if (slave.tuneChannelsHandler == null)
						{
							continue;
						}

						progress = (channelNumber - slave.FTVTunerChannelMin) * 100 / (slave.FTVTunerChannelMax - slave.FTVTunerChannelMin);
						channel.Channel = channelNumber;
						channel.Frequency = 0;
						channel.Progress = progress;

						if (signalStrength == AMTunerSignalStrength.SignalPresent)
						{
							channel.SignalPresent = true;
						}
						else
						{
							channel.SignalPresent = false;
						}

						slave.tuneChannelsHandler(slave, new TVTunerTuneChannelsEventArgs(channel.SignalPresent, channelNumber, 0, progress));
					}
				}

				if (slave.tuneChannelsHandler != null)
				{
					slave.tuneChannelsHandler(slave, new TVTunerTuneChannelsEventArgs(false, -1, -1, 100));
				}
			}
			catch
			{
				Logger.Error(Resources.Resources.Unable_to_tune_TV_channels);
			}
		}

		#if RELEASE
		[MethodImpl(MethodImplOptions.NoInlining)]
		#endif
		public void Video_Effects_Clear()
		{
			try
			{
				if (dsVideoEffects != null && GetEffectsInterface(dsVideoEffects) != null)
				{
					ClearEffects(GetEffectsInterface(dsVideoEffects));
				}

				FEffectList.Clear();
			}
			catch (Exception exception)
			{
				if (Debug_Mode)
				{
					LogError(Logger, ConcatTwoStrings(Resources.Resources.E_Video_Effects_Clear, GetExceptionMessage(exception)));
				}
			}
		}

		#if RELEASE
		[MethodImpl(MethodImplOptions.NoInlining)]
		#endif
		private static void DefaultEffect(ref VFVideoEffect eff)
		{
			eff.smp.ID = 0;
			eff.smp.Enabled = false;
			eff.smp.StartTime = 0L;
			eff.smp.StopTime = 0L;
			eff.smp.AmountI = 0;
			eff.smp.MinI = 0;
			eff.smp.MaxI = 0;
			eff.smp.AmountD = 0d;
			eff.smp.ScaleD = 0d;
			eff.smp.TurbulenceI = 0;
			eff.smp.SizeI = 0;
			eff.smp.SeamI = 0;
			eff.smp.FactorI = 0;
			eff.smp.InferenceI = 0;
			eff.smp.StyleI = 0;
			eff.smp.TextLogo.X = 0;
			eff.smp.TextLogo.Y = 0;
			eff.smp.TextLogo.TransparentBg = true;
			eff.smp.TextLogo.FontSize = 32;
			eff.smp.TextLogo.FontItalic = false;
			eff.smp.TextLogo.FontBold = false;
			eff.smp.TextLogo.FontUnderline = false;
			eff.smp.TextLogo.FontStrikeout = false;
			eff.smp.TextLogo.FontColor = 0;
			eff.smp.TextLogo.BGColor = 0;
			eff.smp.TextLogo.RightToLeft = false;
			eff.smp.TextLogo.Vertical = false;
			eff.smp.TextLogo.Align = 0;
			eff.smp.TextLogo.DrawQuality = 0;
			eff.smp.TextLogo.Antialiasing = 0;
			eff.smp.TextLogo.RectWidth = 0;
			eff.smp.TextLogo.RectHeight = 0;
			eff.smp.TextLogo.RotationMode = 0;
			eff.smp.TextLogo.FlipMode = 0;
			eff.smp.TextLogo.Transp = 255;
			eff.smp.TextLogo.Gradient = false;
			eff.smp.TextLogo.GradientMode = 0;
			eff.smp.TextLogo.GradientColor1 = 0;
			eff.smp.TextLogo.GradientColor2 = 0;
			eff.smp.TextLogo.BorderMode = 0;
			eff.smp.TextLogo.InnerBorderColor = 0;
			eff.smp.TextLogo.InnerBorderSize = 1;
			eff.smp.TextLogo.OuterBorderColor = 0;
			eff.smp.TextLogo.OuterBorderSize = 1;
			eff.smp.TextLogo.BGShape = false;
			eff.smp.TextLogo.BGShapeType = 0;
			eff.smp.TextLogo.BGShapeX = 0;
			eff.smp.TextLogo.BGShapeY = 0;
			eff.smp.TextLogo.BGShapeWidth = 0;
			eff.smp.TextLogo.BGShapeHeight = 0;
			eff.smp.TextLogo.BGShapeColor = 0;
			eff.smp.TextLogo.Text = "";
			eff.smp.TextLogo.FontName = "";
		}
	}
}
