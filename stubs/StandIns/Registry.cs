// Stand-in for the Windows filter registry: a few stand-in filters by category and CLSID, which
// DsDevice lists and the stand-in graph creates by CLSID or by name.
using System;
using System.Collections.Generic;
using DirectShowLib;

namespace StandIns
{
    /// <summary>
    /// The static constructor fills Entries with Registration records, each holding a name,
    /// category, CLSID and a factory closure that passes that name and CLSID to the filter's
    /// constructor. Find looks an entry up by CLSID, or by name, where Guid.Empty or
    /// LegacyAmFilterCategory as the category matches an entry of any category. Create returns a
    /// new filter, or null for an unknown CLSID.
    /// </summary>
    public class Registration
    {
        public string Name;
        public Guid Category;
        public Guid ClassId;
        public int Merit = (int)DirectShowLib.Merit.Normal;
        public Func<StandInFilter> Create;
    }

    public static partial class FilterRegistry
    {
        public static readonly Guid AsyncReaderClsid = new Guid("e436ebb5-524f-11ce-9f53-0020af0ba770");
        public static readonly Guid AviSplitterClsid = new Guid("1b544c20-fd0b-11ce-8c63-00aa0044b51e");
        public static readonly Guid WaveParserClsid = new Guid("d51bd5a1-7548-11cf-a520-0080c77ef58a");
        public static readonly Guid VideoRendererClsid = new Guid("70e102b0-5556-11ce-97c0-00aa0055595a");
        public static readonly Guid AudioRendererClsid = new Guid("79376820-07d0-11cf-a24d-0020afd79767");
        public static readonly Guid Vmr9Clsid = new Guid("51b4abf3-748f-4e3b-a276-c828330e926a");
        public static readonly Guid EvrClsid = new Guid("fa10746c-9b63-4b6c-bc49-fc300ea5f256");
        public static readonly Guid AviMuxClsid = new Guid("e2510970-f137-11ce-8b67-00aa00a3f1a6");
        public static readonly Guid FileWriterClsid = new Guid("8596e5f0-0da5-11d0-bd21-00a0c911ce86");

        public static readonly List<Registration> Entries = new List<Registration>();

        static FilterRegistry()
        {
            Add("File Source (Async.)", FilterCategory.LegacyAmFilterCategory, AsyncReaderClsid, (n, id) => new FileSourceFilter(n));
            Add("AVI Splitter", FilterCategory.LegacyAmFilterCategory, AviSplitterClsid, (n, id) => new SplitterFilter(n, id));
            Add("Wave Parser", FilterCategory.LegacyAmFilterCategory, WaveParserClsid, (n, id) => new SplitterFilter(n, id));
            Add("Video Renderer", FilterCategory.LegacyAmFilterCategory, VideoRendererClsid, (n, id) => Sink(n, id, MediaType.Video));
            Add("Video Mixing Renderer 9", FilterCategory.LegacyAmFilterCategory, Vmr9Clsid, (n, id) => new Vmr9Filter(n, id));
            Add("Enhanced Video Renderer", FilterCategory.LegacyAmFilterCategory, EvrClsid, (n, id) => new EvrFilter(n, id));
            Add("AVI Mux", FilterCategory.LegacyAmFilterCategory, AviMuxClsid, (n, id) => new MuxFilter(n, id));
            Add("File writer", FilterCategory.LegacyAmFilterCategory, FileWriterClsid, (n, id) => new FileWriterFilter(n, id));
            Add("Default DirectSound Device", FilterCategory.AudioRendererCategory, AudioRendererClsid, (n, id) => new AudioRendererFilter(n, id));
            Add("MJPEG Compressor", FilterCategory.VideoCompressorCategory, new Guid("b80ab0a0-7416-11d2-9eeb-006008039e37"), (n, id) => Codec(n, id, MediaType.Video));
            Add("DV Video Encoder", FilterCategory.VideoCompressorCategory, new Guid("13aa3650-bb6f-11d0-afb9-00aa00b67a42"), (n, id) => Codec(n, id, MediaType.Video));
            Add("PCM", FilterCategory.AudioCompressorCategory, new Guid("6a08cf80-0e18-11cf-a24d-0020afd79767"), (n, id) => Codec(n, id, MediaType.Audio));
            Add("MPEG Layer-3", FilterCategory.AudioCompressorCategory, new Guid("6a08cf80-0e18-11cf-a24d-0020afd79768"), (n, id) => Codec(n, id, MediaType.Audio));
            RegisterDevices();
            RegisterWriters();

            // The stand-ins of the engine's own filters implement the engine's interfaces, so they
            // live in their own assembly beside the engine; it registers them when it is there.
            Type.GetType("StandIns.EngineFilters.Registration, StandIns.EngineFilters")?.GetMethod("Register")?.Invoke(null, null);
        }

        /// <summary>The capture devices, tees, grabbers and converters (Devices.cs).</summary>
        static partial void RegisterDevices();

        /// <summary>The encoders, multiplexers and file writers (Writers.cs).</summary>
        static partial void RegisterWriters();

        public static void Add(string name, Guid category, Guid classId, Func<string, Guid, StandInFilter> create)
        {
            Entries.Add(new Registration { Name = name, Category = category, ClassId = classId, Create = () => create(name, classId) });
        }

        public static Registration Find(Guid classId)
        {
            return Entries.Find(e => e.ClassId == classId);
        }

        public static Registration Find(Guid category, string name)
        {
            return Entries.Find(e => e.Name == name && (category == Guid.Empty || e.Category == category || category == FilterCategory.LegacyAmFilterCategory));
        }

        public static StandInFilter Create(Guid classId)
        {
            Registration entry = Find(classId);
            return entry?.Create();
        }

        private static StandInFilter Sink(string name, Guid classId, Guid majorType)
        {
            var filter = new StandInFilter(name, classId);
            filter.AddPin("Input", PinDirection.Input, new AMMediaType { majorType = majorType });
            return filter;
        }

        private static StandInFilter Codec(string name, Guid classId, Guid majorType)
        {
            var filter = new CodecFilter(name, classId);
            filter.AddPin("Input", PinDirection.Input, new AMMediaType { majorType = majorType });
            filter.AddPin("Output", PinDirection.Output, new AMMediaType { majorType = majorType });
            return filter;
        }
    }

    /// <summary>A compressor with the configuration dialogs of a Video for Windows codec.</summary>
    public class CodecFilter : StandInFilter, IAMVfwCompressDialogs, ISpecifyPropertyPages
    {
        public CodecFilter(string name, Guid classId) : base(name, classId)
        {
        }

        /// <summary>
        /// Returns 0 for every dialog and shows nothing, unlike a real Video for Windows codec,
        /// which opens its configuration or about box.
        /// </summary>
        public int ShowDialog(VfwCompressDialogs dialog, IntPtr parent)
        {
            return 0;
        }

        public int GetPages(out Guid[] pages)
        {
            pages = new[] { ClassId };
            return 0;
        }
    }

    /// <summary>The audio renderer: takes audio and keeps the volume (attenuation, -10000 to 0) and balance (-10000 to 10000) it is given.</summary>
    public class AudioRendererFilter : StandInFilter, IBasicAudio
    {
        private int volume, balance;

        public AudioRendererFilter(string name, Guid classId) : base(name, classId)
        {
            AddPin("Input", PinDirection.Input, new AMMediaType { majorType = MediaType.Audio });
        }

        /// <summary>
        /// Any value is stored, unlike the DirectShow audio renderer, which rejects a volume
        /// outside -10000 to 0 with E_INVALIDARG.
        /// </summary>
        public int put_Volume(int volume)
        {
            this.volume = volume;
            return 0;
        }

        public int get_Volume(out int volume)
        {
            volume = this.volume;
            return 0;
        }

        public int put_Balance(int balance)
        {
            this.balance = balance;
            return 0;
        }

        public int get_Balance(out int balance)
        {
            balance = this.balance;
            return 0;
        }
    }
}
