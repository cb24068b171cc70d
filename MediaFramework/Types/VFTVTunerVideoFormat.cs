/*
 * Each standard is a single bit, so several can be combined with bitwise OR, and AS_NONE (0) means
 * none. PAL_D is a second name with the same value as AS_PAL_D, 0x20.
 */
namespace VisioForge.Types
{
    /// <summary>Analog TV standard; same flags as DirectShow's AnalogVideoStandard (the code casts between them).</summary>
    public enum VFTVTunerVideoFormat
    {
        AS_NONE = 0x0,
        AS_NTSC_M = 0x1,
        AS_NTSC_M_J = 0x2,
        AS_NTSC_433 = 0x4,
        AS_PAL_B = 0x10,
        AS_PAL_D = 0x20,
        PAL_D = AS_PAL_D,
        AS_PAL_G = 0x40,
        AS_PAL_H = 0x80,
        AS_PAL_I = 0x100,
        AS_PAL_M = 0x200,
        AS_PAL_N = 0x400,
        AS_SECAM_B = 0x1000,
        AS_SECAM_D = 0x2000,
        AS_SECAM_G = 0x4000,
        AS_SECAM_H = 0x8000,
        AS_SECAM_K = 0x10000,
        AS_SECAM_K1 = 0x20000,
        AS_SECAM_L = 0x40000,
        AS_SECAM_L1 = 0x80000
    }
}
