/*
 * Builds individual DirectShow graph stages for a capture session: an ACM PCM file output,
 * crop/resize and rotate filters, an audio sample grabber with a VU meter, and a BDA tuner source.
 * The fields dsVideoOutputPin and dsAudioOutputPin act as a cursor shared by the stages. Each
 * stage connects its input to the current pin, releases that pin and stores its own output pin in
 * the field, so the next stage chains after it. Resize and rotate also update VideoInWidth and
 * VideoInHeight so later stages see the new frame size. AddAudioVUMeter reads its format from the
 * audio grabber, and AddBDASource sets both pins in the first place.
 */
using DirectShowLib;

using VisioForge.MediaFramework;
using VisioForge.MediaFramework.BDA;
using VisioForge.MediaFramework.Classes;
// ReSharper disable once CheckNamespace

using System;
using VisioForge.MediaFramework.DS;

using VisioForge.Types;

namespace VisioForge.VideoCapture
{
    /// <summary>
    /// Class for handling video capture devices. This is the main class in your applications.
    /// Allows you to capture video and audio from all DirectShow devices including Webcams, DV/HDV camcorders, TV-tuners and consumer devices etc.
    /// </summary>
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        /// <summary>
        /// Replaces any previous ACM encoder with a new one configured from the Audio_Codec
        /// settings and Output_Filename, and builds it in dsSharedCaptureGraph rather than
        /// dsFilterGraph.
        /// </summary>
        private void AddPCMOutput()
        {
            // Errors while tearing down the old encoder are ignored, so a new one is still
            // created.
            try
            {
                if (dsACMEnc != null)
                {
                    ClearAcmEncoder(dsACMEnc);
                    DisposeBaseFilter(dsACMEnc);
                    dsACMEnc = null;
                }
            }
            catch
            {
            }

            dsACMEnc = new DSACMEncoder();
            SetAcmBitsPerSecond(dsACMEnc, Audio_Codec_BPS);
            dsACMEnc.Channels = Audio_Codec_Channels;
            dsACMEnc.SampleRate = Audio_Codec_SampleRate;
            dsACMEnc.EncoderName = Audio_Codec_Name;
            SetAcmFileName(dsACMEnc, Output_Filename);
            // The encoder is told to add its own file writer.
            dsACMEnc.AddFileWriter = true;

            if (InitAcmEncoder(dsACMEnc, dsSharedCaptureGraph))
            {
                // After connecting, the audio pin is released and cleared instead of being
                // replaced with an encoder output, so no later stage can attach to the audio path;
                // if InitAcmEncoder returns false, dsAudioOutputPin is left untouched.
                dsACMEnc.ConnectIn(dsSharedCaptureGraph, dsAudioOutputPin);

                ReleaseComObject(dsAudioOutputPin);
                dsAudioOutputPin = null;

                dsACMEnc.Build(dsSharedCaptureGraph);
            }
        }

        /// <summary>
        /// Inserts a crop/resize filter after the current video pin, then, only when there is no
        /// renderer and no rotation, adds a further filter whose name and CLSID come from
        /// SettingsResolver.FeatureFlags.
        /// </summary>
        private void AddResize()
        {
            dsResize = new DSResize();
            if (dsResize.Init(dsFilterGraph))
            {
                ConnectPipFilterIn(dsResize, dsFilterGraph, dsVideoOutputPin);
                // The old pin is released before the field is reused for the filter's output pin.
                DSHelper.ReleaseCOM(dsVideoOutputPin);

                dsVideoOutputPin = null;
                dsResize.GetOut(out dsVideoOutputPin);

                if (InitResizeInterface(dsResize))
                {
                    dsResize.CropBottom = Video_Crop_Bottom;
                    dsResize.CropLeft = Video_Crop_Left;
                    dsResize.CropRight = Video_Crop_Right;
                    dsResize.CropTop = Video_Crop_Top;

                    dsResize.Width = Video_Resize_NewWidth;
                    dsResize.Height = Video_Resize_NewHeight;

                    dsResize.LetterBox = Video_Resize_LetterBox;
                    SetResizeMode(dsResize, Video_Resize_Mode);

                    // The source size is the pre-resize VideoInWidth/VideoInHeight, so it must be
                    // set before those fields are updated below.
                    dsResize.SrcWidth = VideoInWidth;
                    dsResize.SrcHeight = VideoInHeight;

                    dsResize.Update();

                    // Frame size tracking: any mode other than NearestNeighbor takes the target
                    // size, e.g. 640x480 resized to 320x240 gives 320x240; NearestNeighbor only
                    // subtracts the crop, e.g. 640x480 with left 10, right 10, top 0 and bottom 20
                    // gives 620x460.
                    if (Video_Resize_Mode != VFResizeMode.NearestNeighbor)
                    {
                        VideoInWidth = Video_Resize_NewWidth;
                        VideoInHeight = Video_Resize_NewHeight;
                    }
                    else
                    {
                        VideoInWidth = VideoInWidth - Video_Crop_Right - Video_Crop_Left;
                        VideoInHeight = VideoInHeight - Video_Crop_Top - Video_Crop_Bottom;
                    }
                }
            }

            // Stops here when a renderer is set or the rotation is not Angle0.
            if (Video_Renderer != VFVideoRenderer.None || Video_Rotation != VFRotateMode.Angle0)
            {
                return;
            }

            // Any previous instance of this filter is cleared and disposed first; failures there
            // are ignored.
            try
            {
                if (dsResizeDec != null)
                {
                    dsResizeDec.Clear();
                    DisposeBaseFilter(dsResizeDec);
                    dsResizeDec = null;
                }
            }
            catch
            {
            }

            dsResizeDec = new DSBaseFilter();
            SetSimpleBaseFilterName(dsResizeDec, SettingsResolver.FeatureFlags.GetString(9146));

            if (InitResizeClsid(dsResizeDec, dsFilterGraph, new Guid(SettingsResolver.FeatureFlags.GetString(9184))))
            {
                ConnectPipFilterIn(dsResizeDec, dsFilterGraph, dsVideoOutputPin);
                ReleaseComObject(dsVideoOutputPin);
                dsVideoOutputPin = null;

                dsResizeDec.GetOut(out dsVideoOutputPin);
            }
        }

        /// <summary>
        /// Uses a second DSResize in DirectX filter mode to apply Video_Rotation, chaining after
        /// the current video pin in the same way as AddResize.
        /// </summary>
        private void AddRotate()
        {
            dsRotate = new DSResize();
            SetResizeFilterMode(dsRotate, VFResizeFilterMode.DirectX);
            if (dsRotate.Init(dsFilterGraph))
            {
                ConnectPipFilterIn(dsRotate, dsFilterGraph, dsVideoOutputPin);
                DSHelper.ReleaseCOM(dsVideoOutputPin);
                dsVideoOutputPin = null;

                dsRotate.GetOut(out dsVideoOutputPin);

                if (InitResizeInterface(dsRotate))
                {
                    dsRotate.RotateMode = Video_Rotation;
                    dsRotate.Update();

                    // Quarter turns swap the dimensions, e.g. 640x480 at Angle90 becomes 480x640;
                    // other modes keep the size.
                    if (Video_Rotation == VFRotateMode.Angle90 || Video_Rotation == VFRotateMode.Angle270)
                    {
                        int tmp = VideoInHeight;
                        VideoInHeight = VideoInWidth;
                        VideoInWidth = tmp;
                    }
                }
            }

            // Unlike AddResize, only the renderer decides here whether the extra filter is added,
            // using its own name and CLSID from FeatureFlags.
            if (Video_Renderer != VFVideoRenderer.None)
            {
                return;
            }

            try
            {
                if (dsResizeDec != null)
                {
                    dsResizeDec.Clear();
                    DisposeBaseFilter(dsResizeDec);
                    dsResizeDec = null;
                }
            }
            catch
            {
            }

            dsResizeDec = new DSBaseFilter();
            SetSimpleBaseFilterName(dsResizeDec, SettingsResolver.FeatureFlags.GetString(9260));

            if (InitResizeClsid(dsResizeDec, dsFilterGraph, new Guid(SettingsResolver.FeatureFlags.GetString(9298))))
            {
                // Connected with ConnectIn directly, not through ConnectPipFilterIn as in
                // AddResize.
                dsResizeDec.ConnectIn(dsFilterGraph, dsVideoOutputPin);
                ReleaseComObject(dsVideoOutputPin);
                dsVideoOutputPin = null;

                dsResizeDec.GetOut(out dsVideoOutputPin);
            }
        }

        /// <summary>
        /// Inserts a PCM sample grabber into the audio path that buffers samples continuously and
        /// raises AudioFrameCB, continuing the chain from its output pin.
        /// </summary>
        private void AddAudioSampleGrabber()
        {
            dsAudioSampleGrabberMain = new DSSampleGrabber();
            InitSampleGrabber(dsAudioSampleGrabberMain, dsFilterGraph);
            if (InitSampleGrabberInterface(dsAudioSampleGrabberMain))
            {
                dsAudioSampleGrabberMain.GrabberMediaType = VFSampleGrabberMediaType.PCM;
                dsAudioSampleGrabberMain.OneShot = false;
                dsAudioSampleGrabberMain.BufferSamples = true;

                SetGrabberMediaType(dsAudioSampleGrabberMain);

                // Unsubscribing first keeps the handler attached only once, even if this method
                // runs again.
                dsAudioSampleGrabberMain.OnBufferCB -= AudioFrameCB;
                dsAudioSampleGrabberMain.OnBufferCB += AudioFrameCB;

                SetGrabberMethodToCall(dsAudioSampleGrabberMain, 1);
                SetGrabberMediaTypeFilled(dsAudioSampleGrabberMain, false);

                // A result of 0 means connected; on any other result the error is logged and
                // dsAudioOutputPin keeps the upstream pin, so later stages attach without the
                // grabber.
                if (ConnectPipFilterIn(dsAudioSampleGrabberMain, dsFilterGraph, dsAudioOutputPin) == 0)
                {
                    ReleaseComObject(dsAudioOutputPin);
                    dsAudioOutputPin = null;
                    dsAudioSampleGrabberMain.GetOut(out dsAudioOutputPin);
                }
                else
                {
                    Logger.Error(Resources.Resources.Unable_to_connect_audio_sample_grabber);
                }

                // Runs on both branches; AddAudioVUMeter later reads the grabber's SampleRate,
                // Channels, BitsPerSample and BlockAlign.
                ApplyGrabberParameters(dsAudioSampleGrabberMain);
                dsAudioSampleGrabberMain.FillMediaType();
            }
        }

        /// <summary>
        /// Creates the VU meter once and reuses it, copying the audio format from the main sample
        /// grabber, so AddAudioSampleGrabber must have run first; any exception is swallowed and
        /// the meter is then not started.
        /// </summary>
        private void AddAudioVUMeter()
        {
            try
            {
                if (dsVUMeter == null)
                {
                    dsVUMeter = new VUMeter();
                }

                dsVUMeter.SampleRate = dsAudioSampleGrabberMain.SampleRate;
                dsVUMeter.Channels = dsAudioSampleGrabberMain.Channels;
                SetVuMeterBytesPerSecond(dsVUMeter, GetGrabberBytesPerSecond(dsAudioSampleGrabberMain));
                dsVUMeter.BitsPerSample = dsAudioSampleGrabberMain.BitsPerSample;
                dsVUMeter.BlockAlign = dsAudioSampleGrabberMain.BlockAlign;

                // Removing before adding keeps a reused meter from raising the handler twice.
                dsVUMeter.OnAudioVUMeter -= audioVuMeterHandler;
                dsVUMeter.OnAudioVUMeter += audioVuMeterHandler;

                dsVUMeter.Start();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Creates the BDA tuner source from the BDA_, Output_ and MPEG decoder settings, adds it
        /// to dsFilterGraph and takes its video and audio pins as the starting points for the
        /// chains.
        /// </summary>
        private void AddBDASource()
        {
            dsBDASource = new DSBDASource();
            dsBDASource.Name = BDA_Source_Name;
            dsBDASource.DebugDir = Debug_Dir;
            SetBdaDebugMode(dsBDASource, Debug_Mode);
            // The capture-mode flag is true only for TimeShiftPreview, and DirectStreamMPEG only
            // for the DIRECT_SHOW_TS_MPEG output format.
            SetBdaVideoCaptureMode(dsBDASource, Mode == VFVideoCaptureMode.TimeShiftPreview);
            dsBDASource.DirectStreamMPEG = Output_Format == VFVideoCaptureOutputFormat.DIRECT_SHOW_TS_MPEG;
            dsBDASource.Filename = Output_Filename;
            dsBDASource.MPEGAudioDecoder = MPEG_Audio_Decoder;
            dsBDASource.MPEGVideoDecoder = MPEG_Video_Decoder;
            dsBDASource.TuningParameters = BDA_TuningParameters;
            dsBDASource.SourceType = BDA_SourceType;
            // Audio is requested when it is either played or recorded.
            SetBdaPlayAudio(dsBDASource, Audio_PlayAudio || Audio_RecordAudio);
            dsBDASource.Receiver_Name = BDA_Receiver_Name;

            // init in filtergraph
            dsBDASource.Init(dsFilterGraph);
            if (Debug_Mode)
            {
                Logger.Debug(Resources.Resources.Initiating_BDA_device____Done);
            }

            // The helpers return objects cast to IPin; the cast throws if a returned object is not
            // a pin.
            dsVideoOutputPin = (IPin) GetBdaVideoOutputPin(dsBDASource);
            dsAudioOutputPin = (IPin) GetBdaAudioOutputPin(dsBDASource);

            // Source parameters are applied only after the source is in the graph and its pins
            // have been read.
            BDA_SetParameters();
        }
    }
}
