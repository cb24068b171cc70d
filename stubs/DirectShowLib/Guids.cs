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
        public static readonly Guid Midi = Fourcc.Make("mids");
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
        public static readonly Guid RGB1 = new Guid("e436eb78-524f-11ce-9f53-0020af0ba770");
        public static readonly Guid RGB4 = new Guid("e436eb79-524f-11ce-9f53-0020af0ba770");
        public static readonly Guid RGB8 = new Guid("e436eb7a-524f-11ce-9f53-0020af0ba770");
        public static readonly Guid RGB565 = new Guid("e436eb7b-524f-11ce-9f53-0020af0ba770");
        public static readonly Guid RGB555 = new Guid("e436eb7c-524f-11ce-9f53-0020af0ba770");
        public static readonly Guid ARGB1555 = new Guid("297c55af-e209-4cb3-b757-c76d6b9c88a8");
        public static readonly Guid ARGB4444 = new Guid("6e6415e6-5c24-425f-93cd-80102b3d1cca");
        public static readonly Guid ARGB32 = new Guid("773c9ac0-3274-11d0-b724-00aa006c1a01");
        public static readonly Guid CLJR = Fourcc.Make("CLJR");
        public static readonly Guid CLPL = Fourcc.Make("CLPL");
        public static readonly Guid CPLA = Fourcc.Make("CPLA");
        public static readonly Guid IF09 = Fourcc.Make("IF09");
        public static readonly Guid IYUV = Fourcc.Make("IYUV");
        public static readonly Guid NV12 = Fourcc.Make("NV12");
        public static readonly Guid UYVY = Fourcc.Make("UYVY");
        public static readonly Guid Y211 = Fourcc.Make("Y211");
        public static readonly Guid Y411 = Fourcc.Make("Y411");
        public static readonly Guid Y41P = Fourcc.Make("Y41P");
        public static readonly Guid YUYV = Fourcc.Make("YUYV");
        public static readonly Guid YV12 = Fourcc.Make("YV12");
        public static readonly Guid YVU9 = Fourcc.Make("YVU9");
        public static readonly Guid YVYU = Fourcc.Make("YVYU");
        public static readonly Guid H264 = Fourcc.Make("H264");
        public static readonly Guid dvsd = Fourcc.Make("dvsd");
        public static readonly Guid MPEG1Packet = new Guid("e436eb80-524f-11ce-9f53-0020af0ba770");
        public static readonly Guid MPEG1Payload = new Guid("e436eb81-524f-11ce-9f53-0020af0ba770");
        public static readonly Guid MPEG1System = new Guid("e436eb84-524f-11ce-9f53-0020af0ba770");
        public static readonly Guid MPEG1Video = new Guid("e436eb86-524f-11ce-9f53-0020af0ba770");
        public static readonly Guid MPEG1Audio = new Guid("e436eb87-524f-11ce-9f53-0020af0ba770");
        public static readonly Guid MPEG1AudioPayload = Fourcc.Make(0x50);
        public static readonly Guid Mpeg2Program = new Guid("e06d8022-db46-11cf-b4d1-00805f6cbbea");
        public static readonly Guid Mpeg2Transport = new Guid("e06d8023-db46-11cf-b4d1-00805f6cbbea");
        public static readonly Guid Mpeg2Video = new Guid("e06d8026-db46-11cf-b4d1-00805f6cbbea");
        public static readonly Guid Mpeg2Audio = new Guid("e06d802b-db46-11cf-b4d1-00805f6cbbea");
        public static readonly Guid DolbyAC3 = new Guid("e06d802c-db46-11cf-b4d1-00805f6cbbea");
        public static readonly Guid Asf = new Guid("3db80f90-9412-11d1-aded-0000f8754b99");
        public static readonly Guid AnalogVideo_NTSC_M = new Guid("0482dde2-7817-11cf-8a03-00aa006ecb65");
        public static readonly Guid AnalogVideo_PAL_B = new Guid("0482dde5-7817-11cf-8a03-00aa006ecb65");
        public static readonly Guid AnalogVideo_PAL_D = new Guid("0482dde6-7817-11cf-8a03-00aa006ecb65");
        public static readonly Guid AnalogVideo_PAL_G = new Guid("0482dde7-7817-11cf-8a03-00aa006ecb65");
        public static readonly Guid AnalogVideo_PAL_H = new Guid("0482dde8-7817-11cf-8a03-00aa006ecb65");
        public static readonly Guid AnalogVideo_PAL_I = new Guid("0482dde9-7817-11cf-8a03-00aa006ecb65");
        public static readonly Guid AnalogVideo_PAL_M = new Guid("0482ddea-7817-11cf-8a03-00aa006ecb65");
        public static readonly Guid AnalogVideo_PAL_N = new Guid("0482ddeb-7817-11cf-8a03-00aa006ecb65");
        public static readonly Guid AnalogVideo_PAL_N_COMBO = new Guid("0482ddec-7817-11cf-8a03-00aa006ecb65");
        public static readonly Guid AnalogVideo_SECAM_B = new Guid("0482ddf0-7817-11cf-8a03-00aa006ecb65");
        public static readonly Guid AnalogVideo_SECAM_D = new Guid("0482ddf1-7817-11cf-8a03-00aa006ecb65");
        public static readonly Guid AnalogVideo_SECAM_G = new Guid("0482ddf2-7817-11cf-8a03-00aa006ecb65");
        public static readonly Guid AnalogVideo_SECAM_H = new Guid("0482ddf3-7817-11cf-8a03-00aa006ecb65");
        public static readonly Guid AnalogVideo_SECAM_K = new Guid("0482ddf4-7817-11cf-8a03-00aa006ecb65");
        public static readonly Guid AnalogVideo_SECAM_K1 = new Guid("0482ddf5-7817-11cf-8a03-00aa006ecb65");
        public static readonly Guid AnalogVideo_SECAM_L = new Guid("0482ddf6-7817-11cf-8a03-00aa006ecb65");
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
        public static readonly Guid AMKSTVTuner = new Guid("a799a800-a46d-11d0-a18c-00a02401dcd4");
        public static readonly Guid AMKSCrossbar = new Guid("a799a801-a46d-11d0-a18c-00a02401dcd4");
        public static readonly Guid AMKSTVAudio = new Guid("a799a802-a46d-11d0-a18c-00a02401dcd4");
        public static readonly Guid AMKSCapture = new Guid("65e8773d-8f56-11d0-a3b9-00a0c9223196");
        public static readonly Guid BDASourceFiltersCategory = new Guid("71985f4b-1ca1-11d3-9cc8-00c04f7971e0");
        public static readonly Guid BDANetworkTuner = new Guid("71985f48-1ca1-11d3-9cc8-00c04f7971e0");
        public static readonly Guid BDAReceiverComponentsCategory = new Guid("fd0a5af4-b41d-11d2-9c95-00c04f7971e0");
    }
}
