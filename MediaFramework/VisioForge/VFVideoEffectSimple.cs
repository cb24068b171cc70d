/*
 * Describes one video effect in a layout the native effects filter can read: its id, type code,
 * enable flag and time window, generic integer and double parameters, and four nested groups for
 * the blend deinterlace, CAST denoise, picture logo and text logo settings. Every struct uses
 * sequential layout, and the logo structs marshal their strings as UTF-16.
 */
using System.Runtime.InteropServices;

namespace VisioForge.MediaFramework.VisioForge
{
    /// <summary>
    /// Settings of one video effect as the effects filter takes them: id, type code, time window, the generic
    /// amounts, and the groups of the logo, deinterlace and denoise effects.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct VFVideoEffectSimple
    {
        /// <summary>
        /// Fields are marshalled in declaration order, so reordering or retyping any field,
        /// including those in the nested structs, changes the layout the filter sees.
        /// </summary>
        public int ID;
        public int Type;
        /// <summary>
        /// A bool field marshals by default as a 4-byte Win32 BOOL, not as one byte; this holds for
        /// every bool here.
        /// </summary>
        public bool Enabled;
        public long StartTime;
        public long StopTime;

        public int AmountI;
        public int MinI;
        public int MaxI;
        public double AmountD;
        public double ScaleD;
        public int TurbulenceI;
        public int SizeI;
        public int SeamI;
        public int FactorI;
        public int InferenceI;
        public int StyleI;

        public byte DeintCAVTThreshold;
        public byte DeintTriangleWeight;
        public byte DenoiseAdaptiveThreshold;
        public byte DenoiseAdaptiveBlurMode;

        /// <summary>
        /// The nested structs are embedded inline rather than as pointers, so their full size
        /// counts toward the outer layout.
        /// </summary>
        public DeintBlendSettings DeintBlend;
        public DenoiseCASTSettings DenoiseCAST;
        public GraphicalLogoSettings GraphicalLogo;
        public TextLogoSettings TextLogo;

        /// <summary>Blend deinterlace settings.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DeintBlendSettings
        {
            public byte BlendThresh1;
            public byte BlendThresh2;
            public double BlendConstants1;
            public double BlendConstants2;
        }

        /// <summary>CAST denoise settings.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DenoiseCASTSettings
        {
            public byte TemporalDifferenceThreshold;
            public byte NumberOfMotionPixelsThreshold;
            public byte StrongEdgeThreshold;
            public byte BlockWidth;
            public byte BlockHeight;
            public byte EdgePixelWeight;
            public byte NonEdgePixelWeight;
            public byte GaussianThresholdY;
            public byte GaussianThresholdUV;
            public byte HistoryWeight;
        }

        /// <summary>Picture logo settings: a file or a bitmap handle, its place and transparency.</summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct GraphicalLogoSettings
        {
            public uint X;
            public uint Y;
            /// <summary>
            /// Marshalled as a pointer to a null-terminated UTF-16 string.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)] public string Filename;
            /// <summary>
            /// The bitmap handle is held in a 32-bit int.
            /// </summary>
            public int HBmp;
            public int TranspLevel;
            public bool UseColorKey;
            public int ColorKey;
            public int StretchMode;
        }

        /// <summary>Text logo settings: text, font, colours, background, border, gradient, shape and date mode.</summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct TextLogoSettings
        {
            public int X;
            public int Y;
            /// <summary>
            /// Text and FontName are each marshalled as a pointer to a null-terminated UTF-16
            /// string.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)] public string Text;
            [MarshalAs(UnmanagedType.LPWStr)] public string FontName;
            public int FontSize;
            public bool FontBold;
            public bool FontItalic;
            public bool FontUnderline;
            public bool FontStrikeout;
            public int FontColor;
            public bool TransparentBg;
            public int BGColor;
            public int Transp;
            public bool RightToLeft;
            public bool Vertical;
            public int Align;
            public int DrawQuality;
            public int Antialiasing;
            public int RectWidth;
            public int RectHeight;
            public int BorderMode;
            public int InnerBorderColor;
            public int OuterBorderColor;
            public int InnerBorderSize;
            public int OuterBorderSize;
            public bool Gradient;
            public int GradientMode;
            public int GradientColor1;
            public int GradientColor2;
            public int RotationMode;
            public int FlipMode;
            public bool BGShape;
            public int BGShapeType;
            public int BGShapeX;
            public int BGShapeY;
            public int BGShapeWidth;
            public int BGShapeHeight;
            public int BGShapeColor;
            public bool DateMode;
            /// <summary>
            /// Also marshalled as a UTF-16 string pointer, like Text and FontName.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)] public string DateMask;
        }
    }
}
