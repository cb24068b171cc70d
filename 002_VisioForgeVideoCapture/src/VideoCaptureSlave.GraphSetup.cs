/*
 * Builds and wires parts of a DirectShow filter graph for a capture session. It sends the video
 * output to a main screen renderer and to any extra screens, chooses the audio pin that feeds the
 * audio renderer, and copies session settings onto a capture source. It also asks the system
 * filter mapper for filters that match fixed media-type sets, and reads a device's crossbar
 * routing into lists through a temporary graph. The graph methods read and write shared fields
 * such as dsFilterGraph, dsAudioOutputPin and the tee filters, so those fields must already be
 * built before these methods run.
 */
namespace VisioForge.VideoCapture
{
    using System;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	using System.Drawing;
	using System.IO;

	using DirectShowLib;

    using VisioForge.MediaFramework;
	using VisioForge.MediaFramework.Classes;
	using VisioForge.MediaFramework.DS;
	using VisioForge.Types;
	using VisioForge.VideoCapture.Resources;

	using ComTypes = System.Runtime.InteropServices.ComTypes;

    /// <summary>
    /// The videocapture slave.
    /// </summary>
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        #region Methods

        /// <summary>
        /// The configure multiscreen.
        /// </summary>
        /// <param name="videoOut">
        /// The video out.
        /// </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConfigureMultiscreen(IPin videoOut)
        {
            // The pin variables are reused for every connection. Each pair is released right after
            // its Connect call, so the next GetInPin and GetOutPin calls start from fresh
            // references.
            int hr;
            IPin outPin = null;
            IPin inPin = null;

            // The infinite tee is created on every call and stored in a field, so it replaces any
            // tee left by an earlier call.
            this.dsScreenInfTee = new DSInfTee { Name = "Video screen Inf Tee" };

            // If the tee cannot be added to the graph, no screen is wired at all, not even the
            // main one.
            if (!InitInfTee(this.dsScreenInfTee, this.dsFilterGraph))
            {
                return;
            }

            // A failed connection is only logged. The method goes on and still tries to connect
            // the tee outputs to the renderers.
            hr = ConnectInfTeeIn(this.dsScreenInfTee, this.dsFilterGraph, videoOut);

            if (hr != 0)
            {
                Logger.Error(Resources.Resources.Can_t_connect_video_renderer_Inf_Tee_to_output_video_pin);
            }

            // reference for filters
            this.dsScreenInfTee.GetOutPin(1, out outPin);
            // Tee output 1 is reserved for the main screen. The extra screens start at output 2.
            this.dsMainScreen.GetInPin(1, out inPin);

            // The graph's Connect can insert intermediate filters between the two pins when their
            // media types do not match directly.
            hr = this.dsFilterGraph.Connect(outPin, inPin);

            if (hr != 0)
            {
                Logger.Error(GetMainRendererConnectError());
            }

            // After Connect the graph holds the link itself, so these local pin references can be
            // released.
            DSHelper.ReleaseCOM(inPin);
            ReleaseComObject(outPin);

            // Each extra screen gets the same deinterlace settings, input size and renderer type
            // as the main output before its renderer is created.
            for (byte i = 0; i < this.FScreens.Count; i++)
            {
                DSScreen screen = this.FScreens[i];
                screen.DeinterlaceMode = this.Video_Renderer_Deinterlace_Mode;
                screen.DeinterlaceUseDefault = this.Video_Renderer_Deinterlace_UseDefault;

                // The width and height are set before InitScreenRenderer, so the renderer is
                // created for the capture frame size.
                SetScreenVideoInWidth(screen, this.VideoInWidth);
                SetScreenVideoInHeight(screen, this.VideoInHeight);
                screen.Renderer = this.Video_Renderer;

                // The renderer filter must be in the graph here, or the GetInPin call below has no
                // pin to return.
                InitScreenRenderer(screen, this.dsFilterGraph, 0);

                screen.GetInPin(1, out inPin);
                // Screen i uses tee output i + 2. For example, the first extra screen (i = 0)
                // takes output 2, and the third (i = 2) takes output 4.
                this.dsScreenInfTee.GetOutPin((byte)(i + 2), out outPin);

                hr = this.dsFilterGraph.Connect(outPin, inPin);
                if (hr != 0)
                {
                    Logger.Error(string.Concat(GetAdditionalRendererConnectError(), i, Resources.Resources.to_Inf_Tee));
                }

                DSHelper.ReleaseCOM(inPin);
                ReleaseComObject(outPin);

                // The renderer is updated only after its input is connected, so it works with the
                // negotiated video format.
                screen.UpdateRenderer(this.dsFilterGraph);
            }
        }

        /// <summary>
        /// The connect audio renderer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConnectAudioRenderer()
        {
            // The smart tee takes priority. When it exists, its output 2 feeds the renderer and
            // the infinite tee is ignored. When neither tee exists, the pin left in
            // dsAudioOutputPin from earlier is used unchanged.
            if (dsAudioSmartTee != null)
            {
                // The old pin reference is released before the field is overwritten, so the
                // earlier COM reference is not left held.
                DSHelper.ReleaseCOM(dsAudioOutputPin);

                dsAudioOutputPin = null;
                this.dsAudioSmartTee.GetOutPin(2, out dsAudioOutputPin);
            }
            else if (dsAudioInfTee != null) // direct connect to audio renderer
            {
                DSHelper.ReleaseCOM(dsAudioOutputPin);

                dsAudioOutputPin = null;

                // When PinsCount reports more than 3, for example 4, output 3 is used. With 3 or
                // fewer, output 2 is used, which leaves the lower outputs for other branches.
                if (dsAudioInfTee.PinsCount() > 3)
                {
                    dsAudioInfTee.GetOutPin(3, out dsAudioOutputPin);
                }
                else
                {
                    dsAudioInfTee.GetOutPin(2, out dsAudioOutputPin);
                }
            }

            // This connects whichever pin the branches above chose to the audio renderer input in
            // the main graph.
            dsAudioOut.ConnectIn(this.dsFilterGraph, this.dsAudioOutputPin);
        }

        /// <summary>
        /// The fill special filters.
        /// </summary>
        /// <param name="filtersType">
        /// The filters type.
        /// </param>
        /// <param name="filters">
        /// The filters list.
        /// </param>
        /// <param name="filterNames">
        /// The filter names.
        /// </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void FillSpecialFilters(VFSpecialFilterType filtersType, List<string> filters, ref List<string> filterNames)
        {
            // The mapper reads the type arrays as major type and subtype pairs. The input array
            // has room for up to 10 pairs and the output array for up to 3. Next fills one moniker
            // slot per call, and the zero pointer means the fetched count is not returned.
            ComTypes.IEnumMoniker enumMoniker = null;
            Guid[] guidIn = new Guid[20];
            Guid[] guidOut = new Guid[6];
            IntPtr pointer = IntPtr.Zero;
            ComTypes.IMoniker[] monikers = new ComTypes.IMoniker[1];

            // The list is cleared first, so a filter type with no switch case returns an empty
            // list. In that case enumMoniker stays null and the loop below is skipped.
            filterNames.Clear();
            // A new system filter mapper is created on each call and released at the end.
            IFilterMapper2 mapper2 = (IFilterMapper2)new FilterMapper2();

            switch (filtersType)
            {
                case VFSpecialFilterType.MPEG2_Video_Decoders:
                    guidIn[0] = MediaType.Video;
                    guidIn[1] = MediaSubType.MPEG1Payload;
                    guidIn[2] = MediaType.Video;
                    guidIn[3] = MediaSubType.Mpeg2Video;
                    guidIn[4] = MediaType.Video;
                    guidIn[5] = MediaSubType.MPEG1Video;

                    guidOut[0] = MediaType.Stream;
                    guidOut[1] = MediaSubType.Mpeg2Transport;
                    guidOut[2] = MediaType.Stream;
                    guidOut[3] = MediaSubType.Mpeg2Program;

                    // Each call passes a minimum merit of DoNotUse, so filters of every merit
                    // level are included. The pair counts tell the mapper how many array entries
                    // to read. Here 3 means the first 6 input entries and 2 means the first 4
                    // output entries.
                    mapper2.EnumMatchingFilters(out enumMoniker, 0, true, Merit.DoNotUse,
                                            true, 3, guidIn, null, Guid.Empty,
                                            false, true, 2, guidOut, null, Guid.Empty);

                    break;

                case VFSpecialFilterType.MPEG_Audio_Decoders:
                    guidIn[0] = MediaType.Stream;
                    guidIn[1] = MediaSubType.Mpeg2Transport;
                    guidIn[2] = MediaType.Stream;
                    guidIn[3] = MediaSubType.Mpeg2Program;

                    guidOut[0] = MediaType.Video;
                    guidOut[1] = MediaSubType.MPEG1Payload;
                    guidOut[2] = MediaType.Video;
                    guidOut[3] = MediaSubType.Mpeg2Video;
                    guidOut[4] = MediaType.Video;
                    guidOut[5] = MediaSubType.MPEG1Video;

                    // Only the two stream input pairs limit this search. No output types are
                    // passed, so any output is accepted.
                    mapper2.EnumMatchingFilters(out enumMoniker, 0, true, Merit.DoNotUse,
                                           true, 2, guidIn, null, Guid.Empty,
                                           false, true, 0, null, null, Guid.Empty);

                    break;

                case VFSpecialFilterType.DV_Decoders:
                    guidIn[0] = MediaType.Video;
                    guidIn[1] = MediaSubType.MPEG1Payload;
                    guidIn[2] = MediaType.Video;
                    guidIn[3] = DirectShowLib.MediaSubType.Mpeg2Video;
                    guidIn[4] = MediaType.Video;
                    guidIn[5] = DirectShowLib.MediaSubType.MPEG1Video;

                    guidOut[0] = MediaType.Video;
                    guidOut[1] = Guid.Empty;

                    // The output pair has a video major type and an empty subtype, so any video
                    // subtype is accepted on the output side.
                    mapper2.EnumMatchingFilters(out enumMoniker, 0, true, Merit.DoNotUse,
                                            true, 3, guidIn, null, Guid.Empty,
                                            false, true, 1, guidOut, null, Guid.Empty);

                    break;

                case VFSpecialFilterType.Audio_Decoders:
                    guidIn[0] = MediaType.Audio;
                    guidIn[1] = MediaSubType.DolbyAC3;
                    guidIn[2] = MediaType.Audio;
                    guidIn[3] = MediaSubType.MPEG1AudioPayload;
                    guidIn[4] = MediaType.Audio;
                    guidIn[5] = MediaSubType.MPEG1Audio;
                    guidIn[6] = MediaType.Audio;
                    guidIn[7] = DirectShowLib.MediaSubType.Mpeg2Audio;
                    guidIn[8] = MediaType.Audio;
                    guidIn[9] = MediaSubType.MPEG1Packet;
                    guidIn[10] = MediaType.Audio;
                    guidIn[11] = MediaSubType.MPEG1Payload;
                    guidIn[12] = MediaType.Audio;
                    guidIn[13] = new Guid("133e83a9-9796-44fd-ada7-d647b886d104");
                    guidIn[14] = new Guid("e06d802c-db46-11cf-b4d1-00805f6cbbea");
                    guidIn[15] = MediaSubType.DolbyAC3;
                    guidIn[16] = new Guid("e06d802b-db46-11cf-b4d1-00805f6cbbea");
                    guidIn[17] = new Guid("e06d802d-db46-11cf-b4d1-00805f6cbbea");
                    guidIn[18] = new Guid("e06d8036-db46-11cf-b4d1-00805f6cbbea");
                    guidIn[19] = MediaSubType.Mpeg2Audio;

                    guidOut[0] = MediaType.Audio;
                    guidOut[1] = MediaSubType.PCM;

                    // A count of 10 makes the mapper read all 20 input entries as ten pairs. The
                    // single output pair requires PCM audio.
                    mapper2.EnumMatchingFilters(out enumMoniker, 0, true, Merit.DoNotUse,
                                            true, 10, guidIn, null, Guid.Empty,
                                            false, true, 1, guidOut, null, Guid.Empty);

                    break;

                case VFSpecialFilterType.WMASF_Audio_Decoders:
                    guidOut[0] = MediaType.Stream;
                    guidOut[1] = Guid.Empty;

                    // No input types are passed, so filters match on their output alone: any
                    // stream-type output, with an empty subtype.
                    mapper2.EnumMatchingFilters(out enumMoniker, 0, true, Merit.DoNotUse,
                                            true, 0, null, null, Guid.Empty,
                                            false, true, 1, guidOut, null, Guid.Empty);
                    break;

                case VFSpecialFilterType.WAV_Audio_Decoders:
                    guidIn[0] = MediaType.Audio;
                    guidIn[1] = MediaSubType.PCM;

                    guidOut[0] = MediaType.Audio;
                    guidOut[1] = Guid.Empty;

                    // One PCM audio input pair and one audio output pair with any subtype.
                    mapper2.EnumMatchingFilters(out enumMoniker, 0, true, Merit.DoNotUse,
                                            true, 1, guidIn, null, Guid.Empty,
                                            false, true, 1, guidOut, null, Guid.Empty);
                    break;

                case VFSpecialFilterType.UncompressedVideo_Decoders:
                    guidIn[0] = MediaType.Video;
                    guidIn[1] = MediaSubType.RGB24;
                    guidIn[2] = MediaType.Video;
                    guidIn[3] = MediaSubType.RGB32;
                    guidIn[4] = MediaType.Video;
                    guidIn[5] = MediaSubType.YUYV;
                    guidIn[6] = MediaType.Video;
                    guidIn[7] = MediaSubType.YUY2;
                    guidIn[8] = MediaType.Video;
                    guidIn[9] = MediaSubType.IYUV;
                    guidIn[10] = MediaType.Video;
                    guidIn[11] = MediaSubType.RGB555;
                    guidIn[12] = MediaType.Video;
                    guidIn[13] = MediaSubType.Y41P;
                    guidIn[14] = MediaType.Video;
                    guidIn[15] = MediaSubType.Y411;

                    guidOut[0] = MediaType.Video;
                    guidOut[1] = Guid.Empty;

                    // Eight uncompressed video input pairs, 16 entries in all, are matched against
                    // any video output.
                    mapper2.EnumMatchingFilters(out enumMoniker, 0, true, Merit.DoNotUse,
                                            true, 8, guidIn, null, Guid.Empty,
                                            false, true, 1, guidOut, null, Guid.Empty);
                    break;
            }

            if (enumMoniker != null)
            {
                // Next returns 0 while it still fetches a moniker and a nonzero value once the
                // list runs out, which ends the loop.
                while (enumMoniker.Next(1, monikers, pointer) == 0)
                {
                    if (monikers[0] != null)
                    {
                        // The moniker is bound to its property bag storage to read registry values
                        // such as the friendly name, without creating the filter itself.
                        Guid g = typeof(IPropertyBag).GUID;

                        object bagObject;

                        monikers[0].BindToStorage(null, null, ref g, out bagObject);

                        var propertyBag = bagObject as IPropertyBag;
                        if (propertyBag != null)
                        {
                            object val;
                            propertyBag.Read("FriendlyName", out val, null);
                            string curName = val?.ToString();
                            // Only names that appear in the caller's list are kept, in enumeration
                            // order. Names the caller did not pass are dropped even if they match,
                            // and a filter registered without a friendly name is skipped.
                            if (curName != null && filters.IndexOf(curName) != -1)
                            {
                                filterNames.Add(curName);
                            }

                            DSHelper.ReleaseCOM(propertyBag);
                        }

                        // The moniker slot is released after each item, before Next fills it
                        // again.
                        DSHelper.ReleaseCOM(monikers);
                    }
                }

                DSHelper.ReleaseCOM(enumMoniker);
            }

            // delete filter mapper
            DSHelper.ReleaseCOM(mapper2);
        }


        /// <summary>
        /// The fill vid cap.
        /// </summary>
        /// <param name="vidCap">
        /// The vid cap.
        /// </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FillVidCap(ref DSVideoCaptureSource vidCap)
        {
            // This copies session settings onto the given capture source. Nothing is added to a
            // graph here.
            vidCap.DevicesProfiles = this.FDevicesProfiles;
            vidCap.Name = this.Video_CaptureDevice;

            // The flags are derived by comparison. For example, an Output_Format of DV_AVI sets
            // DirectStreamDV to true and DirectStreamMPEG to false. Any other format sets both to
            // false.
            vidCap.VideoCaptureMode = this.Mode == VFVideoCaptureMode.VideoCaptureMode;
            vidCap.DirectStreamDV = this.Output_Format == VFVideoCaptureOutputFormat.DV_AVI;
            vidCap.DirectStreamMPEG = this.Output_Format == VFVideoCaptureOutputFormat.DirectStream_MPEG;

            vidCap.Filename = this.Output_Filename;

            vidCap.DVDecoderResolution = this.DV_Decoder_Video_Resolution;

            vidCap.InternalMPEGEncoder = this.Video_CaptureDevice_InternalMPEGEncoder_Name;
            vidCap.MPEGAudioDecoder = this.MPEG_Audio_Decoder;
            vidCap.MPEGVideoDecoder = this.MPEG_Video_Decoder;
        }

        /// <summary>
        /// The get video capture device crossbar.
        /// </summary>
        /// <param name="device">
        /// The device.
        /// </param>
        /// <param name="crossbar">
        /// The crossbar.
        /// </param>
        /// <param name="crossbarOutputs">
        /// The crossbar outputs.
        /// </param>
        /// <param name="crossbarInputs">
        /// The crossbar inputs.
        /// </param>
        /// <param name="crossbarConnections">
        /// The crossbar connections.
        /// </param>
        /// <returns>
        /// The result of operation.
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool GetVideoCaptureDeviceCrossbar(string device, List<VFCrossBarOutputPin> crossbar,
                List<string> crossbarOutputs, List<VFCrossBarInputPin> crossbarInputs,
                List<VFCrossBarConnections> crossbarConnections)
        {
            // Returns true only when the device exposes a crossbar. An empty device name, or a
            // device without one, returns false with all four lists empty.
            bool result = false;
            List<string> inputNames;

            // All four lists are cleared first, so results from an earlier call never mix with
            // this one.
            crossbar.Clear();
            crossbarOutputs.Clear();
            crossbarInputs.Clear();
            crossbarConnections.Clear();

            inputNames = new List<string>();

            // A separate graph and builder hold the device while it is probed, so the crossbar is
            // read from a graph built only for this call.
            IFilterGraph2 tempFilterGraph = (IFilterGraph2)new FilterGraph();
            ICaptureGraphBuilder2 tempCaptureGraphBuilder = (ICaptureGraphBuilder2)new CaptureGraphBuilder2();

            tempCaptureGraphBuilder.SetFiltergraph((IGraphBuilder)tempFilterGraph);

            // An empty or null device name skips all probing, and only the temporary graph objects
            // are released.
            if (!String.IsNullOrEmpty(device))
            {
                VFCrossBarInputPin vfInput;
                VFCrossBarOutputPin vfOut;
                int routedInputIndex;
                string inName;

                int numOut, numIn;
                int relatedIndex;
                PhysicalConnectorType type;

                // The direct-stream and capture-mode options are all turned off, so the source is
                // set up only as far as needed to find its crossbar.
                var vidCap = new DSVideoCaptureSource { DevicesProfiles = this.FDevicesProfiles };

                vidCap.Name = device;
                vidCap.VideoCaptureMode = false;
                vidCap.DirectStreamDV = false;
                vidCap.DirectStreamMPEG = false;
                vidCap.Filename = string.Empty;
                vidCap.InternalMPEGEncoder = String.Empty;
                
                dsMediaControl = this.dsFilterGraph as IMediaControl;
                dsMediaEvent = this.dsFilterGraph as IMediaEvent;

                IAMCrossbar crossbarControl;
                // Init adds the device to the temporary graph and returns its crossbar control
                // through the out parameter. The control stays null when the device has none.
                vidCap.Init(tempFilterGraph, tempCaptureGraphBuilder, out crossbarControl);

                if (crossbarControl != null)
                {
                    result = true;

                    // numOut and numIn bound the two loops below. Pins are numbered from 0 up to
                    // the count minus 1.
                    crossbarControl.get_PinCounts(out numOut, out numIn);

                    inputNames.Clear();

                    // Each physical input is listed once with its index, its related pin index and
                    // a display name taken from its connector type.
                    for (int i = 0; i < numIn; i++)
                    {
                        vfInput = new VFCrossBarInputPin { PinIndex = i };
                        
                        crossbarControl.get_CrossbarPinInfo(true, i, out relatedIndex, out type);
                        
                        vfInput.RelatedPinIndex = relatedIndex;

                        inName = DSHelper.Crossbar_GetPhysicalPinName(type);

                        // Repeated connector types get numbered names. The first is left plain,
                        // the second gets " 2", the third gets " 3", and so on up to " 20". After
                        // that, a further repeat keeps the plain name and is not added to
                        // inputNames again.
                        if (inputNames.IndexOf(inName) == -1)
                        {
                            inputNames.Add(inName);
                        }
                        else
                        {
                            for (int j = 2; j <= 20; j++)
                            {
                                if (inputNames.IndexOf(inName + ' ' + j) == -1)
                                {
                                    inName = inName + ' ' + j;
                                    inputNames.Add(inName);
                                    break;
                                }
                            }
                        }

                        vfInput.Name = inName;

                        crossbarInputs.Add(vfInput);
                    }

                    // Output names are not de-duplicated, so two outputs of the same connector
                    // type share a name in crossbarOutputs.
                    for (int o = 0; o < numOut; o++)
                    {
                        vfOut = new VFCrossBarOutputPin { PinIndex = o };

                        crossbarControl.get_CrossbarPinInfo(false, o, out relatedIndex, out type);

                        vfOut.Name = DSHelper.Crossbar_GetPhysicalPinName(type);
                        vfOut.RelatedPinIndex = relatedIndex;
                        
                        // RoutedTo records which input this output is currently routed to, as the
                        // crossbar reports it.
                        crossbarControl.get_IsRoutedTo(o, out routedInputIndex);
                        vfOut.RoutedTo = routedInputIndex;

                        crossbarOutputs.Add(vfOut.Name);

                        // inputNames is cleared for each output, so the inputs are renamed in the
                        // same order and with the same suffixes as in crossbarInputs. This lets
                        // names match across both lists.
                        inputNames.Clear();

                        for (int i = 0; i<numIn; i++)
                        {
                            VFCrossBarInputPin vfIn = new VFCrossBarInputPin { PinIndex = i };

                            crossbarControl.get_CrossbarPinInfo(true, i, out relatedIndex, out type);
                            vfIn.RelatedPinIndex = relatedIndex;

                            inName = DSHelper.Crossbar_GetPhysicalPinName(type);

                            if (inputNames.IndexOf(inName) == -1)
                            {
                                inputNames.Add(inName);
                            }
                            else
                            {
                                for (int j = 2; j <= 20; j++)
                                {
                                    if (inputNames.IndexOf(inName + ' ' + j) == -1)
                                    {
                                        inName = inName + ' ' + j;
                                        inputNames.Add(inName);
                                        break;
                                    }
                                }
                            }

                            vfIn.Name = inName;

                            // Only inputs that the crossbar can route to this output are attached
                            // to it, with RealPinIndex set to the input's crossbar index. The
                            // other inputs are built and then discarded.
                            if (crossbarControl.CanRoute(o, i) == 0)
                            {
                                vfIn.CanRoute = true;
                                vfIn.RealPinIndex = i;
                                vfOut.InputPins.Add(vfIn);
                            }
                        }

                        // crossbar gets one entry per output, in the same order as
                        // crossbarOutputs, so index o refers to the same output in both lists.
                        crossbar.Add(vfOut);
                    }
                }

                // The device and its crossbar are released only when a device name was given,
                // because only then were they used.
                vidCap.Clear();

                DSHelper.ReleaseCOM(crossbarControl);
            }

            // The temporary graph objects are created on every call, so they are released on
            // every call.
            DSHelper.ReleaseCOM(tempFilterGraph);
            DSHelper.ReleaseCOM(tempCaptureGraphBuilder);

            // The result depends only on whether a crossbar control was returned, not on whether
            // it had any pins.
            return result;
        }

        /// <summary>
        /// The helpful_ get frame from file.
        /// </summary>
        /// <userdoc>Filename for decoding</userdoc>
        /// <userdoc>Position for decoding in seconds (example, 5 - first 5 seconds, 10 - from 5-th to 10-th second and other)</userdoc>
        /// <returns>
        /// Frame bitmap
        /// </returns>
        /// <example>
        /// The following example shows how to use a method.
        /// <code>
        /// Bitmap Image = Helpful_GetFrameFromFile(@"c:\file.mpg", 6);
        /// </code>
        /// </example>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Bitmap Helpful_GetFrameFromFile(string filename, int time)
        {
            // The object from GetFrameFromFile is cast to Bitmap. A null result passes through,
            // and any other image type throws InvalidCastException.
            return (Bitmap)GetFrameFromFile(filename, time);
        }

        #endregion
    }
}
