namespace VisioForge.Types
{
    /// <summary>Rotation of the video.</summary>
    public enum VFRotateMode
    {
        // rNone (engine) and rmNone (demo) are no rotation, the same as Angle0.
        Angle0,
        rNone = Angle0,
        rmNone = Angle0,
        Angle90,
        rm90 = Angle90,
        Angle180,
        rm180 = Angle180,
        Angle270,
        rm270 = Angle270
    }
}
