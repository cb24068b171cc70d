// Stand-in for the DirectShow interop: the interfaces the source, grabber and renderer wrappers call
// (audio renderer volume, sample grabber, video window, DV timecode, file source, EVR display control),
// in the DirectShow shapes.
using System;
using System.Runtime.InteropServices;

namespace DirectShowLib
{
    public interface IBasicAudio
    {
        int put_Volume(int volume);
        int get_Volume(out int volume);
        int put_Balance(int balance);
        int get_Balance(out int balance);
    }

    public interface ISampleGrabberCB
    {
        int SampleCB(double sampleTime, IntPtr sample);
        int BufferCB(double sampleTime, IntPtr buffer, int bufferLength);
    }

    public interface ISampleGrabber
    {
        int SetOneShot(bool oneShot);
        int SetMediaType(AMMediaType mediaType);
        int GetConnectedMediaType(AMMediaType mediaType);
        int SetBufferSamples(bool bufferThem);
        /// <summary>
        /// DirectShowLib's ISampleGrabber also declares GetCurrentBuffer and GetCurrentSample,
        /// which this stub omits.
        /// </summary>
        int SetCallback(ISampleGrabberCB callback, int whichMethodToCallback);
    }

    public interface IVideoWindow
    {
        /// <summary>
        /// The library's IVideoWindow has many more members; this stub keeps only these four.
        /// </summary>
        int put_Owner(IntPtr owner);
        int put_WindowStyle(int windowStyle);
        int put_Visible(int visible);
        int SetWindowPosition(int left, int top, int width, int height);
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct TimeCode
    {
        public short wFrameRate;
        public short wFrameFract;
        public int dwFrames;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class TimeCodeSample
    {
        public long qwTick;
        public TimeCode timecode;
        public int dwUser;
        public int dwFlags;
    }

    [Guid("9b496ce1-811b-11cf-8c77-00aa006b6814")]
    public interface IAMTimecodeReader
    {
        int GetTimecode(TimeCodeSample timecodeSample);
    }

    public interface IFileSourceFilter
    {
        int Load(string fileName, AMMediaType mediaType);
        int GetCurFile(out string fileName, AMMediaType mediaType);
    }
}

namespace MediaFoundation.EVR
{
    public interface IMFVideoDisplayControl
    {
        int SetVideoWindow(IntPtr hwndVideo);
        int SetVideoPosition(MFVideoNormalizedRect source, MFRect destination);
    }
}
