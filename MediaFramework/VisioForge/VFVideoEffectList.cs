using System.Collections.Generic;
using VisioForge.Types;

namespace VisioForge.MediaFramework.VisioForge
{
    /// <summary>
    /// An unchangeable list of video effects, one per ID, as the effects filter holds it:
    /// adding an effect gives a new list with it appended (or replacing the one of its ID),
    /// subtracting an ID gives a new list without it.
    /// </summary>
    public sealed class VFVideoEffectList
    {
        private readonly List<VFVideoEffectSimple> items;

        public static readonly VFVideoEffectList Empty = new VFVideoEffectList(new List<VFVideoEffectSimple>());

        private VFVideoEffectList(List<VFVideoEffectSimple> items)
        {
            this.items = items;
        }

        /// <summary>The effects in the order they were added.</summary>
        public IReadOnlyList<VFVideoEffectSimple> Items => items;

        public static VFVideoEffectList operator +(VFVideoEffectList list, VFVideoEffectSimple effect)
        {
            var items = new List<VFVideoEffectSimple>((list ?? Empty).items);
            int index = items.FindIndex(e => e.ID == effect.ID);
            if (index >= 0)
                items[index] = effect;
            else
                items.Add(effect);
            return new VFVideoEffectList(items);
        }

        public static VFVideoEffectList operator -(VFVideoEffectList list, int id)
        {
            var items = new List<VFVideoEffectSimple>((list ?? Empty).items);
            items.RemoveAll(e => e.ID == id);
            return new VFVideoEffectList(items);
        }
    }
}
