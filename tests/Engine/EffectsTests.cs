/*
 * Checks the engine's effect paths on running graphs. Video effects are checked by reaching the
 * effects filter and by changing the grabbed frames, and audio effects by the peak of a short WAV
 * capture. OpenCL effects, motion detection events, frame grabbing and saving, OSD layers on the
 * VMR9 mixer bitmap, effect-list arithmetic and the colour filters are covered as well. Preview
 * applies a set-up callback before Start and then waits for frames. Field and Ids read private
 * engine state by reflection. Logo, RgbAvi and CapturedPeak make or measure media files. Effects
 * changed while running are checked only after a pause, so that newer frames carry them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DirectShowLib;
using DirectShowLib.DirectX;
using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.VisioForge;
using VisioForge.Types;
using VisioForge.VideoCapture;
using Xunit;

namespace Tests.Engine
{
    /// <summary>Video and audio effects, OpenCL, motion detection, frames and OSD, through the engine.</summary>
    [Collection("Engine")]
    public class EffectsTests
    {
        /// <summary>
        /// Reads a private field by reflection. A renamed field makes GetField return null and the
        /// call throw, and a field of another type makes the cast throw.
        /// </summary>
        private static T Field<T>(VideoCaptureSlave engine, string name) =>
            (T)typeof(VideoCaptureSlave).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(engine);

        /// <summary>
        /// The callback runs after Mode is set but before Start, so the effects it adds are present
        /// when the graph is built. The 500 ms pause lets frames flow before the test grabs one.
        /// </summary>
        private static VideoCaptureSlave Preview(Action<VideoCaptureSlave> setUp = null)
        {
            VideoCaptureSlave engine = Engine.Create();
            engine.Mode = VFVideoCaptureMode.VideoPreview;
            setUp?.Invoke(engine);
            engine.Start();
            Thread.Sleep(500);
            return engine;
        }

        /// <summary>
        /// Reads the IDs from the effects filter's own list, proving what reached the filter rather
        /// than what the engine stored.
        /// </summary>
        private static int[] Ids(VideoCaptureSlave engine) =>
            Field<DSVideoEffectsPro>(engine, "dsVideoEffects").EffectsIntf.effect.Items.Select(e => e.ID).ToArray();

        /// <summary>
        /// Samples 40 pixels along row 300 at x = 0, 15, …, 585, all inside a 640-pixel frame. The
        /// result is true only if each sample has R = G = B.
        /// </summary>
        private static bool Grey(Bitmap frame) =>
            Enumerable.Range(0, 40).Select(i => frame.GetPixel(i * 15, 300)).All(c => c.R == c.G && c.G == c.B);

        private static string Logo()
        {
            // A 16 × 16 solid blue image, so a logo placed at 0,0 makes pixel (5,5) blue.
            string logo = MediaFiles.TempPath(".png");
            using (var bitmap = new Bitmap(16, 16))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                    g.Clear(Color.Blue);
                bitmap.Save(logo, ImageFormat.Png);
            }
            return logo;
        }

        /// <summary>An AVI of 8 x 8 uncompressed 24-bit frames of the colours, two frames a second.</summary>
        private static string RgbAvi(params Color[] frames)
        {
            string path = MediaFiles.TempPath(".avi");
            using (var w = new BinaryWriter(File.Create(path)))
            {
                void Tag(string t) => w.Write(Encoding.ASCII.GetBytes(t));
                // Each frame is 8 × 8 × 3 = 192 bytes. strl is 4 + (8 + 56) + (8 + 40) = 116, and
                // hdrl is 4 + 64 + 8 + 116 = 192. For four frames, movi is 4 + 4 × 200 = 804 and
                // the RIFF size is 4 + 8 + 192 + 8 + 804 = 1016.
                int size = 8 * 8 * 3, strl = 4 + 64 + 48, hdrl = 4 + 64 + 8 + strl, movi = 4 + frames.Length * (8 + size);
                Tag("RIFF"); w.Write(4 + 8 + hdrl + 8 + movi); Tag("AVI ");
                Tag("LIST"); w.Write(hdrl); Tag("hdrl"); Tag("avih"); w.Write(56); w.Write(new byte[56]);
                Tag("LIST"); w.Write(strl); Tag("strl");
                // The 56-byte stream header holds "vids", 16 zero bytes, then scale 1 and rate 2
                // (two frames a second), start 0 and the frame count as length. The last 20 bytes
                // are zero.
                Tag("strh"); w.Write(56); Tag("vids"); w.Write(new byte[16]); w.Write(1); w.Write(2); w.Write(0); w.Write(frames.Length); w.Write(new byte[20]);
                // A 40-byte BITMAPINFOHEADER with width and height 8, one plane, 24 bits,
                // compression 0 and an image size of 192. The last 16 bytes are zero.
                Tag("strf"); w.Write(40); w.Write(40); w.Write(8); w.Write(8); w.Write((short)1); w.Write((short)24); w.Write(0); w.Write(size); w.Write(new byte[16]);
                Tag("LIST"); w.Write(movi); Tag("movi");
                foreach (Color c in frames)
                {
                    // Each frame is an uncompressed "00db" chunk. No index chunk is written after
                    // movi.
                    Tag("00db"); w.Write(size);
                    // Pixels are written in blue, green, red order. Each frame is a single colour,
                    // so row order makes no difference.
                    for (int i = 0; i < 64; i++) { w.Write(c.B); w.Write(c.G); w.Write(c.R); }
                }
            }
            return path;
        }

        [Fact]
        public void VideoEffects_ReachTheFilter_AndChangeTheFrames()
        {
            string logo = Logo();

            VideoCaptureSlave engine = Preview(e =>
            {
                e.Video_Effects_Enabled = true;
                e.Video_Effects_Text_Logo(1, 0, 0, true, "Logo", 100, 100, "Arial", 24, true, false, false, false, Color.Yellow);
                e.Video_Effects_Filter_Red(2, 0, 0, true, 0, 0, false);
                // The logo goes at 0,0, which puts the blue pixel checked at (5,5) under it.
                e.Video_Effects_Picture_Logo(3, 0, 0, true, logo, 0, 0);
                e.Video_Effects_Deinterlace_Blend(4, 0, 0, true, 5, 9, 0.5, 0.5);
                e.Video_Effects_Denoise_Adaptive(5, 0, 0, true, 20, 0);
            });
            // The filter holds the effects in the order of their IDs.
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Ids(engine));
            Bitmap frame = engine.Frame_GetCurrent();
            Assert.Equal(Color.FromArgb(0, 0, 255), frame.GetPixel(5, 5));
            Assert.True(Enumerable.Range(0, 40).All(i => frame.GetPixel(i * 15, 300).R == 0));
            Assert.False(Grey(frame));

            engine.Video_Effect_Ex(6, 0, 0, true, VFVideoEffectType.Grayscale, 0);
            engine.Video_Effects_Remove(3);
            // Adding and removing while running take effect on later frames, so the test waits
            // before grabbing one.
            Thread.Sleep(300);
            // ID 6 is appended after the remaining effects once ID 3 has been removed.
            Assert.Equal(new[] { 1, 2, 4, 5, 6 }, Ids(engine));
            Assert.True(Grey(engine.Frame_GetCurrent()));

            engine.Video_Effects_Clear();
            Assert.Empty(Ids(engine));
            engine.Stop();
        }

        [Fact]
        public void AudioEffects_ReachTheFilter_AndRunOnTheSamples()
        {
            VideoCaptureSlave engine = Preview(e =>
            {
                e.Audio_Effects_Enabled = true;
                e.Audio_PlayAudio = true;
                e.Audio_Effects_Add(VFAudioEffectType.Amplify, true);
                // Audio effects are addressed by index in the order they were added, so index 0 is
                // the Amplify added above.
                e.Audio_Effects_Amplify(0, 500, false);
                e.Audio_Effects_Add(VFAudioEffectType.Equalizer, true);
                e.Audio_Effects_Equalizer_Preset_Set(1, "Rock");
                e.Audio_Effects_Add(VFAudioEffectType.EchoDelay, true);
                e.Audio_Effects_EchoDelay(2, 50, 10, false, false, 2);
                e.Audio_Effects_Add(VFAudioEffectType.DynamicAmplify, false);
                e.Audio_Effects_DynamicAmplify(3, 10, 4000, 100);
                e.Audio_Effects_Add(VFAudioEffectType.Sound3D, true);
                e.Audio_Effects_Sound3D(4, 500);
                e.Audio_Effects_Add(VFAudioEffectType.TrueBass, true);
                e.Audio_Effects_TrueBass(5, 100, false, 200);
                e.Audio_Effects_Add(VFAudioEffectType.DS_Chorus, true);
                e.Audio_Effects_DS_Chorus(6, 10, 20, 30, 1, 90, true, 50);
            });
            Assert.Equal(7, engine.Audio_Effects_Count());
            // Band 0 of the Rock preset reads back as 5.
            Assert.Equal(5, engine.Audio_Effects_Equalizer_Band_Get(1, 0));
            Assert.Contains("Rock", engine.Audio_Effects_Equalizer_Presets());
            engine.Audio_Effects_Enable(3, true);
            Thread.Sleep(300);
            // Once enabled, the dynamic amplifier reports a current gain above 1.
            Assert.True(engine.Audio_Effects_DynamicAmplify_GetCurrentAmp(3) > 1);
            engine.Audio_Effects_Clear();
            Assert.Equal(0, engine.Audio_Effects_Count());
            engine.Stop();
        }

        /// <summary>The largest 16-bit sample of a short audio capture to a WAV file, with the effects the set-up adds.</summary>
        private static int CapturedPeak(Action<VideoCaptureSlave> setUp)
        {
            string file = MediaFiles.TempPath(".wav");
            VideoCaptureSlave engine = Engine.Create();
            engine.Mode = VFVideoCaptureMode.AudioCapture;
            engine.Output_Format = VFVideoCaptureOutputFormat.WAV_PCM;
            engine.Output_Filename = file;
            // A PCM WAV keeps the samples as plain 16-bit values, which the loop below reads.
            engine.Audio_Codec_Name = "PCM";
            engine.Audio_Effects_Enabled = true;
            setUp(engine);
            engine.Start();
            // About 600 ms of audio are captured before Stop closes the file.
            Thread.Sleep(600);
            engine.Stop();

            byte[] data = File.ReadAllBytes(file);
            File.Delete(file);
            // In a RIFF file the samples start 8 bytes after the first "data" tag, skipping the
            // tag and its length. ASCII decoding maps one byte to one character, so the string
            // index equals the byte offset. A file without a RIFF header is read whole as samples.
            int start = Encoding.ASCII.GetString(data, 0, Math.Min(4, data.Length)) == "RIFF" ? Encoding.ASCII.GetString(data).IndexOf("data") + 8 : 0;
            int peak = 0;
            // Reads little-endian 16-bit values two bytes at a time. The bound drops a trailing
            // odd byte. Widening to int first lets Math.Abs take −32768 without overflow.
            for (int i = start; i + 1 < data.Length; i += 2)
                peak = Math.Max(peak, Math.Abs((int)BitConverter.ToInt16(data, i)));
            return peak;
        }

        [Fact]
        public void AudioSliders_AtTheirStartLeaveTheSamples_AndAmplifyAnd3DSoundScaleThem()
        {
            // The peak with effects enabled but none added is the reference for the other three
            // captures.
            int source = CapturedPeak(e => { });

            // The demo's AddAudioEffects with the sliders at their start values, the effects that change nothing there enabled.
            int start = CapturedPeak(e =>
            {
                e.Audio_Effects_Add(VFAudioEffectType.Amplify, true);
                e.Audio_Effects_Add(VFAudioEffectType.Equalizer, true);
                e.Audio_Effects_Add(VFAudioEffectType.DynamicAmplify, true);
                // EchoDelay is added disabled.
                e.Audio_Effects_Add(VFAudioEffectType.EchoDelay, false);
                e.Audio_Effects_Add(VFAudioEffectType.TrueBass, true);
                e.Audio_Effects_Add(VFAudioEffectType.Sound3D, true);
                e.Audio_Effects_Amplify(0, 1000, false);
                e.Audio_Effects_DynamicAmplify(2, 10, 1000, 100);
                e.Audio_Effects_EchoDelay(3, 50, 200, false, false, 1);
                e.Audio_Effects_TrueBass(4, 200, false, 0);
                e.Audio_Effects_Sound3D(5, 1000);
                e.Audio_Effects_Equalizer_Preset_Set(1, "Flat");
            });
            int louder = CapturedPeak(e =>
            {
                e.Audio_Effects_Add(VFAudioEffectType.Amplify, true);
                e.Audio_Effects_Amplify(0, 1500, false);
            });

            int wider = CapturedPeak(e =>
            {
                e.Audio_Effects_Add(VFAudioEffectType.Sound3D, true);
                e.Audio_Effects_Sound3D(0, 2000);
            });

            // A source peak above 10000 keeps the scaling checks well above rounding noise. The
            // message shows the measured value.
            Assert.True(source > 10000, source.ToString());
            Assert.Equal(source, start);
            Assert.InRange(louder, source * 3 / 2 - 2, source * 3 / 2 + 2);
            Assert.True(wider > source * 3 / 2, wider + " " + source); // the channels' difference doubled: a quarter period apart, peak x1.58
        }
    
        [Fact]
        public void OpenCL_EffectsRunOnTheFrames()
        {
            VideoCaptureSlave engine = Preview(e =>
            {
                e.OpenCL_Enabled = true;
                Assert.True(e.OpenCL_Init());
                // Brightness is first added at 255 and then updated to −255 before Start, so the
                // graph starts with a black centre pixel.
                e.OpenCL_AddEffect("light", VFOpenCLEffectType.Brightness, true, 255);
                e.OpenCL_AddEffect("grey", VFOpenCLEffectType.Grayscale, true);
                e.OpenCL_UpdateEffect("light", true, -255);
            });
            Assert.Equal(Color.Black.ToArgb(), engine.Frame_GetCurrent().GetPixel(320, 240).ToArgb());
            engine.OpenCL_UpdateEffect("light", false);
            // Turning the effect off and on again keeps its −255 value, so the frame stays black.
            engine.OpenCL_UpdateEffect("light", true);
            Thread.Sleep(200);
            Assert.Equal(Color.Black.ToArgb(), engine.Frame_GetCurrent().GetPixel(320, 240).ToArgb());
            // A brightness of 0 leaves the centre pixel away from black.
            engine.OpenCL_UpdateEffect("light", true, 0);
            Thread.Sleep(200);
            Assert.NotEqual(Color.Black.ToArgb(), engine.Frame_GetCurrent().GetPixel(320, 240).ToArgb());
            // ClearEffects returns true, and the centre pixel stays non-black afterwards.
            Assert.True(engine.OpenCL_ClearEffects());
            Thread.Sleep(200);
            Assert.NotEqual(Color.Black.ToArgb(), engine.Frame_GetCurrent().GetPixel(320, 240).ToArgb());
            engine.Stop();
        }

        [Fact]
        public void MotionDetection_ReportsTheMovingBar()
        {
            var levels = new List<int>();
            var forgeLevels = new List<float>();
            byte[] matrix = null;
            VideoCaptureSlave engine = Preview(e =>
            {
                e.MotionDetection_Enabled = true;
                e.MotionDetection_Matrix_Width = 10;
                e.MotionDetection_Matrix_Height = 10;
                // A 10 × 10 matrix gives 100 cells. Clone keeps the matrix exactly as it was when
                // the last event was raised.
                e.OnMotion += (s, a) => { levels.Add(a.Level); matrix = (byte[])a.Matrix.Clone(); };
                e.AForge_Motion_Detection_Enabled = true;
                e.OnAForgeMotionDetection += (s, a) => forgeLevels.Add(a.Level);
            });
            // Applies the motion detection settings to the running graph before the pause in which
            // events are collected.
            engine.MotionDetection_Update();
            Thread.Sleep(500);
            engine.Stop();
            Assert.Equal(100, matrix.Length);
            Assert.Contains(matrix, m => m > 0);
            // At least one event must report a level below 100.
            Assert.Contains(levels, l => l < 100);
            // The second detector must report some motion above 0 during the same run.
            Assert.Contains(forgeLevels, l => l > 0);
        }

        [Fact]
        public void Frames_AreGrabbedSavedCopiedAndReadFromFiles()
        {
            VideoCaptureSlave engine = Preview();
            Assert.Equal(new Size(640, 480), engine.Frame_GetCurrent().Size);
            // 640 × 480 pixels at 3 bytes each is 921600 bytes, with no row padding.
            Assert.Equal(640 * 480 * 3, engine.Frame_GetCurrentAsBuffer().Length);
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            engine.Frame_Save(Path.Combine(dir, "shot_%d.png"), VFImageFormat.PNG, 0);
            var errors = new List<string>();
            engine.OnError += (s, e) => errors.Add(e.Message);
            engine.Frame_Save(Path.Combine(dir, "missing", "shot.png"), VFImageFormat.PNG, 0);
            // Mono's X11 clipboard takes no images: the copy runs on an STA thread, but there is nothing to read back.
            var thread = new Thread(engine.Frame_CopyToClipboard);
            // The clipboard is only usable from a single-threaded apartment thread, hence the
            // separate thread that is joined before Stop.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            engine.Stop();

            string saved = Directory.GetFiles(dir).Single();
            Assert.Matches(@"shot_\d{4}(-\d\d){6}\.png$", saved);
            Assert.Contains(errors, m => m.StartsWith("Frame_Save"));
            using (var image = new Bitmap(saved))
                Assert.Equal(640, image.Width);

            string avi = RgbAvi(Color.Red, Color.Green, Color.FromArgb(200, 10, 120), Color.White);
            // The expected pixel is the third frame's colour, the frame that starts at one second
            // in a two-frames-a-second file.
            Bitmap frame = VideoCaptureSlave.Helpful_GetFrameFromFile(avi, 1);
            Assert.Equal(Color.FromArgb(200, 10, 120).ToArgb(), frame.GetPixel(3, 3).ToArgb());
        }

        [Fact]
        public void OSD_LayersReachTheRenderersMixerBitmap()
        {
            // A 320 × 240 control serves as the video window, and the first listed device is used.
            var engine = new VideoCaptureSlave(new Control { Width = 320, Height = 240 });
            engine.Video_CaptureDevice = engine.Video_CaptureDevices()[0];
            engine.Mode = VFVideoCaptureMode.VideoPreview;
            engine.Start();
            Assert.True(engine.OSD_Init());
            Assert.True(engine.OSD_Layers_Create(0, 0, 200, 100));
            Assert.True(engine.OSD_Layers_Draw_Text(0, 0, 0, "OSD", new Font(FontFamily.GenericSansSerif, 20), Color.Red));
            Assert.True(engine.OSD_Layers_Draw_ImageFromFile(0, Logo(), 100, 50, false, Color.Black));
            // Only layer 0 exists, so drawing to layer 1 fails.
            Assert.False(engine.OSD_Layers_Draw_ImageFromFile(1, Logo(), 100, 50, false, Color.Black));
            // A transparency of 128 becomes an alpha of 128 / 255 ≈ 0.502 in the mixer bitmap.
            Assert.True(engine.OSD_Layers_SetTransparency(0, 128));
            Assert.True(engine.OSD_Layers_Apply(0));

            var mixer = (StandIns.Vmr9Filter)engine.dsMainScreen.dsVideoRenderer;
            VMR9AlphaBitmap alpha = mixer.AlphaBitmap;
            Assert.Equal(128 / 255f, alpha.fAlpha, 3);
            alpha.pDDS.LockRect(out D3DLOCKED_RECT locked, IntPtr.Zero, 0);
            // The logo drawn at (100, 50) covers x 100–115 and y 50–65, so row 60, column 110 is
            // blue. Pitch gives the bytes per row, and each pixel is 4 bytes.
            Assert.Equal(Color.Blue.ToArgb(), System.Runtime.InteropServices.Marshal.ReadInt32(locked.pBits + 60 * locked.Pitch + 110 * 4));
            alpha.pDDS.UnlockRect();

            engine.OSD_Layers_Clear();
            // Clearing the layers leaves the mixer's alpha bitmap disabled.
            Assert.Equal(VMR9AlphaBitmapFlags.Disable, mixer.AlphaBitmap.dwFlags);
            engine.Stop();
        }

        [Fact]
        public void EffectList_UpdatesById()
        {
            // Adding an effect whose ID is already present replaces it in place. ID 1 keeps the
            // first position but takes type 4, and subtracting 2 removes the entry with that ID.
            VFVideoEffectList list = VFVideoEffectList.Empty
                + new VFVideoEffectSimple { ID = 1, Type = 6 } + new VFVideoEffectSimple { ID = 2, Type = 13 }
                + new VFVideoEffectSimple { ID = 1, Type = 4 };
            Assert.Equal(new[] { 1, 2 }, list.Items.Select(e => e.ID));
            Assert.Equal(4, list.Items[0].Type);
            Assert.Equal(new[] { 1 }, (list - 2).Items.Select(e => e.ID));
        }

        [Theory]
        [InlineData(false, 100, 2)]
        [InlineData(true, 50, 0)]
        public void ColourFilter_KeepsTheChannelInItsRange(bool secondMode, int value, int channel)
        {
            VideoCaptureSlave engine = Preview(e =>
            {
                e.Video_Effects_Enabled = true;
                if (channel == 2)
                    e.Video_Effects_Filter_Red(1, 0, 0, true, value, value, secondMode);
                else
                    e.Video_Effects_Filter_Blue(1, 0, 0, true, value, value, secondMode);
            });
            Bitmap frame = engine.Frame_GetCurrent();
            // Forty pixels on a diagonal up to (585, 429) must carry exactly the limit value in
            // the filtered channel: red at 100 in the first case and blue at 50 in the second.
            Assert.All(Enumerable.Range(0, 40).Select(i => frame.GetPixel(i * 15, i * 11)), c => Assert.Equal(value, channel == 2 ? c.R : c.B));
            engine.Stop();
        }
    }
}
