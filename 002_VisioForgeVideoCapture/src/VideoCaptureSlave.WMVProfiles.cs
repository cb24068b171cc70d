/*
 * Keeps a host control's video area in step with a VMR9 windowless renderer. It also exposes lists
 * and actions built on shared fields: the codecs and formats of a custom Windows Media profile,
 * the access entries and connected clients of a network encoder, and the input lines of the chosen
 * audio capture device. The paint, resize, move and display-change handlers reach the renderer
 * through dsMainScreen.dsVideoRenderer, and they act only when Video_Renderer is VMR9. The codec
 * lists enumerate codecs on FWMVProfile when it reports none enumerated, then filter by the
 * current audio or video mode. The streaming methods go through dsWMNetEnc and return false or
 * zero when it or the interface they need is absent.
 */
namespace VisioForge.VideoCapture
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Windows.Forms;

    using DirectShowLib;

    using VisioForge.MediaFramework;
    using VisioForge.MediaFramework.Classes;
    using VisioForge.MediaFramework.DS;
    using VisioForge.Types;

    using WindowsMediaLib;

    /// <summary>
    /// Represents a slave video capture. 
    /// </summary>
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        #region Video handlers

        /// <summary>
        /// Repaints the current frame onto the host's device context while the host paints. A
        /// windowless VMR9 renderer owns no window, so nothing else redraws the video when the host
        /// is invalidated. Errors from the renderer are swallowed so the host's painting goes on.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PaintHandler(object sender, PaintEventArgs e)
        {
            var hdc = new IntPtr();

            if (this.FHost != null)
            {
                if ((Video_Renderer == VFVideoRenderer.VMR9) && (this.dsMainScreen != null))
                {
                    // GetHdc locks the Graphics object; it cannot be used again until ReleaseHdc
                    // is called on the same handle.
                    hdc = e.Graphics.GetHdc();

                    try
                    {
                        // The as cast gives null when the renderer lacks windowless control, which
                        // skips the repaint instead of throwing.
                        var windowlessCtrl = this.dsMainScreen.dsVideoRenderer as IVMRWindowlessControl9;

                        if (windowlessCtrl != null)
                        {
                            windowlessCtrl.RepaintVideo(this.FHost.Handle, hdc);
                        }
                    }
                    catch
                    {
                    }

                    // This runs whether or not RepaintVideo threw, because the empty catch above
                    // absorbs the error and control reaches this line.
                    e.Graphics.ReleaseHdc(hdc);
                }
            }
        }

        /// <summary>
        /// Shared by the host's Resize and Move events, it sets the destination rectangle to the
        /// host's client area, so the video fills the host after each change. ClientRectangle
        /// starts at 0,0, so a 640 by 480 client area gives DsRect(0, 0, 640, 480).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResizeMoveHandler(object sender, EventArgs e)
        {
            try
            {
                if (Video_Renderer == VFVideoRenderer.VMR9)
                {
                    if (this.FHost != null)
                    {
                        if (this.dsMainScreen != null)
                        {
                            IVMRWindowlessControl9 windowlessCtrl =
                                this.dsMainScreen.dsVideoRenderer as IVMRWindowlessControl9;
                            if (windowlessCtrl != null)
                            {
                                windowlessCtrl.SetVideoPosition(null, new DsRect(this.FHost.ClientRectangle));
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Raised through the static SystemEvents on a display settings change, it tells the
        /// renderer that the display mode changed. It needs no host control, so FHost is not
        /// checked.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DisplayChangedHandler(object sender, EventArgs e)
        {
            try
            {
                if (Video_Renderer == VFVideoRenderer.VMR9)
                {
                    if (this.dsMainScreen != null)
                    {
                        var windowlessCtrl = this.dsMainScreen.dsVideoRenderer as IVMRWindowlessControl9;
                        // The null-conditional call skips renderers that do not expose windowless
                        // control.
                        windowlessCtrl?.DisplayModeChanged();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Connects the host's Paint, Resize and Move events to the renderer handlers;
        /// RemoveHandlers undoes exactly these subscriptions.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddVideoHandlers()
        {
            if (this.FHost != null)
            {
                this.FHost.Paint += this.PaintHandler;

                this.FHost.Resize += this.ResizeMoveHandler;

                this.FHost.Move += this.ResizeMoveHandler;
            }

            // SystemEvents is static, so this subscription keeps a reference to this instance
            // until it is removed.
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged += this.DisplayChangedHandler;
        }

        /// <summary>
        /// Subscribes only to display changes and leaves FHost alone; RemoveMainHandlers is its
        /// counterpart.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddMainHandlers()
        {
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged += this.DisplayChangedHandler;
        }

        /// <summary>
        /// Mirrors AddVideoHandlers; removing a handler that was never added has no effect in .NET,
        /// so calling this without a prior add does not throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveHandlers()
        {
            if (this.FHost != null)
            {
                this.FHost.Paint -= this.PaintHandler;

                this.FHost.Resize -= this.ResizeMoveHandler;

                this.FHost.Move -= this.ResizeMoveHandler;
            }

            Microsoft.Win32.SystemEvents.DisplaySettingsChanged -= this.DisplayChangedHandler;
        }

        /// <summary>
        /// Mirrors AddMainHandlers and removes only the display change subscription.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveMainHandlers()
        {
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged -= this.DisplayChangedHandler;
        }

        #endregion

        #region Controls

        #region WMV

        /// <summary>
        /// Enumerates WMV custom profile audio codecs.
        /// </summary>
        /// <returns>List of codecs.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> WMV_Custom_Audio_Codecs()
        {
            var result = new List<string>();

            try
            {
                // Codecs are enumerated only while the profile reports them not yet enumerated, so
                // later calls reuse the stored lists.
                if (!this.FWMVProfile.CodecsEnumerated)
                {
                    this.FWMVProfile.EnumCodecs();
                }

                for (int i = 0; i < this.FWMVProfile.AudioCodecs.Count; i++)
                {
                    // A codec is listed only when at least one of its formats is in
                    // WMV_Custom_Audio_Mode; a codec whose two formats are both in another mode is
                    // left out. Each check scans AudioCodecs again, so the work grows with the
                    // square of the codec count.
                    if (this.WMV_Custom_Audio_Formats_GetCount(this.FWMVProfile.AudioCodecs[i].Name) > 0)
                    {
                        result.Add(this.FWMVProfile.AudioCodecs[i].Name);
                    }
                }
            }
            catch
            {
            }

            // If enumeration throws, the caller gets whatever names were added before the failure,
            // possibly none.
            return result;
        }

        /// <summary>
        /// Counts the formats of the first codec named codecName whose Mode equals
        /// WMV_Custom_Audio_Mode. It returns 0 for an unknown name, for a codec with no matching
        /// format, or on any exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int WMV_Custom_Audio_Formats_GetCount(string codecName)
        {
            try
            {
                int result = 0;

                for (int i = 0; i < this.FWMVProfile.AudioCodecs.Count; i++)
                {
                    if (this.FWMVProfile.AudioCodecs[i].Name == codecName)
                    {
                        for (int j = 0; j < this.FWMVProfile.AudioCodecs[i].Formats.Count; j++)
                        {
                            if (this.FWMVProfile.AudioCodecs[i].Formats[j].Mode == this.WMV_Custom_Audio_Mode)
                            {
                                result++;
                            }
                        }

                        // Stopping at the first name match means that, when two codecs share a
                        // name, only the first one's formats are counted.
                        break;
                    }
                }

                return result;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns a list of audio codecs format descriptions. 
        /// </summary>
        /// <param name="codecName">Codec name from <see cref="WMV_Custom_Audio_Codecs"/>.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> WMV_Custom_Audio_Formats(string codecName)
        {
            // Matches codecs and formats the same way as WMV_Custom_Audio_Formats_GetCount, so for
            // the same name and mode both give the same number of entries. Codecs are not
            // enumerated here; this reads whatever AudioCodecs holds at call time.
            var result = new List<string>();
            try
            {
                for (int i = 0; i < this.FWMVProfile.AudioCodecs.Count; i++)
                {
                    if (this.FWMVProfile.AudioCodecs[i].Name == codecName)
                    {
                        for (int j = 0; j < this.FWMVProfile.AudioCodecs[i].Formats.Count; j++)
                        {
                            if (this.FWMVProfile.AudioCodecs[i].Formats[j].Mode == this.WMV_Custom_Audio_Mode)
                            {
                                result.Add(this.FWMVProfile.AudioCodecs[i].Formats[j].Name);
                            }
                        }

                        // Returning at the first name match mirrors the break in the counting
                        // helper.
                        return result;
                    }
                }
            }
            catch
            {
            }

            return result;
        }

        /// <summary>
        /// Saves a current WMV custom profile to the specified file.
        /// </summary>
        /// <param name="filename">File name where the profile should be saved.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WMV_Custom_Profile_Save_To_File(string filename)
        {
            // The profile is built before it is saved. Neither call is wrapped in a try, so
            // failures reach the caller, unlike the list methods in this file.
            this.FWMVProfile.BuildProfile();
            this.FWMVProfile.Save(filename);
        }

        /// <summary>
        /// Enumerates WMV custom profile video codecs.
        /// </summary>
        /// <returns>List of codecs.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> WMV_Custom_Video_Codecs()
        {
            var result = new List<string>();

            try
            {
                if (!this.FWMVProfile.CodecsEnumerated)
                {
                    this.FWMVProfile.EnumCodecs();
                }

                for (int i = 0; i < this.FWMVProfile.VideoCodecs.Count; i++)
                {
                    for (int j = 0; j < this.FWMVProfile.VideoCodecs[i].Formats.Count; j++)
                    {
                        // A codec qualifies as soon as any one of its formats is in
                        // WMV_Custom_Video_Mode.
                        if (this.FWMVProfile.VideoCodecs[i].Formats[j].Mode == WMV_Custom_Video_Mode)
                        {
                            result.Add(this.FWMVProfile.VideoCodecs[i].Name);
                            // Leaving the format loop after the first match adds each codec name
                            // at most once.
                            break;
                        }
                    }
                }

                return result;
            }
            catch
            {
            }

            return result;
        }

        /// <summary>
        /// Internal WMV profiles.
        /// </summary>
        /// <returns>List of profiles.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> WMV_Internal_Profiles()
        {
            // Returns the field itself rather than a copy, so changes made by the caller change
            // the stored list.
            return this.FWMVInternalProfiles;
        }

        /// <summary>
        /// Gets a list of Windows Media 7/8 profiles.
        /// </summary>
        /// <param name="names">A list of names.</param>
        /// <param name="descriptions">A list of descriptions.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WMV_V8_Profiles(out List<string> names, out List<string> descriptions)
        {
            // Both out lists are always assigned fresh. They get one entry per profile in the same
            // order, so names[i] and descriptions[i] describe the same profile.
            descriptions = new List<string>();
            names = new List<string>();

            foreach (var profile in this.FWMV8Profiles)
            {
                names.Add(profile.Name);
                descriptions.Add(profile.Description);
            }
        }

        /// <summary>
        /// Adds an item to the access control list.
        /// </summary>
        /// <param name="ip">A IP address.</param>
        /// <param name="mask">A subnet mask.</param>
        /// <param name="blocked">Blocked or allowed users.</param>
        /// <returns>A true if succeeded otherwise - false.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Network_Streaming_WMV_Access_AddItem(string ip, string mask, bool blocked)
        {
            if (this.dsWMNetEnc == null)
            {
                return false;
            }

            if (this.dsWMNetEnc.dsWMAddressAccess2 == null)
            {
                return false;
            }

            int hr;

            // Blocked addresses go to the Exclude list and the others to the Include list.
            if (blocked)
            {
                hr = this.dsWMNetEnc.dsWMAddressAccess2.AddAccessEntryEx(AEType.Exclude, ip, mask);
            }
            else
            {
                hr = this.dsWMNetEnc.dsWMAddressAccess2.AddAccessEntryEx(AEType.Include, ip, mask);
            }

            // Only an HRESULT of 0 counts as success; any other code, other success codes
            // included, gives false.
            return (hr == 0);
        }

        /// <summary>
        /// Deletes an item from the access control list.
        /// </summary>
        /// <param name="index">An index in the access control list.</param>
        /// <param name="blocked">Blocked or allowed list.</param>
        /// <returns>A true if succeeded otherwise - false.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Network_Streaming_WMV_Access_DeleteItem(int index, bool blocked)
        {
            // Returns false without throwing when the encoder or its address access interface is
            // missing.
            int hr;
            if (this.dsWMNetEnc == null)
            {
                return false;
            }

            if (this.dsWMNetEnc.dsWMAddressAccess2 == null)
            {
                return false;
            }

            // The index counts within the chosen list only, so index 0 names a different entry in
            // the Exclude list than in the Include list.
            if (blocked)
            {
                hr = this.dsWMNetEnc.dsWMAddressAccess2.RemoveAccessEntry(AEType.Exclude, index);
            }
            else
            {
                hr = this.dsWMNetEnc.dsWMAddressAccess2.RemoveAccessEntry(AEType.Include, index);
            }

            return (hr == 0);
        }

        /// <summary>
        /// Gets access entries count.
        /// </summary>
        /// <param name="blocked">Blocked or allowed entries.</param>
        /// <returns>Count.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Network_Streaming_WMV_Access_GetCount(bool blocked)
        {
            // Returns 0 when the encoder or its address access interface is missing.
            int result;

            if (this.dsWMNetEnc == null)
            {
                return 0;
            }

            if (this.dsWMNetEnc.dsWMAddressAccess2 == null)
            {
                return 0;
            }

            if (blocked)
            {
                // The HRESULT is ignored; the count comes only from the out parameter.
                this.dsWMNetEnc.dsWMAddressAccess2.GetAccessEntryCount(AEType.Exclude, out result);
            }
            else
            {
                this.dsWMNetEnc.dsWMAddressAccess2.GetAccessEntryCount(AEType.Include, out result);
            }

            return result;
        }

        /// <summary>
        /// Returns a count for active clients.
        /// </summary>
        /// <returns>Count.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Network_Streaming_WMV_Clients_GetCount()
        {
            // Returns 0 when there is no encoder, no network sink, or no client connection
            // interface on the sink, or when a call throws.
            if (this.dsWMNetEnc == null)
            {
                return 0;
            }

            try
            {
                if (this.dsWMNetEnc.dsWMWriterNetworkSink != null)
                {
                    var connections2 =
                        this.dsWMNetEnc.dsWMWriterNetworkSink as IWMClientConnections2;

                    if (connections2 != null)
                    {
                        int clientsCount;
                        // The HRESULT is ignored, and whatever the out parameter holds is
                        // returned.
                        connections2.GetClientCount(out clientsCount);
                        return clientsCount;
                    }
                }
            }
            catch
            {
            }

            return 0;
        }

        /// <summary>
        /// Gets client information by index.
        /// </summary>
        /// <param name="index">An index.</param>
        /// <param name="port">Returns a port.</param>
        /// <param name="networkAddress">Returns a network address.</param>
        /// <param name="dnsName">Returns a DNS name.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Network_Streaming_WMV_Clients_GetInfo(int index, out int port, out string networkAddress, out string dnsName)
        {
            // The outputs get defaults first, so they are defined on every early return and after
            // any failure.
            port = 0;
            networkAddress = string.Empty;
            dnsName = string.Empty;

            try
            {
                if (this.dsWMNetEnc == null)
                {
                    return;
                }

                if (this.dsWMNetEnc.dsWMWriterNetworkSink != null)
                {
                    var connections2 =
                        this.dsWMNetEnc.dsWMWriterNetworkSink as IWMClientConnections2;

                    if (connections2 != null)
                    {
                        int networkAddressLength = 0, portLength = 0, dnsNameLength = 0;

                        // The first call passes null buffers and zero lengths so that the sink
                        // reports the size each string needs.
                        int hr = connections2.GetClientInfo(index, null, ref networkAddressLength, null, ref portLength, null, ref dnsNameLength);

                        if (hr == 0)
                        {
                            // Each buffer's capacity is set from the length the first call
                            // reported.
                            var networkAddressBuffer = new StringBuilder(networkAddressLength);
                            var portBuffer = new StringBuilder(portLength);
                            var dnsNameBuffer = new StringBuilder(dnsNameLength);

                            // The second call fills the buffers and passes the lengths again by
                            // reference.
                            hr = connections2.GetClientInfo(
                                index,
                                networkAddressBuffer,
                                ref networkAddressLength,
                                portBuffer,
                                ref portLength,
                                dnsNameBuffer,
                                ref dnsNameLength);

                            if (hr == 0)
                            {
                                networkAddress = networkAddressBuffer.ToString();

                                try
                                {
                                    // The port arrives as text: "8080" becomes 8080, while empty
                                    // or non-numeric text throws and is turned into 0 below.
                                    port = Convert.ToInt32(portBuffer.ToString());
                                }
                                catch
                                {
                                    port = 0;
                                }

                                dnsName = dnsNameBuffer.ToString();
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Gets audio capture device formats. 
        /// </summary>
        /// <returns>List</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> Audio_CaptureDevice_Formats()
        {
            try
            {
                // Returns the stored list itself, not a copy.
                return this.FAudioCaptureDeviceFormats;
            }
            catch
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// Fills a list of audio capture device lines.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Audio_CaptureDevice_Lines_Fill()
        {
            // Builds a temporary DirectShow graph, adds the chosen audio capture device to it by
            // matching its name, and stores the names of the device filter's input pins as its
            // lines.
            IFilterGraph2 graph2 = null;
            IBaseFilter filter = null;
            VFPinList pinlist = null;

            try
            {
                // Clearing first leaves the list empty when the video device supplies the audio or
                // when no audio device is named.
                this.FAudioCaptureDeviceLines.Clear();

                if (!this.Video_CaptureDevice_IsAudioSource)
                {
                    graph2 = (IFilterGraph2)new FilterGraph();

                    if (!string.IsNullOrEmpty(this.Audio_CaptureDevice))
                    {
                        for (int i = 0; i < dsAudioCaptureDevices.Length; i++)
                        {
                            // Names are compared with Equals, which is exact and case-sensitive;
                            // the first match wins.
                            if (dsAudioCaptureDevices[i].Name.Equals(this.Audio_CaptureDevice))
                            {
                                // Creates the device filter from its moniker and adds it to the
                                // temporary graph.
                                graph2.AddSourceFilterForMoniker(dsAudioCaptureDevices[i].Mon, null, this.Audio_CaptureDevice, out filter);
                                break;
                            }
                        }

                        pinlist = new VFPinList(filter);
                        for (int j = 0; j < pinlist.Count(); j++)
                        {
                            // Only input pins count as lines; output pins are skipped.
                            if (pinlist.list[j].dir == PinDirection.Input)
                            {
                                FAudioCaptureDeviceLines.Add(pinlist.list[j].name);
                            }
                        }
                    }
                }
            }
            catch
            {
                // The error is logged and not rethrown, so the list keeps any lines added before
                // the failure.
                Logger.Error(Resources.Resources.Unable_to_get_video_capture_lines);
            }
            finally
            {
                // The pin list, the device filter and the graph are released on every exit, an
                // exception included.
                pinlist?.Dispose();
                DSHelper.ReleaseCOM(filter);
                DSHelper.ReleaseCOM(graph2);
            }
        }

        /// <summary>
        /// Gets the list of audio capture lines.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> Audio_CaptureDevice_Lines()
        {
            try
            {
                // The stored list is refreshed for the chosen device before it is returned.
                this.Audio_CaptureDevice_Lines_Fill();
                // Fill catches its own errors, so the returned field can be empty but is never
                // replaced.
                return this.FAudioCaptureDeviceLines;
            }
            catch
            {
                return new List<string>();
            }
        }
    }
}
