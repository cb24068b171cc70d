// Stand-in for the DirectShow interop: the GUID tables the project names (media types, subtypes,
// format types, filter categories). Values are the Windows SDK's public constants.
using System;

namespace DirectShowLib
{
    internal static class Fourcc
    {
        internal static Guid Make(string fourcc)
        {
            int code = fourcc[0] | (fourcc[1] << 8) | (fourcc[2] << 16) | (fourcc[3] << 24);
            return new Guid(code, 0x0000, 0x0010, 0x80, 0x00, 0x00, 0xaa, 0x00, 0x38, 0x9b, 0x71);
        }

        internal static Guid Make(int code)
        {
            return new Guid(code, 0x0000, 0x0010, 0x80, 0x00, 0x00, 0xaa, 0x00, 0x38, 0x9b, 0x71);
        }
    }

    public static class MediaType
    {
        public static readonly Guid Video = Fourcc.Make("vids");
        public static readonly Guid Audio = Fourcc.Make("auds");
        public static readonly Guid Stream = new Guid("e436eb83-524f-11ce-9f53-0020af0ba770");
        public static readonly Guid Interleaved = Fourcc.Make("iavs");
        public static readonly Guid AnalogVideo = new Guid("0482dde1-7817-11cf-8a03-00aa006ecb65");
        public static readonly Guid AnalogAudio = new Guid("0482dee1-7817-11cf-8a03-00aa006ecb65");
        public static readonly Guid Mpeg2Sections = new Guid("455f176c-4b06-47ce-9aef-8caef73df7b5");
        public static readonly Guid Null = Guid.Empty;
    }

    public static class MediaSubType
    {
        public static readonly Guid Null = Guid.Empty;
        public static readonly Guid PCM = Fourcc.Make(1);
        public static readonly Guid RGB24 = new Guid("e436eb7d-524f-11ce-9f53-0020af0ba770");
        public static readonly Guid RGB32 = new Guid("e436eb7e-524f-11ce-9f53-0020af0ba770");
        public static readonly Guid YUY2 = Fourcc.Make("YUY2");
        public static readonly Guid Avi = new Guid("e436eb88-524f-11ce-9f53-0020af0ba770");
        public static readonly Guid WAVE = new Guid("e436eb8b-524f-11ce-9f53-0020af0ba770");
        public static readonly Guid MJPG = Fourcc.Make("MJPG");
    }

    public static class FormatType
    {
        public static readonly Guid None = new Guid("0f6417d6-c318-11d0-a43f-00a0c9223196");
        public static readonly Guid VideoInfo = new Guid("05589f80-c356-11ce-bf01-00aa0055595a");
        public static readonly Guid VideoInfo2 = new Guid("f72a76a0-eb0a-11d0-ace4-0000c0cc16ba");
        public static readonly Guid WaveEx = new Guid("05589f81-c356-11ce-bf01-00aa0055595a");
        public static readonly Guid MpegVideo = new Guid("05589f82-c356-11ce-bf01-00aa0055595a");
        public static readonly Guid Mpeg2Video = new Guid("e06d80e3-db46-11cf-b4d1-00805f6cbbea");
        public static readonly Guid DvInfo = new Guid("05589f84-c356-11ce-bf01-00aa0055595a");
    }

    public static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = new Guid("860bb310-5d01-11d0-bd3b-00a0c911ce86");
        public static readonly Guid AudioInputDevice = new Guid("33d9a762-90c8-11d0-bd43-00a0c911ce86");
        public static readonly Guid VideoCompressorCategory = new Guid("33d9a760-90c8-11d0-bd43-00a0c911ce86");
        public static readonly Guid AudioCompressorCategory = new Guid("33d9a761-90c8-11d0-bd43-00a0c911ce86");
        public static readonly Guid LegacyAmFilterCategory = new Guid("083863f1-70de-11d0-bd40-00a0c911ce86");
        public static readonly Guid AudioRendererCategory = new Guid("e0f158e1-cb04-11d0-bd4e-00a0c911ce86");
    }
}
