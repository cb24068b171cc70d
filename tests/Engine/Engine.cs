using System.IO;
using System.Reflection;
using DirectShowLib;
using VisioForge.MediaFramework.DS;
using VisioForge.VideoCapture;

namespace Tests.Engine
{
    /// <summary>Sets the engine up as a caller would, and reads back the graph it built.</summary>
    public static class Engine
    {
        /// <summary>An engine with the first video and audio capture devices chosen.</summary>
        public static VideoCaptureSlave Create()
        {
            var engine = new VideoCaptureSlave();
            engine.Video_CaptureDevice = engine.Video_CaptureDevices()[0];
            engine.Audio_CaptureDevice = DsDevice.GetDevicesOfCat(FilterCategory.AudioInputDevice)[0].Name;
            return engine;
        }

        /// <summary>The engine's graph as the engine's own text dump shows it: filters, pins and connections.</summary>
        public static string Graph(VideoCaptureSlave engine, string field = "dsFilterGraph")
        {
            var graph = (IGraphBuilder)typeof(VideoCaptureSlave).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(engine);
            if (graph == null)
                return string.Empty;

            string file = MediaFiles.TempPath(".txt");
            FilterGraphTools.SaveGraphAsText(graph, file);
            return File.ReadAllText(file);
        }
    }
}
