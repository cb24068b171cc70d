namespace VisioForge.Types
{
    /// <summary>Output format of a capture.</summary>
    public enum VFVideoCaptureOutputFormat
    {
        // Pairs are joined by the encoder the engine uses for them: the graph build (AddXxxOutput) and the on-the-fly
        // filename change (SeparateCapture_ChangeFilenameOnTheFly) name the same format differently; the demo's names
        // join by the settings it fills for them.
        // AVI encoder (dsAVIEnc); the demo fills AVI codec settings for AVI and MOV alike.
        AVI_DivX,
        AVI = AVI_DivX,
        AVI_MPEG4,
        Custom_AVI = AVI_MPEG4,
        MOV = AVI_MPEG4,
        // Windows Media encoder (dsWMEnc), video and audio-only.
        ASF_WMV,
        ASF = ASF_WMV,
        WMV = ASF_WMV,
        WMA,
        Custom_ASF = WMA,
        // Custom DirectShow encoder chain (dsCustomEncoder).
        Custom_FFDShow_Video,
        Custom_ACM_Custom_WMV8 = Custom_FFDShow_Video,
        Custom = Custom_FFDShow_Video,
        // DV encoder (dsDVEnc).
        DV_File_Output,
        DV = DV_File_Output,
        // LAME MP3 encoder (dsLameEnc).
        MP3_MPEG3,
        Lame_MP3 = MP3_MPEG3,
        MP3Enc = MP3_MPEG3,
        // PCM through the ACM encoder (dsACMEnc).
        WAV_PCM,
        Custom_ACM = WAV_PCM,
        // FFMPEG writer (dsFFMPEG): the filename change rebuilds the FFMPEG writer for WMV7.
        FFMPEG_MPEG4,
        WMV7 = FFMPEG_MPEG4,
        FFMPEG = FFMPEG_MPEG4,
        // WebM encoder (dsWebMEnc).
        WEBM,
        WebM = WEBM,
        // MS MPEG / Windows Media profile writer (dsMSMPEG); the demo fills WMV profile settings for MPEG1.
        Window_Media,
        MPEG1 = Window_Media,
        // Stream buffer (SBE) encoder.
        Sony_SE_Encoder,
        // MPEG-2 transport streams written straight from the source.
        MP2_TS_MPEG2,
        MPEG2 = MP2_TS_MPEG2,
        MP2_TS_Elecard_AVC,
        MP2_TS_MPEG4_AAC,
        MP2_TS_MPEG4_H264,
        // The source's own DV stream written as it comes (DirectStreamDV).
        DirectStream_DV,
        DV_AVI = DirectStream_DV,
        DVAVI = DirectStream_DV,
        // The source's own MPEG stream written as it comes (DirectStreamMPEG), from a capture device's internal encoder
        // (the demo's MPEG4 sets its name) or a BDA tuner.
        DirectStream_MPEG,
        VideoOv = DirectStream_MPEG,
        DIRECT_SHOW_TS_MPEG = DirectStream_MPEG,
        MPEG4 = DirectStream_MPEG,
        // Uncompressed (raw) stream of an IP camera.
        Uncompressed,
        // Windows Media push to a server.
        WMV_NET_PUSH,
        // Formats the demo offers that the engine builds no writer for.
        OGG,
        K3G,
        ThreeG2,
        M4A
    }
}
