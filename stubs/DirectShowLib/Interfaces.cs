// Stand-in for the DirectShow interop: the COM interfaces the project calls, as plain C# interfaces
// (there is no COM here). Members are the ones the project's code calls.
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace DirectShowLib
{
    public interface IPin
    {
        int Connect(IPin receivePin, AMMediaType mediaType);
        int Disconnect();
        int ConnectedTo(out IPin pin);
        int ConnectionMediaType(AMMediaType mediaType);
        int QueryPinInfo(out PinInfo info);
        int QueryDirection(out PinDirection direction);
        int QueryId(out string id);
        int EnumMediaTypes(out IEnumMediaTypes enumerator);
    }

    public interface IEnumPins
    {
        int Next(int count, IPin[] pins, IntPtr fetched);
        int Reset();
    }

    public interface IEnumFilters
    {
        int Next(int count, IBaseFilter[] filters, IntPtr fetched);
        int Reset();
    }

    public interface IEnumMediaTypes
    {
        int Next(int count, AMMediaType[] types, IntPtr fetched);
        int Reset();
    }

    public interface IMediaFilter
    {
        int GetClassID(out Guid classId);
        int Stop();
        int Pause();
        int Run(long start);
        int GetState(int milliSecsTimeout, out FilterState state);
    }

    [Guid("56a86895-0ad4-11ce-b03a-0020af0ba770")]
    public interface IBaseFilter : IMediaFilter
    {
        int EnumPins(out IEnumPins enumerator);
        int FindPin(string id, out IPin pin);
        int QueryFilterInfo(out FilterInfo info);
        int JoinFilterGraph(IFilterGraph graph, string name);
    }

    public interface IFilterGraph
    {
        int AddFilter(IBaseFilter filter, string name);
        int RemoveFilter(IBaseFilter filter);
        int EnumFilters(out IEnumFilters enumerator);
        int FindFilterByName(string name, out IBaseFilter filter);
        int ConnectDirect(IPin pinOut, IPin pinIn, AMMediaType mediaType);
    }

    public interface IGraphBuilder : IFilterGraph
    {
        int Connect(IPin pinOut, IPin pinIn);
        int Render(IPin pinOut);
        int RenderFile(string file, string playList);
        int AddSourceFilter(string fileName, string filterName, out IBaseFilter filter);
    }

    public interface IFilterGraph2 : IGraphBuilder
    {
        int AddSourceFilterForMoniker(IMoniker moniker, IBindCtx bindContext, string filterName, out IBaseFilter filter);
    }

    public interface ICaptureGraphBuilder2
    {
        int SetFiltergraph(IGraphBuilder graph);
        int GetFiltergraph(out IGraphBuilder graph);
        int FindInterface(DsGuid category, DsGuid type, IBaseFilter filter, Guid riid, out object found);
        int RenderStream(DsGuid category, DsGuid type, object source, IBaseFilter compressor, IBaseFilter renderer);
    }

    public interface IMediaControl
    {
        int Run();
        int Pause();
        int Stop();
        int GetState(int msTimeout, out FilterState state);
        int StopWhenReady();
    }

    [Flags]
    public enum AMStreamSelectInfoFlags
    {
        Disabled = 0,
        Enabled = 1,
        Exclusive = 2
    }

    public interface IAMStreamSelect
    {
        int Count(out int streams);
        int Info(int index, out AMMediaType mediaType, out AMStreamSelectInfoFlags flags, out int lcid, out int group, out string name, out object obj, out object unk);
    }

    public interface ISpecifyPropertyPages
    {
        int GetPages(out Guid[] pages);
    }

    public enum VfwCompressDialogs
    {
        Config = 1,
        About = 2,
        QueryConfig = 4,
        QueryAbout = 8
    }

    public interface IAMVfwCompressDialogs
    {
        int ShowDialog(VfwCompressDialogs dialog, IntPtr parent);
    }
}
