// Stand-ins for the engine's own source-side native filters: the screen capture source (a generated
// picture of the region set), the network (IP camera) source (reads JPEG / MJPEG over HTTP and decodes
// it), the resize / crop / rotate filter and the picture-in-picture mixer. It also registers the BDA
// chain (stubs/StandIns/Bda.cs) and the time-shift player's source (TimeShift.cs) under the CLSIDs
// the engine's wrappers use.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using DirectShowLib;
using VisioForge.MediaFramework.BDA;
using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.VisioForge;
using VisioForge.Types;

namespace StandIns.EngineFilters
{
    public static partial class Registration
    {
        static partial void RegisterSources()
        {
            Guid legacy = FilterCategory.LegacyAmFilterCategory;
            FilterRegistry.Add("Screen Capture", legacy, DSScreenCapture.CLSID_ScreenCapture, (n, id) => new ScreenCaptureFilter(n, id));
            FilterRegistry.Add("Network Source", legacy, DSNetworkSource.CLSID_NetworkSource, (n, id) => new NetworkSourceFilter(n, id));
            FilterRegistry.Add("Network Source (FFmpeg)", legacy, DSNetworkSource.CLSID_NetworkSourceFFMPEG, (n, id) => new NetworkSourceFilter(n, id));
            FilterRegistry.Add("Resize", legacy, DSResize.CLSID_Resize, (n, id) => new ResizeFilter(n, id));
            FilterRegistry.Add("Resize (DirectX)", legacy, DSResize.CLSID_ResizeDirectX, (n, id) => new ResizeFilter(n, id));
            FilterRegistry.Add("PIP", legacy, DSPIPSource.CLSID_PIP, (n, id) => new PIPFilter(n, id));
            FilterRegistry.Add("DVB-T Network Provider", legacy, DSBDASource.CLSID_DVBTNetworkProvider, (n, id) => new BdaNetworkProvider(n, id));
            FilterRegistry.Add("DVB-S Network Provider", legacy, DSBDASource.CLSID_DVBSNetworkProvider, (n, id) => new BdaNetworkProvider(n, id));
            FilterRegistry.Add("DVB-C Network Provider", legacy, DSBDASource.CLSID_DVBCNetworkProvider, (n, id) => new BdaNetworkProvider(n, id));
            FilterRegistry.Add("ATSC Network Provider", legacy, DSBDASource.CLSID_ATSCNetworkProvider, (n, id) => new BdaNetworkProvider(n, id));
            FilterRegistry.Add("MPEG-2 Demultiplexer", legacy, DSBDASource.CLSID_MPEG2Demultiplexer, (n, id) => new Mpeg2Demultiplexer(n, id));
            FilterRegistry.Add(BdaTuner.DefaultName, FilterCategory.BDASourceFiltersCategory, BdaTuner.Clsid, (n, id) => new BdaTuner(n, id));
            FilterRegistry.Add(BdaTuner.ReceiverName, FilterCategory.BDAReceiverComponentsCategory, BdaTuner.ReceiverClsid, (n, id) => new BdaTuner(n, id));
            FilterRegistry.Add("StreamBufferSource", legacy, DSSBESource.CLSID_StreamBufferSource, (n, id) => new TimeShiftSource(n, id));
        }
    }

    /// <summary>Uncompressed RGB frames: their media type, and reading and writing pixels of a bottom-up DIB.</summary>
    public static class Frames
    {
        public static AMMediaType VideoType(int width, int height, int bitCount, double frameRate)
        {
            int size = Stride(width, bitCount) * height;
            var header = new VideoInfoHeader
            {
                AvgTimePerFrame = frameRate > 0 ? (long)(10000000 / frameRate) : 400000,
                BmiHeader = new BitmapInfoHeader { Size = 40, Width = width, Height = height, Planes = 1, BitCount = (short)bitCount, ImageSize = size }
            };
            AMMediaType type = StandInPin.MakeType(MediaType.Video, bitCount == 32 ? MediaSubType.RGB32 : MediaSubType.RGB24, FormatType.VideoInfo, header);
            type.fixedSizeSamples = true;
            type.sampleSize = size;
            return type;
        }

        public static int Stride(int width, int bitCount) => (width * Math.Max(1, bitCount / 8) + 3) & ~3;

        /// <summary>The offset of pixel (x, y), y counted from the top, in a frame of the header's size.</summary>
        public static int Offset(BitmapInfoHeader header, int x, int y)
        {
            int height = Math.Abs(header.Height);
            return (header.Height > 0 ? height - 1 - y : y) * Stride(header.Width, header.BitCount) + x * Math.Max(1, header.BitCount / 8);
        }

        /// <summary>A frame of the header's size, in the header's format.</summary>
        public static byte[] New(BitmapInfoHeader header) => new byte[Stride(header.Width, header.BitCount) * Math.Abs(header.Height)];
    }

    /// <summary>The screen capture source: pushes frames of the region (or display) set, at the frame rate set.</summary>
    public class ScreenCaptureFilter : SourceFilter, IVFScreenCapture
    {
        private readonly StandInPin output;

        public ScreenCaptureFilter(string name, Guid classId) : base(name, classId)
        {
            output = AddPin("Output", PinDirection.Output, Frames.VideoType(640, 480, 32, FrameRate));
        }

        public Rectangle Region { get; private set; } = new Rectangle(0, 0, 640, 480);

        public bool GrabMouseCursor { get; private set; }

        public int SetRect(int left, int top, int right, int bottom, bool fullScreen, int displayIndex)
        {
            Screen[] screens = Screen.AllScreens;
            Rectangle display = screens.Length > 0 ? screens[Math.Max(0, Math.Min(displayIndex, screens.Length - 1))].Bounds : new Rectangle(0, 0, 640, 480);
            Region = fullScreen || right <= left || bottom <= top ? display : new Rectangle(left, top, right - left, bottom - top);
            return UpdateType();
        }

        public int SetFrameRate(double frameRate)
        {
            if (frameRate <= 0)
                return HResults.InvalidArgument;

            FrameRate = frameRate;
            return UpdateType();
        }

        public int SetGrabMouseCursor(bool grab)
        {
            GrabMouseCursor = grab;
            return 0;
        }

        public int GetOutputSize(out int width, out int height)
        {
            width = Region.Width;
            height = Region.Height;
            return 0;
        }

        private int UpdateType()
        {
            BitmapInfoHeader current = TestPattern.Header(output.MediaTypes[0]);
            if (output.Peer != null)
                return current.Width == Region.Width && current.Height == Region.Height ? 0 : HResults.WrongState;

            output.MediaTypes[0] = Frames.VideoType(Region.Width, Region.Height, 32, FrameRate);
            return 0;
        }
    }

    /// <summary>
    /// The network (IP camera) source: while the graph runs it reads the URL's HTTP response — a multipart MJPEG
    /// stream, or one JPEG per request — decodes each picture and pushes it as RGB24; in direct capture it appends the
    /// pictures as they came to the file.
    /// </summary>
    public class NetworkSourceFilter : StandInFilter, IVFNetworkSource
    {
        private readonly StandInPin output;
        private Thread reader;
        private volatile bool running;
        private HttpWebResponse response;
        private FileStream directFile;
        private string directFileName;
        private string url, username, password;
        private int width, height;

        public NetworkSourceFilter(string name, Guid classId) : base(name, classId)
        {
            output = AddPin("Video", PinDirection.Output, Frames.VideoType(640, 480, 24, 25));
        }

        public int Pictures { get; private set; }

        /// <summary>
        /// The protocol argument is ignored in this stub: every URL is read as an HTTP response
        /// holding JPEG or multipart MJPEG pictures. The engine's network source handles other
        /// camera protocols, such as RTSP.
        /// </summary>
        public int SetSource(string url, VFIPHTTPCameraProtocol protocol, string username, string password, int width, int height)
        {
            this.url = url;
            this.username = username;
            this.password = password;
            this.width = width;
            this.height = height;
            try
            {
                // The frame size is the one asked for, or the camera's own, read from its first picture.
                if (width <= 0 || height <= 0)
                {
                    using (Bitmap first = Decode(ReadPicture(Open(), out _)))
                    {
                        this.width = first.Width;
                        this.height = first.Height;
                    }
                    response?.Close();
                }

                output.MediaTypes[0] = Frames.VideoType(this.width, this.height, 24, 25);
                return 0;
            }
            catch (Exception)
            {
                return HResults.Fail;
            }
        }

        public int SetDebug(bool enabled, string fileName) => 0;

        /// <summary>
        /// The audio and rawStream arguments are ignored in this stub. Whatever is set, the file
        /// only gets the JPEG pictures appended as they came, with no audio.
        /// </summary>
        public int SetDirectCapture(string fileName, bool audio, bool rawStream)
        {
            directFileName = fileName;
            return string.IsNullOrEmpty(fileName) ? HResults.InvalidArgument : 0;
        }

        public int StartDirectCapture()
        {
            lock (this)
                directFile = directFile ?? (directFileName == null ? null : new FileStream(directFileName, FileMode.Create, FileAccess.Write, FileShare.Read));
            return directFile == null ? HResults.Fail : 0;
        }

        public int StopDirectCapture()
        {
            lock (this)
            {
                directFile?.Dispose();
                directFile = null;
            }
            return 0;
        }

        public override int Run(long start)
        {
            int hr = base.Run(start);
            if (reader == null && url != null)
            {
                running = true;
                reader = new Thread(Read) { IsBackground = true, Name = Name };
                reader.Start();
            }
            return hr;
        }

        public override int Pause()
        {
            End();
            return base.Pause();
        }

        public override int Stop()
        {
            End();
            return base.Stop();
        }

        private void End()
        {
            running = false;
            try
            {
                response?.Close();
            }
            catch (Exception)
            {
            }
            reader?.Join(2000);
            reader = null;
        }

        private Stream Open()
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = request.ReadWriteTimeout = 5000;
            if (!string.IsNullOrEmpty(username))
                request.Credentials = new NetworkCredential(username, password);
            response = (HttpWebResponse)request.GetResponse();
            return response.GetResponseStream();
        }

        /// <summary>Reads pictures while the graph runs; a response that holds one picture is asked for again each frame.</summary>
        private void Read()
        {
            long frame = 0;
            while (running)
            {
                try
                {
                    Stream stream = Open();
                    bool multipart = response.ContentType.StartsWith("multipart", StringComparison.OrdinalIgnoreCase);
                    do
                    {
                        byte[] jpeg = ReadPicture(stream, out int length);
                        if (jpeg == null)
                            break;

                        lock (this)
                            directFile?.Write(jpeg, 0, length);
                        Push(jpeg, frame++);
                    }
                    while (running && multipart);
                    response.Close();
                    if (!multipart)
                        Thread.Sleep(40);
                }
                catch (Exception)
                {
                    if (running)
                        Thread.Sleep(200);
                }
            }
        }

        /// <summary>The next JPEG picture in the stream: from its start marker to its end marker.</summary>
        private static byte[] ReadPicture(Stream stream, out int length)
        {
            var picture = new MemoryStream();
            int previous = -1, current;
            bool inside = false;
            while ((current = stream.ReadByte()) >= 0)
            {
                if (!inside && previous == 0xFF && current == 0xD8)
                {
                    inside = true;
                    picture.WriteByte(0xFF);
                }
                if (inside)
                    picture.WriteByte((byte)current);
                if (inside && previous == 0xFF && current == 0xD9)
                    break;
                previous = current;
            }
            length = (int)picture.Length;
            return inside ? picture.GetBuffer() : null;
        }

        private static Bitmap Decode(byte[] jpeg) => new Bitmap(new MemoryStream(jpeg));

        /// <summary>Decodes the picture, draws it at the output size and pushes it as a bottom-up RGB24 frame.</summary>
        private void Push(byte[] jpeg, long frame)
        {
            AMMediaType type = output.ConnectedType;
            if (type == null || State != FilterState.Running)
                return;

            BitmapInfoHeader header = TestPattern.Header(type);
            byte[] data = Frames.New(header);
            using (Bitmap picture = Decode(jpeg))
            using (var frameBitmap = new Bitmap(header.Width, Math.Abs(header.Height), PixelFormat.Format24bppRgb))
            {
                using (Graphics g = Graphics.FromImage(frameBitmap))
                    g.DrawImage(picture, 0, 0, frameBitmap.Width, frameBitmap.Height);
                BitmapData bits = frameBitmap.LockBits(new Rectangle(0, 0, frameBitmap.Width, frameBitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                int stride = Frames.Stride(header.Width, 24);
                for (int y = 0; y < frameBitmap.Height; y++)
                    Marshal.Copy(bits.Scan0 + y * bits.Stride, data, Frames.Offset(header, 0, y), Math.Min(stride, bits.Stride));
                frameBitmap.UnlockBits(bits);
            }

            Pictures++;
            Deliver(new Sample { Data = data, Length = data.Length, Start = frame * 400000, Stop = (frame + 1) * 400000, Type = type });
        }
    }

    /// <summary>The resize filter: crops the frame, scales it to the size set (nearest pixel) and rotates it by quarter turns.</summary>
    public class ResizeFilter : StandInFilter, IVFResize
    {
        private readonly StandInPin input, output;
        private int cropLeft, cropTop, cropRight, cropBottom, newWidth, newHeight;
        private VFRotateMode rotate;

        public ResizeFilter(string name, Guid classId) : base(name, classId)
        {
            input = AddPin("Input", PinDirection.Input, new AMMediaType { majorType = MediaType.Video });
            output = AddPin("Output", PinDirection.Output, new AMMediaType { majorType = MediaType.Video });
        }

        public int SetCrop(int left, int top, int right, int bottom)
        {
            cropLeft = Math.Max(0, left);
            cropTop = Math.Max(0, top);
            cropRight = Math.Max(0, right);
            cropBottom = Math.Max(0, bottom);
            return 0;
        }

        /// <summary>
        /// This stub keeps only width and height. The source size, the resize mode and letterBox
        /// are ignored, so Receive always scales by nearest pixel and stretches to the size set.
        /// The engine's resize filter scales by the mode given and can letterbox.
        /// </summary>
        public int SetResize(int sourceWidth, int sourceHeight, int width, int height, VFResizeMode mode, bool letterBox)
        {
            newWidth = Math.Max(0, width);
            newHeight = Math.Max(0, height);
            return 0;
        }

        public int SetRotate(VFRotateMode mode)
        {
            rotate = mode;
            return 0;
        }

        /// <summary>Gives the output the size the settings make of the input frame.</summary>
        public int Apply()
        {
            if (input.ConnectedType == null)
                return HResults.NotConnected;

            BitmapInfoHeader source = TestPattern.Header(input.ConnectedType);
            Size size = OutputSize(Math.Abs(source.Height) > 0 ? new Size(source.Width, Math.Abs(source.Height)) : Size.Empty);
            output.MediaTypes[0] = Frames.VideoType(size.Width, size.Height, Math.Max((short)24, source.BitCount), 25);
            return 0;
        }

        /// <summary>Crop, then scale, then a quarter turn swaps the sides.</summary>
        public Size OutputSize(Size source)
        {
            int width = Math.Max(1, source.Width - cropLeft - cropRight), height = Math.Max(1, source.Height - cropTop - cropBottom);
            if (newWidth > 0 && newHeight > 0)
            {
                width = newWidth;
                height = newHeight;
            }
            return rotate == VFRotateMode.Angle90 || rotate == VFRotateMode.Angle270 ? new Size(height, width) : new Size(width, height);
        }

        protected override void OnInputConnected(StandInPin pin)
        {
            Apply();
        }

        protected override void Receive(StandInPin pin, Sample sample)
        {
            AMMediaType type = output.ConnectedType;
            if (type == null)
                return;

            BitmapInfoHeader from = TestPattern.Header(sample.Type), to = TestPattern.Header(type);
            int bytes = Math.Min(from.BitCount, to.BitCount) / 8;
            int cropWidth = Math.Max(1, from.Width - cropLeft - cropRight), cropHeight = Math.Max(1, Math.Abs(from.Height) - cropTop - cropBottom);
            bool turned = rotate == VFRotateMode.Angle90 || rotate == VFRotateMode.Angle270;
            int scaledWidth = turned ? Math.Abs(to.Height) : to.Width, scaledHeight = turned ? to.Width : Math.Abs(to.Height);
            byte[] data = Frames.New(to);
            for (int y = 0; y < Math.Abs(to.Height); y++)
            {
                for (int x = 0; x < to.Width; x++)
                {
                    // The point of the scaled (unrotated) picture this output pixel shows.
                    int sx = x, sy = y;
                    if (rotate == VFRotateMode.Angle90)
                    {
                        sx = y;
                        sy = scaledHeight - 1 - x;
                    }
                    else if (rotate == VFRotateMode.Angle180)
                    {
                        sx = scaledWidth - 1 - x;
                        sy = scaledHeight - 1 - y;
                    }
                    else if (rotate == VFRotateMode.Angle270)
                    {
                        sx = scaledWidth - 1 - y;
                        sy = x;
                    }

                    int fx = cropLeft + sx * cropWidth / scaledWidth, fy = cropTop + sy * cropHeight / scaledHeight;
                    Buffer.BlockCopy(sample.Data, Frames.Offset(from, fx, fy), data, Frames.Offset(to, x, y), bytes);
                }
            }

            Deliver(new Sample { Data = data, Length = data.Length, Start = sample.Start, Stop = sample.Stop, Type = type });
        }
    }

    /// <summary>
    /// The picture-in-picture mixer: input n feeds layer n - 1 (a new input appears as each is connected); each frame of
    /// layer 0 is drawn over the background with the last frame of every layer placed, flipped and blended as set.
    /// </summary>
    public class PIPFilter : StandInFilter, IVFPIP
    {
        private readonly StandInPin output;
        private readonly System.Collections.Generic.Dictionary<int, Layer> layers = new System.Collections.Generic.Dictionary<int, Layer>();
        private Color background = Color.Black;

        public PIPFilter(string name, Guid classId) : base(name, classId)
        {
            AddPin("Input 1", PinDirection.Input, new AMMediaType { majorType = MediaType.Video });
            output = AddPin("Output", PinDirection.Output, new AMMediaType { majorType = MediaType.Video });
        }

        public class Layer
        {
            public Rectangle Position;
            public int Transparency = 255;
            public bool FlipX, FlipY;
            public Sample Last;
        }

        public Layer this[int layer]
        {
            get
            {
                lock (layers)
                {
                    if (!layers.TryGetValue(layer, out Layer l))
                        layers[layer] = l = new Layer();
                    return l;
                }
            }
        }

        public int SetLayerPosition(int layer, int left, int top, int width, int height)
        {
            this[layer].Position = new Rectangle(left, top, width, height);
            return 0;
        }

        public int SetLayerSettings(int layer, int transparency, bool flipX, bool flipY)
        {
            Layer l = this[layer];
            l.Transparency = Math.Max(0, Math.Min(255, transparency));
            l.FlipX = flipX;
            l.FlipY = flipY;
            return 0;
        }

        /// <summary>
        /// The backgroundImage argument is ignored in this stub. Only backgroundColor fills the
        /// output behind the layers, where the engine's PIP filter can draw a background picture.
        /// </summary>
        public int SetOutputSettings(int width, int height, Color backgroundColor, string backgroundImage, double frameRate)
        {
            if (width <= 0 || height <= 0)
                return HResults.InvalidArgument;

            background = backgroundColor;
            output.MediaTypes[0] = Frames.VideoType(width, height, 32, frameRate);
            return 0;
        }

        protected override void OnInputConnected(StandInPin pin)
        {
            int inputs = Pins.FindAll(p => p.Direction == PinDirection.Input).Count;
            Pins.Insert(Pins.IndexOf(output), new StandInPin(this, "Input " + (inputs + 1), PinDirection.Input, new[] { new AMMediaType { majorType = MediaType.Video } }));
            if (pin.Name == "Input 1" && output.MediaTypes[0].formatPtr == IntPtr.Zero)
            {
                BitmapInfoHeader h = TestPattern.Header(pin.ConnectedType);
                output.MediaTypes[0] = Frames.VideoType(h.Width, Math.Abs(h.Height), 32, 25);
            }
        }

        protected override void Receive(StandInPin input, Sample sample)
        {
            int layer = int.Parse(input.Name.Substring(6)) - 1;
            this[layer].Last = sample;
            AMMediaType type = output.ConnectedType;
            if (layer != 0 || type == null)
                return;

            BitmapInfoHeader to = TestPattern.Header(type);
            byte[] data = Frames.New(to);
            for (int y = 0; y < Math.Abs(to.Height); y++)
            {
                for (int x = 0; x < to.Width; x++)
                {
                    int o = Frames.Offset(to, x, y);
                    data[o] = background.B;
                    data[o + 1] = background.G;
                    data[o + 2] = background.R;
                    data[o + 3] = 255;
                }
            }

            for (int i = 0; i < layers.Count; i++)
                Draw(this[i], to, data);

            Deliver(new Sample { Data = data, Length = data.Length, Start = sample.Start, Stop = sample.Stop, Type = type });
        }

        /// <summary>Draws the layer's last frame into its rectangle of the output, blended by its transparency.</summary>
        private static void Draw(Layer layer, BitmapInfoHeader to, byte[] data)
        {
            Sample last = layer.Last;
            Rectangle r = layer.Position;
            if (last == null || r.Width <= 0 || r.Height <= 0)
                return;

            BitmapInfoHeader from = TestPattern.Header(last.Type);
            int bytes = Math.Min(3, from.BitCount / 8);
            for (int y = Math.Max(0, r.Top); y < Math.Min(Math.Abs(to.Height), r.Bottom); y++)
            {
                for (int x = Math.Max(0, r.Left); x < Math.Min(to.Width, r.Right); x++)
                {
                    int fx = (x - r.Left) * from.Width / r.Width, fy = (y - r.Top) * Math.Abs(from.Height) / r.Height;
                    if (layer.FlipX)
                        fx = from.Width - 1 - fx;
                    if (layer.FlipY)
                        fy = Math.Abs(from.Height) - 1 - fy;
                    int s = Frames.Offset(from, fx, fy), o = Frames.Offset(to, x, y);
                    for (int b = 0; b < 3; b++)
                        data[o + b] = (byte)((last.Data[s + Math.Min(b, bytes - 1)] * layer.Transparency + data[o + b] * (255 - layer.Transparency)) / 255);
                }
            }
        }
    }
}
