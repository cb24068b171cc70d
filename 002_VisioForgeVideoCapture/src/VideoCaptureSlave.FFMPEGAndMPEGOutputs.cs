/*
 * Builds the file-writing branches of a shared DirectShow capture graph for three encoder kinds
 * (FFmpeg, SBE and MS MPEG), and logs graph events in debug mode. Each video method disposes any
 * earlier encoder of its kind, creates and configures a new one, initializes it on the shared
 * graph and hands it the pending video output pin on input 1. The audio methods hand the pending
 * audio output pin to input 2 of the encoder the video method created, so video must be added
 * first. Each handed-over pin is released and its field set to null, so a pin is used only once.
 * For SBE and MS MPEG, the graph is built by the video method when Audio_RecordAudio is false and
 * otherwise by the audio method, so building happens after the last pin is connected.
 */
namespace VisioForge.VideoCapture
{
    using global::DirectShowLib;
    using global::DirectShowLib.DMO;
    using global::DirectShowLib.SBE;
    using NLog;
    using System;
    using System.IO;
    using System.Runtime.CompilerServices;
    using VisioForge.MediaFramework;
    using VisioForge.MediaFramework.Classes;
    using VisioForge.MediaFramework.DS;
    using VisioForge.Types;

    public sealed partial class VideoCaptureSlave : IDisposable
    {
        /// <summary>
        /// Graph event callback that only logs, and only when Debug_Mode is on.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FEventWorker_OnDSEventCode(object sender, DSEventCodeEventArgs e)
        {
            string msgName;
            if (this.Debug_Mode)
            {
                // Codes other than 0x10000 are shown by their EventCode enum name; that one value
                // gets a fixed label instead.
                if (e.EventCode != 0x10000)
                {
                    msgName = ((EventCode) e.EventCode).ToString();
                }
                else
                {
                    msgName = "Execution complete";
                }
                Logger.Debug(DSProperties.ID("Event: ") + msgName + DSProperties.ID(" P1: ") + e.Param1);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddFFMPEGAudio()
        {
            // Audio goes to input 2 of the FFmpeg encoder, which AddFFMPEGVideo must already have
            // created.
            this.dsFFMPEG.Pin_Connect(this.dsSharedCaptureGraph, 2, this.dsAudioOutputPin);
            DSHelper.PinDisconnectAndRelease(this.dsAudioOutputPin);
            this.dsAudioOutputPin = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddFFMPEGVideo(string filename)
        {
            // The previous encoder is cleared and disposed first so that two FFmpeg encoders never
            // sit in the shared graph at once.
            if (this.dsFFMPEG != null)
            {
                ClearFfmpegEncoder(this.dsFFMPEG);
                this.dsFFMPEG.Dispose();
                this.dsFFMPEG = null;
            }
            // Every FFMPEG_* setting is copied into the encoder here, so changes made after this
            // call don't reach the current recording.
            this.dsFFMPEG = new DSFFMPEGEncoder {
                FileName = filename,
                OutputFormat = this.FFMPEG_OutputFormat,
                Audio_RecordAudio = this.Audio_RecordAudio,
                VideoBitrate = this.FFMPEG_VideoBitrate,
                VideoMaxRate = this.FFMPEG_VideoMaxBitrate,
                VideoMinRate = this.FFMPEG_VideoMinBitrate,
                VideoWidth = this.FFMPEG_VideoWidth,
                VideoHeight = this.FFMPEG_VideoHeight,
                AudioBitrate = this.FFMPEG_AudioBitrate,
                AudioChannels = this.FFMPEG_AudioChannels,
                AudioSampleRate = this.FFMPEG_AudioSampleRate,
                AspectRatioH = this.FFMPEG_AspectRatioH,
                AspectRatioW = this.FFMPEG_AspectRatioW,
                Interlace = this.FFMPEG_Interlace,
                TVSystem = this.FFMPEG_TVSystem,
                VideoBufferSize = this.FFMPEG_VideoBufferSize
            };
            // If Init fails, nothing is connected and dsVideoOutputPin keeps its pin.
            if (this.dsFFMPEG.Init(this.dsSharedCaptureGraph))
            {
                this.dsFFMPEG.InitIntf();
                this.dsFFMPEG.ConnectInX(this.dsSharedCaptureGraph, 1, this.dsVideoOutputPin);
                DSHelper.ReleaseCOM(this.dsVideoOutputPin);
                this.dsVideoOutputPin = null;
                // Update runs only after the video pin is connected.
                this.dsFFMPEG.Update();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddSBESource()
        {
            // An earlier playback source is stopped before being replaced.
            if (this.dsSBESource != null)
            {
                this.dsSBESource.Stop();
                this.dsSBESource = null;
            }
            this.dsSBESource = new DSSBESource {
                VideoRenderer = this.Video_Renderer
            };
            // The source reads a .grf file next to the output with the same base name, e.g.
            // C:\rec\clip.dvr-ms gives C:\rec\clip.grf.
            string filename = Path.Combine(Path.GetDirectoryName(this.Output_Filename), string.Format("{0}.grf", Path.GetFileNameWithoutExtension(this.Output_Filename)));
            int hr = this.dsSBESource.Init(filename, null, this.dsSBEEncoder.RegKeyName, this.SBE_Player_Screen_Handle, this.SBE_Player_Screen_Width, this.SBE_Player_Screen_Height);
            // Playback starts only when Init returns 0; any other result is only logged.
            if (hr == 0)
            {
                this.dsSBESource.Play(true);
            }
            else
            {
                Logger.Error(DSProperties.ID("Video source build failed."));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddSBEAudio()
        {
            // Connects audio, then builds the encoder and starts playback, because with audio on
            // AddSBEVideo leaves both steps to this method.
            this.dsSBEEncoder.Pin_Connect(this.dsSharedCaptureGraph, 2, this.dsAudioOutputPin);
            DSHelper.ReleaseCOM(this.dsAudioOutputPin);
            this.dsAudioOutputPin = null;
            this.dsSBEEncoder.Build(this.dsSharedCaptureGraph);
            this.AddSBESource();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddSBEVideo()
        {
            if (this.dsSBEEncoder != null)
            {
                this.dsSBEEncoder.Stop();
                this.dsSBEEncoder.Dispose();
                this.dsSBEEncoder = null;
            }
            this.dsSBEEncoder = new DSSBEEncoder {
                FileName = this.Output_Filename,
                AudioEnabled = this.Audio_RecordAudio,
                AudioSBEEnabled = false,
                VideoSBEFormat = VFSBEOutputFormat.MPEG2
            };
            // Video_Codec itself is overwritten, so afterwards it reports the SBE codec and not
            // the user's earlier choice.
            this.Video_Codec = DSProperties.ID("SBE MPEG-2");
            this.dsSBEEncoder.VideoCodec = this.Video_Codec;
            if (this.Audio_RecordAudio)
            {
                this.dsSBEEncoder.AudioCodec = this.Audio_Codec_Name;
            }
            if (this.dsSBEEncoder.Init(this.dsSharedCaptureGraph))
            {
                this.dsSBEEncoder.InitIntf();
                // A failed connection is only logged, and the method goes on to release the pin
                // and possibly build.
                if (ConnectSbeVideoInput(this.dsSBEEncoder, this.dsSharedCaptureGraph, this.dsVideoOutputPin) != 0)
                {
                    Logger.Error(DSProperties.ID("Video encoder build failed.") + " !!!!");
                }
                DSHelper.PinDisconnectAndRelease(this.dsVideoOutputPin);
                this.dsVideoOutputPin = null;
            }
            else
            {
                Logger.Error(DSProperties.ID("Video encoder build failed."));
                DSHelper.ReleaseCOM(this.dsVideoOutputPin);
                this.dsVideoOutputPin = null;
                // On Init failure the pin is released and the method returns without building or
                // starting a source.
                return;
            }
            // Without audio nothing else will be connected, so the encoder is built and playback
            // started here.
            if (!this.Audio_RecordAudio)
            {
                this.dsSBEEncoder.Build(this.dsSharedCaptureGraph);
                this.AddSBESource();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddMSMPEGAudio()
        {
            // Needs the encoder made by AddMSMPEGVideo; Build follows the audio connection because
            // with audio on the video method skips it.
            this.dsMSMPEG.Pin_Connect(this.dsSharedCaptureGraph, 2, this.dsAudioOutputPin);
            DSHelper.PinDisconnectAndRelease(this.dsAudioOutputPin);
            this.dsAudioOutputPin = null;
            this.dsMSMPEG.Build(this.dsSharedCaptureGraph);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddMSMPEGVideo()
        {
            // Errors while tearing down the old encoder are swallowed so a new one can still be
            // created.
            try
            {
                if (this.dsMSMPEG != null)
                {
                    ClearMsMpegEncoder(this.dsMSMPEG);
                    this.dsMSMPEG.Dispose();
                    this.dsMSMPEG = null;
                }
            }
            catch
            {
            }
            this.dsMSMPEG = new DSMSMPEGEncoder {
                FileName = this.Output_Filename
            };
            if (this.dsMSMPEG.Init(this.dsSharedCaptureGraph))
            {
                this.dsMSMPEG.Pin_Connect(this.dsSharedCaptureGraph, 1, this.dsVideoOutputPin);
                DSHelper.ReleaseCOM(this.dsVideoOutputPin);
                this.dsVideoOutputPin = null;
                // With audio on, Build is left to AddMSMPEGAudio after the audio pin is connected.
                if (!this.Audio_RecordAudio)
                {
                    this.dsMSMPEG.Build(this.dsSharedCaptureGraph);
                }
            }
        }
    }
}
