/*
 * Keeps a list of per-ID video effect settings (a CAST denoiser, picture logos and text logos) and
 * mirrors changes to the live effects filter while capture runs. Each setter first scans
 * FEffectList for an entry with the given ID. A matching entry has its settings rewritten and,
 * when Status is Started and dsVideoEffects has its interface available, is sent through
 * effect_settings. With no match, a new entry is built after DefaultEffect, appended to the list
 * and, under the same condition, handed to the filter with +=. Video_Effects_Remove drops an ID
 * from the running filter first, then from the list; every method logs exceptions only in
 * Debug_Mode and otherwise drops them.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;

using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.VisioForge;
using VisioForge.Types;

namespace VisioForge.VideoCapture
{
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        /// <summary>
        /// Video effect: Denoise
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Video_Effects_Denoise_CAST_Parameters(int id, bool enabled, byte temporalDifferenceThreshold, byte numberOfMotionPixelsThreshold, byte strongEdgeThreshold, byte blockWidth, byte blockHeight, byte edgePixelWeight, byte nonEdgePixelWeight, byte gaussianThresholdY, byte gaussianThresholdUv, byte historyWeight)
        {
            VFVideoEffect item;
            VFVideoEffect effect;

            try
            {
                // Set once an entry with this ID is found. It decides whether a new entry must be
                // created below, so these setters never append a second entry for an ID that is
                // already listed.
                bool effectFound = false;

                // Linear search by ID. For example, with entries for IDs 2 and 5 and id = 5, the
                // loop stops at index 1 and updates that entry, while id = 7 runs through every
                // entry and falls through to the add branch.
                for (int i = 0; i < FEffectList.Count; i++)
                {
                    item = FEffectList[i];
                    if (item.smp.ID == id)
                    {
                        effectFound = true;
                        item.smp.Enabled = enabled;
                        item.smp.Type = 30; // = vfveDenoiseCAST
                        item.smp.DenoiseCAST.TemporalDifferenceThreshold = temporalDifferenceThreshold;
                        item.smp.DenoiseCAST.NumberOfMotionPixelsThreshold = numberOfMotionPixelsThreshold;
                        item.smp.DenoiseCAST.StrongEdgeThreshold = strongEdgeThreshold;
                        item.smp.DenoiseCAST.BlockWidth = blockWidth;
                        item.smp.DenoiseCAST.BlockHeight = blockHeight;
                        item.smp.DenoiseCAST.EdgePixelWeight = edgePixelWeight;
                        item.smp.DenoiseCAST.NonEdgePixelWeight = nonEdgePixelWeight;
                        item.smp.DenoiseCAST.GaussianThresholdY = gaussianThresholdY;
                        item.smp.DenoiseCAST.GaussianThresholdUV = gaussianThresholdUv;
                        item.smp.DenoiseCAST.HistoryWeight = historyWeight;

                        // The new settings reach the running filter only while Status is Started and
                        // the effects interface is available. Otherwise only the stored entry changes,
                        // and the list is the only record of it.
                        if (Status == VFVideoCaptureStatus.Started && dsVideoEffects != null && dsVideoEffects.IntfAvailable)
                        {
                            // effect_settings is used for an ID the filter already holds, while +=
                            // below is kept for new entries. The whole smp block is sent, so every
                            // field is passed again, not only the denoise values.
                            dsVideoEffects.EffectsIntf.effect_settings = item.smp;
                        }

                        // Stops at the first match; any later entry with the same ID is left
                        // untouched.
                        break;
                    }
                }

                if (!effectFound)
                {
                    effect = new VFVideoEffect();
                    // DefaultEffect runs on the fresh object first, so only the fields assigned
                    // after it override whatever it set.
                    DefaultEffect(ref effect);
                    effect.smp.ID = id;
                    effect.smp.Enabled = enabled;
                    effect.smp.Type = 30; // = vfveDenoiseCAST
                    effect.smp.DenoiseCAST.TemporalDifferenceThreshold = temporalDifferenceThreshold;
                    effect.smp.DenoiseCAST.NumberOfMotionPixelsThreshold = numberOfMotionPixelsThreshold;
                    effect.smp.DenoiseCAST.StrongEdgeThreshold = strongEdgeThreshold;
                    effect.smp.DenoiseCAST.BlockWidth = blockWidth;
                    effect.smp.DenoiseCAST.BlockHeight = blockHeight;
                    effect.smp.DenoiseCAST.EdgePixelWeight = edgePixelWeight;
                    effect.smp.DenoiseCAST.NonEdgePixelWeight = nonEdgePixelWeight;
                    effect.smp.DenoiseCAST.GaussianThresholdY = gaussianThresholdY;
                    effect.smp.DenoiseCAST.GaussianThresholdUV = gaussianThresholdUv;
                    effect.smp.DenoiseCAST.HistoryWeight = historyWeight;
                    // Stored in the list before the filter is touched, so the effect is kept even
                    // when capture is not running.
                    FEffectList.Add(effect);

                    // Early return instead of a guarded block: nothing follows, and the entry is
                    // already in the list.
                    if (Status != VFVideoCaptureStatus.Started || dsVideoEffects == null || !dsVideoEffects.IntfAvailable)
                        return;
                    // += adds a new effect to the filter. This path is taken only when no list
                    // entry matched, so an ID already known through the list goes through
                    // effect_settings instead.
                    dsVideoEffects.EffectsIntf.effect += effect.smp;
                }
            }
            catch (Exception ex)
            {
                // Failures reach Logger only in Debug_Mode; otherwise they are swallowed and the
                // method returns normally, leaving any list change made before the exception in
                // place.
                if (this.Debug_Mode)
                {
                    Logger.Error("[VFVideoCapture::Video_Effects_Denoise] " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Video effect: Picture logo
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Video_Effects_Picture_Logo(int id, int startTime, int stopTime, bool enabled,
            string filename, uint x, uint y)
        {
            VFVideoEffect effect;
            VFVideoEffect item;

            try
            {
                bool effectFound = false;

                // Same search-then-add pattern as the denoise setter, with start and stop times
                // and a logo position added.
                for (int i = 0; i < FEffectList.Count; i++)
                {
                    item = FEffectList[i];
                    if (item.smp.ID == id)
                    {
                        effectFound = true;
                        item.smp.Enabled = enabled;
                        item.smp.StartTime = startTime;
                        item.smp.StopTime = stopTime;
                        item.smp.Type = 1; // vfveGraphicalLogo
                        item.smp.GraphicalLogo.X = x;
                        item.smp.GraphicalLogo.Y = y;
                        item.smp.GraphicalLogo.Filename = filename;
                        // The plain picture logo writes a fixed StretchMode and clears the bitmap
                        // handle, transparency and color key, so a file logo set here overwrites
                        // any bitmap settings an earlier Ex call gave this ID.
                        item.smp.GraphicalLogo.StretchMode = 3;
                        item.smp.GraphicalLogo.HBmp = 0;
                        item.smp.GraphicalLogo.TranspLevel = 0;
                        item.smp.GraphicalLogo.ColorKey = 0;
                        item.smp.GraphicalLogo.UseColorKey = false;

                        // Same live-update condition as in the denoise setter.
                        if (Status == VFVideoCaptureStatus.Started && dsVideoEffects != null && dsVideoEffects.IntfAvailable)
                        {
                            this.dsVideoEffects.EffectsIntf.effect_settings = item.smp;
                        }

                        break;
                    }
                }

                if (!effectFound)
                {
                    effect = new VFVideoEffect();
                    DefaultEffect(ref effect);
                    effect.smp.ID = id;
                    effect.smp.Enabled = enabled;
                    effect.smp.StartTime = startTime;
                    effect.smp.StopTime = stopTime;
                    effect.smp.Type = 1; // vfveGraphicalLogo
                    effect.smp.GraphicalLogo.X = x;
                    effect.smp.GraphicalLogo.Y = y;
                    effect.smp.GraphicalLogo.Filename = filename;
                    effect.smp.GraphicalLogo.StretchMode = 3;
                    effect.smp.GraphicalLogo.HBmp = 0;
                    effect.smp.GraphicalLogo.TranspLevel = 0;
                    effect.smp.GraphicalLogo.ColorKey = 0;
                    effect.smp.GraphicalLogo.UseColorKey = false;

                    FEffectList.Add(effect);

                    // The new logo reaches the filter only while Status is Started and the
                    // interface is available; otherwise it stays in the list.
                    if (Status != VFVideoCaptureStatus.Started || dsVideoEffects == null || !dsVideoEffects.IntfAvailable)
                        return;
                    dsVideoEffects.EffectsIntf.effect += effect.smp;
                }
            }
            catch (Exception ex)
            {
                if (Debug_Mode)
                {
                    Logger.Error("[VFVideoCapture::Video_Effects_Picture_Logo] " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Video effect: Picture logo (+ dynamic bitmap support)
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Video_Effects_Picture_Logo_Ex(string filename, int id, int startTime, int stopTime, bool enabled,
            uint x, uint y, System.Drawing.Bitmap bitmap, int transparencyLevel, System.Drawing.Color colorKey, bool useColorKey)
        {
            VFVideoEffect effect;
            VFVideoEffect item;

            try
            {
                bool effectFound = false;

                // Unlike the plain logo setter, this version also carries an optional in-memory
                // bitmap, a transparency level and a color key.
                for (int i = 0; i < FEffectList.Count; i++)
                {
                    item = FEffectList[i];
                    if (item.smp.ID == id)
                    {
                        effectFound = true;
                        item.smp.Enabled = enabled;
                        item.smp.StartTime = startTime;
                        item.smp.StopTime = stopTime;
                        item.smp.Type = 1; // vfveGraphicalLogo
                        item.smp.GraphicalLogo.X = x;
                        item.smp.GraphicalLogo.Y = y;
                        item.smp.GraphicalLogo.Filename = filename;
                        item.smp.GraphicalLogo.StretchMode = 3;

                        // The handle an earlier call made for this ID is freed before it is
                        // replaced (under Mono there is no GDI to free it in).
                        if (item.smp.GraphicalLogo.HBmp != 0 && !Helper.IsMono)
                        {
                            // The stored int is widened back to an IntPtr so DeleteObject can
                            // release the GDI bitmap that GetHbitmap made in an earlier call.
                            DeleteObject(new IntPtr(item.smp.GraphicalLogo.HBmp));
                        }

                        // A null bitmap leaves HBmp at 0, the same value the plain logo setter
                        // writes.
                        if (bitmap != null)
                        {
                            // GetHbitmap creates a new GDI bitmap on every call. The entry holds
                            // it until the next call for the same ID frees it in the step above.
                            item.smp.GraphicalLogo.HBmp = bitmap.GetHbitmap().ToInt32();
                        }
                        else
                        {
                            item.smp.GraphicalLogo.HBmp = 0;
                        }
                        // transparencyLevel is stored as given, with no range check.
                        item.smp.GraphicalLogo.TranspLevel = transparencyLevel;
                        // ToArgb packs the color into one int with alpha in the top byte. For
                        // example, Color.Red becomes 0xFFFF0000, which is -65536 as an int.
                        item.smp.GraphicalLogo.ColorKey = colorKey.ToArgb();
                        item.smp.GraphicalLogo.UseColorKey = useColorKey;

                        if (Status == VFVideoCaptureStatus.Started && dsVideoEffects != null && dsVideoEffects.IntfAvailable)
                        {
                            dsVideoEffects.EffectsIntf.effect_settings = item.smp;
                        }

                        break;
                    }
                }

                if (!effectFound)
                {
                    effect = new VFVideoEffect();
                    DefaultEffect(ref effect);
                    effect.smp.ID = id;
                    effect.smp.Enabled = enabled;
                    effect.smp.StartTime = startTime;
                    effect.smp.StopTime = stopTime;
                    effect.smp.Type = 1; // vfveGraphicalLogo
                    effect.smp.GraphicalLogo.X = x;
                    effect.smp.GraphicalLogo.Y = y;
                    effect.smp.GraphicalLogo.Filename = filename;
                    effect.smp.GraphicalLogo.StretchMode = 3;

                    // A new entry has no earlier handle, so nothing needs freeing before one is
                    // created.
                    if (bitmap != null)
                    {
                        effect.smp.GraphicalLogo.HBmp = bitmap.GetHbitmap().ToInt32();
                    }
                    else
                    {
                        effect.smp.GraphicalLogo.HBmp = 0;
                    }

                    effect.smp.GraphicalLogo.TranspLevel = transparencyLevel;
                    effect.smp.GraphicalLogo.ColorKey = colorKey.ToArgb();
                    effect.smp.GraphicalLogo.UseColorKey = useColorKey;

                    // Stored before the live check, so the entry and its bitmap handle exist even
                    // when capture is not running.
                    FEffectList.Add(effect);

                    if (Status != VFVideoCaptureStatus.Started || dsVideoEffects == null || !dsVideoEffects.IntfAvailable)
                        return;
                    this.dsVideoEffects.EffectsIntf.effect += effect.smp;
                }
            }
            catch (Exception ex)
            {
                if (Debug_Mode)
                {
                    Logger.Error("[VFVideoCapture::Video_Effects_Picture_Logo_Ex] " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Remove specified video effect.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Video_Effects_Remove(int id)
        {
            try
            {
                // The filter is asked to drop the ID before the list is searched. This happens
                // even when no list entry has that ID.
                if (Status == VFVideoCaptureStatus.Started && dsVideoEffects != null && dsVideoEffects.IntfAvailable)
                {
                    // -= takes the bare ID, whereas += takes the whole settings block.
                    dsVideoEffects.EffectsIntf.effect -= id;
                }

                // Only the first entry with this ID is removed.
                for (int i = 0; i < FEffectList.Count; i++)
                {
                    if (FEffectList[i].smp.ID == id)
                    {
                        // Breaking right after RemoveAt means the shifted indices are never
                        // walked. With IDs 2, 5 and 9 and id = 5, the list becomes 2, 9.
                        FEffectList.RemoveAt(i);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                if (Debug_Mode)
                {
                    // Unlike the other catch blocks, this message prefix comes from the resource
                    // strings.
                    Logger.Error(Resources.Resources.E_Video_Effects_Remove + ex.Message);
                }
            }
        }

        /// <summary>
        /// Video effect: Text logo
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Video_Effects_Text_Logo(int id, int startTime, int stopTime, bool enabled,
            string text, int x, int y, bool transparentBg, 
            string fontName, int fontSize, 
            bool fontBold, bool fontItalic, bool fontUnderline, bool fontStrikeOut,
            Color fontColor, Color backgroundColor)
        {
            VFVideoEffect effect;
            VFVideoEffect item;

            try
            {
                bool effectFound = false;

                // Text logos share one ID space with picture logos and the denoiser. Calling this
                // with a picture logo's ID overwrites that entry's Type and turns it into a text
                // logo.
                for (int i = 0; i < FEffectList.Count; i++)
                {
                    item = FEffectList[i];
                    if (item.smp.ID == id)
                    {
                        effectFound = true;
                        item.smp.Enabled = enabled;
                        item.smp.StartTime = startTime;
                        item.smp.StopTime = stopTime;
                        item.smp.Type = 0; // vfveTextLogo
                        item.smp.TextLogo.Text = text;
                        // X and Y are signed ints here, unlike the uint coordinates of the picture
                        // logo setters.
                        item.smp.TextLogo.X = x;
                        item.smp.TextLogo.Y = y;
                        item.smp.TextLogo.TransparentBg = transparentBg;
                        item.smp.TextLogo.FontName = fontName;
                        item.smp.TextLogo.FontSize = fontSize;
                        item.smp.TextLogo.FontItalic = fontItalic;
                        item.smp.TextLogo.FontBold = fontBold;
                        item.smp.TextLogo.FontUnderline = fontUnderline;
                        item.smp.TextLogo.FontStrikeout = fontStrikeOut;
                        // Both colors go through ToArgb, so alpha is sent along with red, green
                        // and blue. For example, Color.White becomes -1.
                        item.smp.TextLogo.FontColor = fontColor.ToArgb();
                        item.smp.TextLogo.BGColor = backgroundColor.ToArgb();

                        if (Status == VFVideoCaptureStatus.Started && dsVideoEffects != null && dsVideoEffects.IntfAvailable)
                        {
                            dsVideoEffects.EffectsIntf.effect_settings = item.smp;
                        }

                        break;
                    }
                }

                if (!effectFound)
                {
                    effect = new VFVideoEffect();
                    DefaultEffect(ref effect);
                    effect.smp.ID = id;
                    effect.smp.Enabled = enabled;

                    effect.smp.StartTime = startTime;
                    effect.smp.StopTime = stopTime;
                    effect.smp.Type = 0; // vfveTextLogo
                    effect.smp.TextLogo.Text = text;
                    effect.smp.TextLogo.X = x;
                    effect.smp.TextLogo.Y = y;
                    effect.smp.TextLogo.TransparentBg = transparentBg;
                    effect.smp.TextLogo.FontName = fontName;
                    effect.smp.TextLogo.FontSize = fontSize;
                    effect.smp.TextLogo.FontItalic = fontItalic;
                    effect.smp.TextLogo.FontBold = fontBold;
                    effect.smp.TextLogo.FontUnderline = fontUnderline;
                    effect.smp.TextLogo.FontStrikeout = fontStrikeOut;
                    effect.smp.TextLogo.FontColor = fontColor.ToArgb();
                    effect.smp.TextLogo.BGColor = backgroundColor.ToArgb();
                    // Added to the list before the running state is checked, as in the other
                    // setters.
                    FEffectList.Add(effect);

                    // Same condition as in the other methods, split in two. When Status is not
                    // Started the effect stays only in the list.
                    if (Status != VFVideoCaptureStatus.Started)
                        return;
                    // добавляем к видео обработчику
                    if (dsVideoEffects != null && dsVideoEffects.IntfAvailable)
                        dsVideoEffects.EffectsIntf.effect += effect.smp;
                }
            }
            catch (Exception ex)
            {
                if (Debug_Mode)
                {
                    Logger.Error("[VFVideoCapture::Video_Effects_Text_Logo] " + ex.Message);
                }
            }
        }
    }
}
