// Stand-in for the DirectShow DMO interop: the DMO wrapper filter, which hosts a DirectX Media
// Object (such as the DirectSound audio effects) as a filter with one input and one output pin.
using System;
using StandIns;

namespace DirectShowLib.DMO
{
    public static class DMOCategory
    {
        public static readonly Guid AudioEffect = new Guid("f3602b3f-0592-48df-a4cd-674721e7ebeb");
        public static readonly Guid VideoEffect = new Guid("d990ee14-776c-4723-be46-3da2f56f10b9");
    }

    public interface IDMOWrapperFilter
    {
        int Init(Guid clsidDMO, Guid catDMO);
    }

    /// <summary>The wrapper filter: after Init its pins carry the media type of the DMO's category.</summary>
    public class DMOWrapperFilter : StandInFilter, IDMOWrapperFilter
    {
        public static readonly Guid Clsid = new Guid("94297043-bd82-4dfd-b0de-8177739c6d20");

        public DMOWrapperFilter() : base("DMO Wrapper Filter", Clsid)
        {
        }

        public Guid DmoClassId { get; private set; }

        public int Init(Guid clsidDMO, Guid catDMO)
        {
            if (Pins.Count > 0)
                return HResults.Fail;

            DmoClassId = clsidDMO;
            Guid major = catDMO == DMOCategory.VideoEffect ? MediaType.Video : MediaType.Audio;
            AddPin("in0", PinDirection.Input, new AMMediaType { majorType = major });
            AddPin("out0", PinDirection.Output, new AMMediaType { majorType = major });
            return 0;
        }
    }
}
