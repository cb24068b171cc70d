using VisioForge.Types;

namespace VisioForge.MediaFramework.VisioForge
{
    /// <summary>The engine's resize / crop / rotate filter: settings take effect on Apply.</summary>
    public interface IVFResize
    {
        int SetCrop(int left, int top, int right, int bottom);

        int SetResize(int sourceWidth, int sourceHeight, int width, int height, VFResizeMode mode, bool letterBox);

        int SetRotate(VFRotateMode mode);

        int Apply();
    }
}
