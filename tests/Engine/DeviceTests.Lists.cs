using System;
using DirectShowLib;
using StandIns;
using VisioForge.Types;
using VisioForge.VideoCapture;
using Xunit;

namespace Tests.Engine
{
    public partial class DeviceTests
    {
        /// <summary>A filter with property pages of its own and no codec dialogs, as most DirectShow filters (decoders, muxers) are.</summary>
        private class PropertyPagesFilter : StandInFilter, ISpecifyPropertyPages
        {
            public PropertyPagesFilter(string name, Guid classId) : base(name, classId)
            {
            }

            public int GetPages(out Guid[] pages)
            {
                pages = new[] { ClassId };
                return 0;
            }
        }

        [Fact]
        public void DeviceLists_HoldTheChosenDevicesEntries()
        {
            // As the device handlers do: choose the device, then read the lists.
            VideoCaptureSlave engine = Engine.Create();
            engine.Video_CaptureDevice = "Stand-in Video Capture";
            Assert.Contains("640x480 RGB24", engine.Video_CaptureDevice_Formats());
            Assert.Equal(new[] { "30", "15", "25" }, engine.Video_CaptureDevice_FrameRates());
            Assert.Equal(new[] { "Microphone", "Line In", "CD Audio" }, engine.Audio_CaptureDevice_Lines());

            // The DV camcorder offers no stream formats: the previous device's entries are gone.
            engine.Video_CaptureDevice = "Stand-in DV Camcorder";
            Assert.Empty(engine.Video_CaptureDevice_Formats());
            Assert.Empty(engine.Video_CaptureDevice_FrameRates());
        }

        [Fact]
        public void SettingsButtons_FindTheFiltersPropertyPagesAsBasic()
        {
            const string name = "Stand-in Decoder With Property Pages";
            FilterRegistry.Add(name, FilterCategory.LegacyAmFilterCategory, Guid.NewGuid(), (n, id) => new PropertyPagesFilter(n, id));
            try
            {
                // The Settings button handlers ask Basic, then Format.
                Assert.True(VideoCaptureSlave.DirectShow_Filter_Has_Dialog(name, VFPropertyPage.Basic));
                Assert.False(VideoCaptureSlave.DirectShow_Filter_Has_Dialog(name, VFPropertyPage.Format));
            }
            finally
            {
                FilterRegistry.Entries.RemoveAll(e => e.Name == name);
            }
        }
    }
}
