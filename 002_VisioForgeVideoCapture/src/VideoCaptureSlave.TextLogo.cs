using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using VisioForge.MediaFramework.VisioForge;
using VisioForge.Types;

namespace VisioForge.VideoCapture
{
	/// <summary>
	/// Slave (without window management) audio video capture routines.
	/// </summary>
	/// <remarks>
	/// <para>Use this class for fully headless video captures operations without window management. Slave does not create any windows and do not draw graphics. Screen capture is not present in slave.</para>
	/// <para>Please note that this DirectShow capture is slow to initialize from -> to RUN states. 
	/// Its recommended to initialize the capture only once and after just start/stop capture.</para>
	/// <para>This engine can be used to create custom DirectShow audio / video capture using our SDK.</para>
	/// </remarks>
	public sealed partial class VideoCaptureSlave : IDisposable
	{
		/// <summary>
		/// Add new text logo.
		/// </summary>
		/// <param name="id">Unique ID</param>
		/// <param name="enabled">Is effect enabled?</param>
		/// <param name="startTime">Start time (milliseconds)</param>
		/// <param name="stopTime">Stop time (milliseconds)</param>
		/// <param name="text">Text</param>
		/// <param name="x">X position</param>
		/// <param name="y">Y position</param>
		/// <param name="fontName">Font name</param>
		/// <param name="fontSize">Font size</param>
		/// <param name="bold">Is font bold?</param>
		/// <param name="italic">Is font italic?</param>
		/// <param name="underline">Is font underline?</param>
		/// <param name="strikeOut">Is font strike-out?</param>
		/// <param name="fontColor">Font color</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Video_Effects_Text_Logo(int id, int startTime, int stopTime, bool enabled, string text, int x, int y, string fontName, int fontSize, bool bold, bool italic, bool underline, bool strikeOut, Color fontColor)
		{
			try
			{
				bool found = false;
				// The search is by ID and stops at the first match. If the list ever held
				// duplicate IDs, only the earliest entry would be updated.
				for (int i = 0; i < this.FEffectList.Count; i++)
				{
					VFVideoEffect effect = this.FEffectList[i];
					if (effect.smp.ID != id)
					{
						continue;
					}
					found = true;
					effect.smp.Enabled = enabled;
					effect.smp.StartTime = startTime;
					effect.smp.StopTime = stopTime;
					// Type 0 is set on both the update path and the insert path, so an existing
					// entry with this ID is rewritten the same way a new one is built.
					effect.smp.Type = 0;
					effect.smp.TextLogo.Text = text;
					effect.smp.TextLogo.X = x;
					effect.smp.TextLogo.Y = y;
					// Every call resets the background to transparent, white and Transp 0. This
					// overwrites anything set earlier through
					// Video_Effects_Text_Logo_Parameters_Text or
					// Video_Effects_Text_Logo_Parameters_Transparency, so call those after this
					// method.
					effect.smp.TextLogo.TransparentBg = true;
					effect.smp.TextLogo.FontName = fontName;
					effect.smp.TextLogo.FontSize = fontSize;
					effect.smp.TextLogo.FontItalic = italic;
					effect.smp.TextLogo.FontBold = bold;
					effect.smp.TextLogo.FontUnderline = underline;
					effect.smp.TextLogo.FontStrikeout = strikeOut;
					effect.smp.TextLogo.FontColor = fontColor.ToArgb();
					effect.smp.TextLogo.BGColor = Color.White.ToArgb();
					effect.smp.TextLogo.Transp = 0;
					// The live filter is touched only while capturing and only when its interface
					// is available. Otherwise the change is kept in FEffectList alone.
					if (Status == VFVideoCaptureStatus.Started && this.dsVideoEffects != null && this.dsVideoEffects.IntfAvailable)
					{
						this.dsVideoEffects.EffectsIntf.effect_settings = effect.smp;
					}
					break;
				}
				if (!found)
				{
					VFVideoEffect newEffect = new VFVideoEffect();
					// DefaultEffect runs first so that the fields assigned below are not
					// overwritten by defaults. Any field not assigned here keeps its default
					// value.
					DefaultEffect(ref newEffect);
					newEffect.smp.ID = id;
					newEffect.smp.Enabled = enabled;
					newEffect.smp.StartTime = startTime;
					newEffect.smp.StopTime = stopTime;
					newEffect.smp.Type = 0;
					newEffect.smp.TextLogo.Text = text;
					newEffect.smp.TextLogo.X = x;
					newEffect.smp.TextLogo.Y = y;
					newEffect.smp.TextLogo.TransparentBg = true;
					newEffect.smp.TextLogo.FontName = fontName;
					newEffect.smp.TextLogo.FontSize = fontSize;
					newEffect.smp.TextLogo.FontItalic = italic;
					newEffect.smp.TextLogo.FontBold = bold;
					newEffect.smp.TextLogo.FontUnderline = underline;
					newEffect.smp.TextLogo.FontStrikeout = strikeOut;
					newEffect.smp.TextLogo.FontColor = fontColor.ToArgb();
					newEffect.smp.TextLogo.BGColor = Color.White.ToArgb();
					newEffect.smp.TextLogo.Transp = 0;
					this.FEffectList.Add(newEffect);
					// A new entry is handed to the filter through AddEffectListener rather than by
					// assigning effect_settings, which is how the update path sends an existing
					// entry.
					if (Status == VFVideoCaptureStatus.Started && this.dsVideoEffects != null && this.dsVideoEffects.IntfAvailable)
					{
						AddEffectListener(this.dsVideoEffects.EffectsIntf, newEffect.smp);
					}
				}
			}
			catch (Exception ex)
			{
				// Exceptions never leave this method. Outside Debug_Mode a failure is silent, and
				// the list may be left partly updated.
				if (this.Debug_Mode)
				{
					VideoCaptureSlave.Logger.Error(GetTextLogoPlusName() + ex.Message);
				}
			}
		}

		/// <summary>
		/// Sets new parameters for text logo.
		/// </summary>
		/// <param name="id">Unique ID</param>
		/// <param name="mode">Border mode</param>
		/// <param name="innerColor">Inner border color</param>
		/// <param name="outerColor">Outer border color</param>
		/// <param name="innerSize">Inner border size</param>
		/// <param name="outerSize">Outer border size</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Video_Effects_Text_Logo_Parameters_Effect(int id, VFTextEffectMode mode, Color innerColor, Color outerColor, int innerSize, int outerSize)
		{
			try
			{
				// This and every other Parameters method does nothing if no effect has this ID, so
				// Video_Effects_Text_Logo must be called first to create the entry.
				for (int i = 0; i < this.FEffectList.Count; i++)
				{
					VFVideoEffect effect = this.FEffectList[i];
					if (effect.smp.ID == id)
					{
						// The enum is stored as its integer value, so the enum's numeric values
						// must stay in step with what the filter expects.
						effect.smp.TextLogo.BorderMode = (int)mode;
						effect.smp.TextLogo.InnerBorderColor = innerColor.ToArgb();
						effect.smp.TextLogo.InnerBorderSize = innerSize;
						effect.smp.TextLogo.OuterBorderColor = outerColor.ToArgb();
						effect.smp.TextLogo.OuterBorderSize = outerSize;
						// The filter is pushed the whole settings block, not just the border
						// fields, so every stored field is resent on each change.
						if (Status == VFVideoCaptureStatus.Started && this.dsVideoEffects != null)
						{
							if (this.dsVideoEffects.IntfAvailable)
							{
								this.dsVideoEffects.EffectsIntf.effect_settings = effect.smp;
							}
						}
						break;
					}
				}
			}
			catch (Exception ex)
			{
				if (this.Debug_Mode)
				{
					VideoCaptureSlave.Logger.Error(GetTextLogoPlusEffectParametersName() + ex.Message);
				}
			}
		}

		/// <summary>
		/// Sets new parameters for text logo.
		/// </summary>
		/// <param name="id">Unique ID</param>
		/// <param name="gradientEnabled">Is gradient enabled?</param>
		/// <param name="mode">Gradient mode</param>
		/// <param name="color1">First color</param>
		/// <param name="color2">Second color</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Video_Effects_Text_Logo_Parameters_Gradient(int id, bool gradientEnabled, VFTextGradientMode mode, Color color1, Color color2)
		{
			try
			{
				for (int i = 0; i < this.FEffectList.Count; i++)
				{
					VFVideoEffect effect = this.FEffectList[i];
					if (effect.smp.ID == id)
					{
						effect.smp.TextLogo.Gradient = gradientEnabled;
						effect.smp.TextLogo.GradientMode = (int)mode;
						effect.smp.TextLogo.GradientColor1 = color1.ToArgb();
						effect.smp.TextLogo.GradientColor2 = color2.ToArgb();
						if (Status == VFVideoCaptureStatus.Started && this.dsVideoEffects != null)
						{
							if (this.dsVideoEffects.IntfAvailable)
							{
								this.dsVideoEffects.EffectsIntf.effect_settings = effect.smp;
							}
						}
						break;
					}
				}
			}
			catch (Exception ex)
			{
				if (this.Debug_Mode)
				{
					VideoCaptureSlave.Logger.Error(GetTextLogoPlusGradientParametersName() + ex.Message);
				}
			}
		}

		/// <summary>
		/// Sets properties of the text rect.
		/// </summary>
		/// <param name="id">Unique ID</param>
		/// <param name="rectEnabled">Set to true to enable text rect; otherwise, false.</param>
		/// <param name="rectWidth">Text rect width</param>
		/// <param name="rectHeight">Text rect height</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Video_Effects_Text_Logo_Parameters_Rect(int id, bool rectEnabled, int rectWidth, int rectHeight)
		{
			try
			{
				for (int i = 0; i < this.FEffectList.Count; i++)
				{
					VFVideoEffect effect = this.FEffectList[i];
					if (effect.smp.ID == id)
					{
						// When disabled, the rect size is stored as 0 by 0 whatever width and
						// height were passed. Re-enabling needs the sizes to be passed again.
						if (rectEnabled)
						{
							effect.smp.TextLogo.RectWidth = rectWidth;
							effect.smp.TextLogo.RectHeight = rectHeight;
						}
						else
						{
							effect.smp.TextLogo.RectWidth = 0;
							effect.smp.TextLogo.RectHeight = 0;
						}
						if (Status == VFVideoCaptureStatus.Started && this.dsVideoEffects != null)
						{
							if (this.dsVideoEffects.IntfAvailable)
							{
								this.dsVideoEffects.EffectsIntf.effect_settings = effect.smp;
							}
						}
						break;
					}
				}
			}
			catch (Exception ex)
			{
				if (this.Debug_Mode)
				{
					VideoCaptureSlave.Logger.Error(GetTextLogoPlusRectParametersName() + ex.Message);
				}
			}
		}

		/// <summary>
		/// Sets properties of the DateTime mode.
		/// </summary>
		/// <param name="id">Unique ID</param>
		/// <param name="enabled">Set to true to enable date/time text; otherwise, false.</param>
		/// <param name="mask">Date/time format mask. <a href='http://msdn.microsoft.com/en-us/library/8kb3ddd4.aspx'>Read more</a></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Video_Effects_Text_Logo_Parameters_DateTimeMode(int id, bool enabled, string mask)
		{
			try
			{
				for (int i = 0; i < this.FEffectList.Count; i++)
				{
					VFVideoEffect effect = this.FEffectList[i];
					if (effect.smp.ID == id)
					{
						// The mask is stored even when the date mode is disabled, so it is kept
						// for a later call that enables it.
						effect.smp.TextLogo.DateMode = enabled;
						effect.smp.TextLogo.DateMask = mask;
						if (Status == VFVideoCaptureStatus.Started && this.dsVideoEffects != null)
						{
							if (this.dsVideoEffects.IntfAvailable)
							{
								this.dsVideoEffects.EffectsIntf.effect_settings = effect.smp;
							}
						}
						break;
					}
				}
			}
			catch (Exception ex)
			{
				if (this.Debug_Mode)
				{
					VideoCaptureSlave.Logger.Error(Resources.Resources.E_Video_Effects_Text_Logo_Plus_Parameters_Rotate + ex.Message);
				}
			}
		}

		/// <summary>
		/// Sets properties of the text rotation.
		/// </summary>
		/// <param name="id">Unique ID</param>
		/// <param name="rotationMode">Text rotation mode</param>
		/// <param name="flipMode">Text flip mode</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Video_Effects_Text_Logo_Parameters_Rotate(int id, VFTextRotationMode rotationMode, VFTextFlipMode flipMode)
		{
			try
			{
				for (int i = 0; i < this.FEffectList.Count; i++)
				{
					VFVideoEffect effect = this.FEffectList[i];
					if (effect.smp.ID == id)
					{
						effect.smp.TextLogo.RotationMode = (int)rotationMode;
						effect.smp.TextLogo.FlipMode = (int)flipMode;
						if (Status == VFVideoCaptureStatus.Started)
						{
							if (this.dsVideoEffects != null)
							{
								if (this.dsVideoEffects.IntfAvailable)
								{
									this.dsVideoEffects.EffectsIntf.effect_settings = effect.smp;
								}
							}
						}
						break;
					}
				}
			}
			catch (Exception ex)
			{
				if (this.Debug_Mode)
				{
					VideoCaptureSlave.Logger.Error(GetTextLogoPlusRotateParametersName() + ex.Message);
				}
			}
		}

		/// <summary>
		/// Sets properties of the text logo shape.
		/// </summary>
		/// <param name="id">Unique ID</param>
		/// <param name="shapeEnabled">Is shape enabled</param>
		/// <param name="type">Shape type</param>
		/// <param name="x">Shape X position</param>
		/// <param name="y">Shape Y position</param>
		/// <param name="width">Shape width</param>
		/// <param name="height">Shape height</param>
		/// <param name="color">Shape background color</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Video_Effects_Text_Logo_Parameters_Shape(int id, bool shapeEnabled, VFTextShapeType type, int x, int y, int width, int height, Color color)
		{
			try
			{
				for (int i = 0; i < this.FEffectList.Count; i++)
				{
					VFVideoEffect effect = this.FEffectList[i];
					if (effect.smp.ID == id)
					{
						// The shape fields are stored even when shapeEnabled is false, so turning
						// the shape back on reuses whatever position, size and colour were passed
						// here.
						effect.smp.TextLogo.BGShape = shapeEnabled;
						effect.smp.TextLogo.BGShapeType = (int)type;
						effect.smp.TextLogo.BGShapeX = x;
						effect.smp.TextLogo.BGShapeY = y;
						effect.smp.TextLogo.BGShapeWidth = width;
						effect.smp.TextLogo.BGShapeHeight = height;
						// Colours are stored as ARGB integers from Color.ToArgb, so the alpha
						// channel of the passed colour is kept.
						effect.smp.TextLogo.BGShapeColor = color.ToArgb();
						if (Status == VFVideoCaptureStatus.Started && this.dsVideoEffects != null && this.dsVideoEffects.IntfAvailable)
						{
							this.dsVideoEffects.EffectsIntf.effect_settings = effect.smp;
						}
						break;
					}
				}
			}
			catch (Exception ex)
			{
				if (this.Debug_Mode)
				{
					VideoCaptureSlave.Logger.Error(GetTextLogoPlusShapeParametersName() + ex.Message);
				}
			}
		}

		/// <summary>
		/// Sets properties of the text.
		/// </summary>
		/// <param name="id">Unique ID</param>
		/// <param name="backgroundTransparent">Is background transparent</param>
		/// <param name="backgroundColor">Background color</param>
		/// <param name="vertical">Is text vertical</param>
		/// <param name="rightToLeft">Is text from right to left</param>
		/// <param name="align">Text alignment</param>
		/// <param name="antialiasing">Antialiasing mode</param>
		/// <param name="drawMode">Drawing mode</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Video_Effects_Text_Logo_Parameters_Text(int id, bool backgroundTransparent, Color backgroundColor, bool vertical, bool rightToLeft, VFTextAlign align, VFTextAntialiasingMode antialiasing, VFTextDrawMode drawMode)
		{
			try
			{
				for (int i = 0; i < this.FEffectList.Count; i++)
				{
					VFVideoEffect effect = this.FEffectList[i];
					if (effect.smp.ID == id)
					{
						// These settings persist only until Video_Effects_Text_Logo is called
						// again for this ID, because that call resets the transparent background
						// and the background colour.
						effect.smp.TextLogo.TransparentBg = backgroundTransparent;
						effect.smp.TextLogo.BGColor = backgroundColor.ToArgb();
						effect.smp.TextLogo.Vertical = vertical;
						effect.smp.TextLogo.RightToLeft = rightToLeft;
						effect.smp.TextLogo.Align = (int)align;
						effect.smp.TextLogo.Antialiasing = (int)antialiasing;
						// The drawing mode enum is stored in the DrawQuality field.
						effect.smp.TextLogo.DrawQuality = (int)drawMode;
						if (Status == VFVideoCaptureStatus.Started && this.dsVideoEffects != null)
						{
							if (this.dsVideoEffects.IntfAvailable)
							{
								this.dsVideoEffects.EffectsIntf.effect_settings = effect.smp;
							}
						}
						break;
					}
				}
			}
			catch (Exception ex)
			{
				if (this.Debug_Mode)
				{
					VideoCaptureSlave.Logger.Error(GetTextLogoPlusTextParametersName() + ex.Message);
				}
			}
		}

		/// <summary>
		/// Sets properties of the text transparency.
		/// </summary>
		/// <param name="id">Unique ID</param>
		/// <param name="transparency">Text transparency</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Video_Effects_Text_Logo_Parameters_Transparency(int id, int transparency)
		{
			try
			{
				for (int i = 0; i < this.FEffectList.Count; i++)
				{
					VFVideoEffect effect = this.FEffectList[i];
					if (effect.smp.ID == id)
					{
						// The value is stored unchanged, with no range check.
						// Video_Effects_Text_Logo resets it to 0 on every call.
						effect.smp.TextLogo.Transp = transparency;
						if (Status == VFVideoCaptureStatus.Started)
						{
							if (this.dsVideoEffects != null && this.dsVideoEffects.IntfAvailable)
							{
								this.dsVideoEffects.EffectsIntf.effect_settings = effect.smp;
							}
						}
						break;
					}
				}
			}
			catch (Exception ex)
			{
				if (this.Debug_Mode)
				{
					VideoCaptureSlave.Logger.Error(GetTextLogoPlusTransparencyParametersName() + ex.Message);
				}
			}
		}
	}
}
