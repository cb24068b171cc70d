using System;
using System.Collections.Generic;
using DirectShowLib;
using VisioForge.MediaFramework.AudioEffects;
using VisioForge.MediaFramework.VisioForge;

namespace VisioForge.MediaFramework.Classes
{
    /// <summary>
    /// The audio effects (DSP) filter and its list of effects. The list outlives the filter: it is
    /// kept between runs and handed to each new filter by Filters_Fill.
    /// </summary>
    public class DSAudioEffects : DSBaseFilter
    {
        /// <summary>CLSID of the audio effects filter.</summary>
        public static readonly Guid CLSID_AudioEffects = new Guid("086a44a2-1557-4404-a39a-a1aea56e882d");

        private readonly List<VFDSPFilter> filters = new List<VFDSPFilter>();

        private IVFAudioEffects intf;

        public DSAudioEffects()
        {
            Name = "VisioForge Audio Effects";
        }

        /// <summary>The effect at the position (its ID).</summary>
        public VFDSPFilter this[int index] => filters[index];

        /// <summary>The names of the equalizer presets.</summary>
        public List<string> EqualizerPresets => VFEqualizerPresets.Names();

        /// <summary>Creates the filter and adds it to the graph; false when that fails.</summary>
        public bool Init(IFilterGraph2 graph)
        {
            return InitCLSID(graph, CLSID_AudioEffects);
        }

        /// <summary>Gets the filter's effects interface; false when the filter has none.</summary>
        public bool InitIntf()
        {
            intf = Filter as IVFAudioEffects;
            return intf != null;
        }

        /// <summary>Appends the effect; its position in the list is its ID. A running filter gets it at once.</summary>
        public void Filters_Add(VFDSPFilter filter)
        {
            filters.Add(filter);
            intf?.add_filter(filter);
        }

        public int Filters_Count()
        {
            return filters.Count;
        }

        public VFDSPFilter Filters_Get(int index)
        {
            return filters[index];
        }

        /// <summary>Hands the whole list to the filter, replacing what it had.</summary>
        public void Filters_Fill()
        {
            if (intf == null)
                return;

            intf.clear_filters();
            foreach (VFDSPFilter filter in filters)
                intf.add_filter(filter);
        }

        /// <summary>Takes the effects out of the filter; the list is kept for the next run.</summary>
        public void Filters_Clear()
        {
            intf?.clear_filters();
        }

        /// <summary>Removes all effects, from the list and from the filter.</summary>
        public void Filters_RemoveAll()
        {
            filters.Clear();
            intf?.clear_filters();
        }

        /// <summary>Takes the effects out of the filter, then removes the filter from its graph.</summary>
        public override void Clear()
        {
            Filters_Clear();
            intf = null;
            base.Clear();
        }
    }
}
