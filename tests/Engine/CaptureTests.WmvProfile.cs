using System.IO;
using System.Reflection;
using System.Threading;
using DirectShowLib;
using StandIns;
using VisioForge.Types;
using VisioForge.VideoCapture;
using Xunit;

namespace Tests.Engine
{
    public partial class CaptureTests
    {
        [Fact]
        public void WmvCaptureWithAnExternalProfileFile_UsesThatProfile()
        {
            string profile = Temp(".prx");
            File.WriteAllText(profile, "<profile version=\"589824\" storageformat=\"1\" name=\"From file\" description=\"\"><streamconfig majortype=\"{73647561-0000-0010-8000-00AA00389B71}\" streamnumber=\"1\" /></profile>");
            VideoCaptureSlave engine = Capture(VFVideoCaptureOutputFormat.WMV, Temp(".wmv"));
            engine.WMV_Mode = VFWMVMode.VFWMV_EXTERNAL_PROFILE;
            engine.WMV_External_Profile_File_Name = profile;
            engine.Start();
            Thread.Sleep(300);
            var graph = (FilterGraph)typeof(VideoCaptureSlave).GetField("dsFilterGraph", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(engine);
            object used = ((AsfWriterFilter)graph.Filters.Find(f => f is AsfWriterFilter)).Profile;
            engine.Stop();

            Assert.Equal(File.ReadAllText(profile), (used as WMProfile)?.Data);
        }
    }
}
