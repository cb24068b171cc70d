// Stand-in for the DirectShow interop of the file writers and encoders: the interfaces the encoder
// wrappers call on a file writer, the WM ASF Writer and the Stream Buffer sink, as plain C# interfaces.
using System;

namespace DirectShowLib
{
    /// <summary>A filter that writes a file: the file name it writes to.</summary>
    public interface IFileSinkFilter
    {
        int SetFileName(string fileName, AMMediaType mediaType);
        int GetCurFile(out string fileName, AMMediaType mediaType);
    }

    /// <summary>The WM ASF Writer's profile configuration.</summary>
    public interface IConfigAsfWriter
    {
        int ConfigureFilterUsingProfileGuid(Guid profileGuid);
        int ConfigureFilterUsingProfile(object profile);
    }
}

namespace DirectShowLib.SBE
{
    /// <summary>The Stream Buffer sink: locks its profile to the name of the recording before recording.</summary>
    public interface IStreamBufferSink
    {
        int LockProfile(string fileName);
    }
}
