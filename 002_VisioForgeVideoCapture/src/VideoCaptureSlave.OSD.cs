/*
 * Keeps a collection of on-screen-display layers and draws into them, with each layer addressed by
 * its index in FOSDLayers. Create appends a layer, and the draw methods paint images or text
 * through that layer's Graphics. GetBitmap and SetTransparency read and change single layers.
 * Clear and Delete also turn off the video renderer's mixer bitmap, but only for VMR9 or EVR.
 * Every method swallows exceptions, so callers learn of a failure only from a false return value
 * or a logged error.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Windows.Forms;
using DirectShowLib;
using VisioForge.MediaFramework.Classes;
using VisioForge.Types;
using VisioForge.VideoCapture.Resources;

namespace VisioForge.VideoCapture
{
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        /// <summary>
        /// Clear all layers
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OSD_Layers_Clear()
        {
            IVMRMixerBitmap9 imb = null;

            // The list is emptied before the renderer is touched, so layers are gone even if the
            // renderer step below fails or returns early.
            FOSDLayers.Clear();

            try
            {
                // Only VMR9 and EVR get a mixer reset, and with any other renderer Clear only
                // empties the list.
                if (Video_Renderer == VFVideoRenderer.VMR9)
                {
                    int hr;

                    VMR9AlphaBitmap alpha = new VMR9AlphaBitmap();
                    // The Disable flag stops the VMR9 mixer from blending any bitmap, and the
                    // remaining fields get neutral values: no device context or surface, an empty
                    // source rect and full opacity.
                    alpha.dwFlags = VMR9AlphaBitmapFlags.Disable;
                    alpha.hdc = IntPtr.Zero;
                    alpha.pDDS = null;

                    // set default settings
                    alpha.clrSrcKey = Color.White.ToArgb();
                    alpha.fAlpha = 1f;
                    alpha.rSrc = DsRect.FromRectangle(new Rectangle(0, 0, 0, 0));
                    // rDest is a normalized rectangle, so (0,0)-(1,1) spans the whole video frame.
                    alpha.rDest.left = 0;
                    alpha.rDest.top = 0;
                    alpha.rDest.right = 1;
                    alpha.rDest.bottom = 1;

                    // The as-cast gives null when the renderer lacks this interface, and then the
                    // error is logged and the method returns with the layers already cleared.
                    imb = dsMainScreen.dsVideoRenderer as IVMRMixerBitmap9;
                    if (imb == null)
                    {
                        Logger.Error(Resources.Resources.Unable_to_get_VMR_9_Mixer_Bitmap_interface);
                        return;
                    }

                    // A non-zero HRESULT is only logged, and nothing is thrown.
                    hr = imb.SetAlphaBitmap(ref alpha);
                    if (hr != 0)
                    {
                        Logger.Error(Resources.Resources.Unable_to_set_OSD_alpha_bitmap__VMR_9);
                    }
                }
                else if (Video_Renderer == VFVideoRenderer.EVR)
                {
                    // Nothing checks for null here, so if the cast fails the call throws and the
                    // empty catch below absorbs it.
                    MediaFoundation.EVR.IMFVideoMixerBitmap mfvimb = dsMainScreen.dsVideoRenderer as MediaFoundation.EVR.IMFVideoMixerBitmap;

                    int hr = mfvimb.ClearAlphaBitmap();
                    if (hr != 0)
                    {
                        Logger.Error((string)GetEvrAlphaBitmapErrorText());
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Create OSD layer
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool OSD_Layers_Create(int left, int top, int width, int height)
        {
            try
            {
                // The size goes to the constructor and is also set on Width and Height, and the
                // layer's id for the other methods is its index in FOSDLayers.
                VFOSDLayer newlayer = new VFOSDLayer(width, height)
                {
                    Left = left,
                    Top = top,
                    Width = width,
                    Height = height
                };

                FOSDLayers.Add(newlayer);
            }
            catch
            {
                // Any exception from building or adding the layer reports false.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Delete OSD layer
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool OSD_Layers_Delete(int id)
        {
            try
            {
                // An out-of-range id throws here and reaches the outer catch, which returns false.
                FOSDLayers.RemoveAt(id);

                // The renderer reset has its own try, so a failure there still returns true
                // because the layer is already removed.
                try
                {
                    if (Video_Renderer == VFVideoRenderer.VMR9)
                    {
                        int hr;

                        // This is the same disable request as in Clear, so the mixer overlay is
                        // switched off as a whole and not just for the deleted layer.
                        VMR9AlphaBitmap alpha = new VMR9AlphaBitmap();
                        alpha.dwFlags = VMR9AlphaBitmapFlags.Disable;
                        alpha.hdc = IntPtr.Zero;
                        alpha.pDDS = null;

                        // set default settings
                        alpha.clrSrcKey = Color.White.ToArgb();
                        alpha.fAlpha = 1f;
                        alpha.rSrc = DsRect.FromRectangle(new Rectangle(0, 0, 0, 0));
                        alpha.rDest.left = 0;
                        alpha.rDest.top = 0;
                        alpha.rDest.right = 1;
                        alpha.rDest.bottom = 1;

                        IVMRMixerBitmap9 imb = dsMainScreen.dsVideoRenderer as IVMRMixerBitmap9;
                        if (imb == null)
                        {
                            Logger.Error(Resources.Resources.Unable_to_get_VMR_9_Mixer_Bitmap_interface);
                            // True is returned because the removal succeeded, and only the
                            // renderer update is skipped.
                            return true;
                        }

                        hr = imb.SetAlphaBitmap(ref alpha);
                        if (hr != 0)
                        {
                            Logger.Error(Resources.Resources.Unable_to_set_OSD_alpha_bitmap__VMR_9);
                        }
                    }
                    else if (Video_Renderer == VFVideoRenderer.EVR)
                    {
                        MediaFoundation.EVR.IMFVideoMixerBitmap mfvimb = dsMainScreen.dsVideoRenderer as MediaFoundation.EVR.IMFVideoMixerBitmap;

                        // The HRESULT is ignored here, unlike in Clear, where it is logged.
                        mfvimb.ClearAlphaBitmap();
                    }
                }
                catch
                {
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Draw image from file
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool OSD_Layers_Draw_ImageFromFile(int id, string filename, int left, int top,
            bool useColorKey, Color colorKey)
        {
            // The zero sizes choose the main method's defaults, so the whole image is drawn at its
            // own size with its top-left at (left, top).
            return OSD_Layers_Draw_ImageFromFileMain(id, filename, 0, 0, 0, 0, left, top, 0, 0, useColorKey, colorKey);
        }

        /// <summary>
        /// Draw image from file
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool OSD_Layers_Draw_ImageFromFileEx(int id, string filename, int srcLeft, int srcTop, int srcWidth, int srcHeight,
            int destLeft, int destTop, int destWidth, int destHeight, bool useColorKey, Color colorKey)
        {
            // The values pass through unchanged, so a zero srcWidth or destWidth still chooses the
            // whole-image or natural-size path.
            return OSD_Layers_Draw_ImageFromFileMain(id, filename, srcLeft, srcTop, srcWidth, srcHeight, destLeft, destTop, destWidth, destHeight, useColorKey, colorKey);
        }

        /// <summary>
        /// Draw image from file
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool OSD_Layers_Draw_ImageFromFileMain(int id, string filename, int srcLeft, int srcTop, int srcWidth, int srcHeight, 
            int destLeft, int destTop, int destWidth, int destHeight, bool useColorKey, Color colorKey)
        {
            var destRect = new Rectangle();
            bool drawn = true;

            try
            {
                // A failure to load the file, create the attributes or draw makes this method
                // return false.
                Bitmap bmp = new Bitmap(filename);
                ImageAttributes imageAttr = new ImageAttributes();

                try
                {
                    // An invalid id throws inside the inner try, so drawn becomes false while the
                    // bitmap and attributes are still disposed below.
                    VFOSDLayer l = FOSDLayers[id];

                    // Only destWidth is tested, and when it is non-zero destHeight is used as
                    // given. For example, a 200x100 file with destLeft 10, destTop 20 and
                    // destWidth 0 gives the rect (10,20,200,100), drawn unscaled.
                    if (destWidth != 0)
                    {
                        destRect.X = destLeft;
                        destRect.Y = destTop;
                        destRect.Width = destWidth;
                        destRect.Height = destHeight;
                    }
                    else
                    {
                        destRect.X = destLeft;
                        destRect.Y = destTop;
                        destRect.Width = bmp.Width;
                        destRect.Height = bmp.Height;
                    }

                    if (useColorKey)
                    {
                        // Passing the same colour as both the low and the high key makes exactly
                        // that colour transparent.
                        imageAttr.SetColorKey(colorKey, colorKey, ColorAdjustType.Bitmap);
                    }
                    else
                    {
                        // The attributes are disposed and nulled so DrawImage gets no attributes
                        // and the cleanup below skips them.
                        imageAttr.Dispose();
                        imageAttr = null;
                    }

                    // Only srcWidth is tested, and when it is non-zero srcHeight is used as given
                    // and that source region is scaled into destRect.
                    if (srcWidth != 0)
                    {
                        l.Graphics.DrawImage(bmp, destRect, srcLeft, srcTop, srcWidth, srcHeight, GraphicsUnit.Pixel, imageAttr);
                    }
                    else
                    {
                        l.Graphics.DrawImage(bmp, destRect, 0, 0, bmp.Width, bmp.Height, GraphicsUnit.Pixel, imageAttr);
                    }
                }
                catch
                {
                    drawn = false;
                }

                // This line is reached whether or not drawing succeeded, because the inner catch
                // only records the failure.
                bmp.Dispose();

                if (imageAttr != null)
                {
                    imageAttr.Dispose();
                }
                return drawn;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Draw text
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool OSD_Layers_Draw_Text(int id, int left, int top, string text, Font font, Color color)
        {
            try
            {
                VFOSDLayer l = FOSDLayers[id];

                // The point is the top-left corner where the text layout starts.
                PointF point = new PointF(left, top);
                SolidBrush systemBrush = new SolidBrush(color);

                // An invalid id, a null font or a drawing error makes the method return false.
                l.Graphics.DrawString(text, font, systemBrush, point);

                systemBrush.Dispose();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Get layer bitmap
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool OSD_Layers_GetBitmap(int id, out Bitmap bitmap)
        {
            // The out value is set before the try so it is null whenever the method returns false.
            bitmap = null;

            try
            {
                VFOSDLayer l = FOSDLayers[id];

                // This hands back the layer's own Bitmap object, so drawing on or disposing it
                // affects the layer itself.
                bitmap = l.Bitmap;
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Set transparency for layer
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool OSD_Layers_SetTransparency(int id, byte value)
        {
            try
            {
                // An invalid id throws here and returns false with no layer changed.
                VFOSDLayer l = FOSDLayers[id];

                if (value > 255)
                {
                    l.Transparency = 255;
                }
                else if (value < 0)
                {
                    l.Transparency = 0;
                }
                else
                {
                    l.Transparency = value;
                }
            }
            catch
            {
                return false;
            }

            return true;
        }
    }
}
