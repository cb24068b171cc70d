/*
 * Finds DirectShow filters with at least normal merit that have input and output pins for the
 * listed video media types. It records the friendly name of each such filter that is not on the
 * trusted list, and the getter hands back that same list. The remaining public methods wrap
 * property-page helpers and the merit manager, and turn any exception into a neutral result. Two
 * more methods convert the seeking interface's current position, in 100-nanosecond units, into
 * frames or milliseconds.
 */
using DirectShowLib;
using System;
using System.Collections.Generic;

namespace VisioForge.VideoCapture
{
    using System.Runtime.InteropServices.ComTypes;

    using VisioForge.MediaFramework.DS;
    using VisioForge.Types;

    /// <summary>
    /// Class for the VisioForge video capture component
    /// </summary>
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        #region DirectShow

        /// <summary>
        /// Method fills list of problem / bad filters.
        /// </summary>
        public void DirectShow_Filters_ProblemFilters_Fill()
        {           
            // Clearing first makes each call rebuild the list instead of appending to the previous
            // result. Two registered filters that share one untrusted friendly name still produce
            // two entries, because List.Add does not check for duplicates.
            FProblemFilters.Clear();

            // The mapper object is created per call and released on both exit paths below, the
            // early return and the normal end.
            IFilterMapper2 mapper = new FilterMapper2() as IFilterMapper2;

            unchecked
            {
                // Each entry is a major type followed by a subtype, so the array is read as pairs
                // and halving its length gives the pair count passed to the mapper.
                Guid[] outputTypes = {
                        MediaType.Video, MediaSubType.CLPL,
                        MediaType.Video, MediaSubType.YUYV,
                        MediaType.Video, MediaSubType.IYUV,
                        MediaType.Video, MediaSubType.YVU9,
                        MediaType.Video, MediaSubType.Y411,
                        MediaType.Video, MediaSubType.Y41P,
                        MediaType.Video, MediaSubType.YUY2,
                        MediaType.Video, MediaSubType.YVYU,
                        MediaType.Video, MediaSubType.UYVY,
                        MediaType.Video, MediaSubType.Y211,
                        MediaType.Video, MediaSubType.CLJR,
                        MediaType.Video, MediaSubType.IF09,
                        MediaType.Video, MediaSubType.CPLA,
                        MediaType.Video, MediaSubType.RGB1,
                        MediaType.Video, MediaSubType.RGB4,
                        MediaType.Video, MediaSubType.RGB8,
                        MediaType.Video, MediaSubType.RGB565,
                        MediaType.Video, MediaSubType.RGB555,
                        MediaType.Video, MediaSubType.RGB24,
                        MediaType.Video, MediaSubType.RGB32,
                        MediaType.Video, MediaSubType.ARGB1555,
                        MediaType.Video, MediaSubType.ARGB4444,
                        MediaType.Video, MediaSubType.ARGB32,
                        MediaType.Video, MediaSubType.YV12,
                        MediaType.Video, MediaSubType.NV12,
                        MediaType.Video, MediaSubType.AnalogVideo_NTSC_M,
                        MediaType.Video, MediaSubType.AnalogVideo_PAL_B,
                        MediaType.Video, MediaSubType.AnalogVideo_PAL_D,
                        MediaType.Video, MediaSubType.AnalogVideo_PAL_G,
                        MediaType.Video, MediaSubType.AnalogVideo_PAL_H,
                        MediaType.Video, MediaSubType.AnalogVideo_PAL_I,
                        MediaType.Video, MediaSubType.AnalogVideo_PAL_M,
                        MediaType.Video, MediaSubType.AnalogVideo_PAL_N,
                        MediaType.Video, MediaSubType.AnalogVideo_PAL_N_COMBO,
                        MediaType.Video, MediaSubType.AnalogVideo_SECAM_B,
                        MediaType.Video, MediaSubType.AnalogVideo_SECAM_D,
                        MediaType.Video, MediaSubType.AnalogVideo_SECAM_G,
                        MediaType.Video, MediaSubType.AnalogVideo_SECAM_H,
                        MediaType.Video, MediaSubType.AnalogVideo_SECAM_K,
                        MediaType.Video, MediaSubType.AnalogVideo_SECAM_K1,
                        MediaType.Video, MediaSubType.AnalogVideo_SECAM_L
                    };
                // The input list is the same set of pairs as the output list. Its pair count is
                // taken from outputTypes, so both arrays must keep the same length.
                Guid[] inputTypes = {
                        MediaType.Video, MediaSubType.CLPL, MediaType.Video, MediaSubType.YUYV, MediaType.Video, MediaSubType.IYUV, MediaType.Video, MediaSubType.YVU9,
                        MediaType.Video, MediaSubType.Y411, MediaType.Video, MediaSubType.Y41P, MediaType.Video, MediaSubType.YUY2, MediaType.Video, MediaSubType.YVYU,
                        MediaType.Video, MediaSubType.UYVY, MediaType.Video, MediaSubType.Y211, MediaType.Video, MediaSubType.CLJR, MediaType.Video, MediaSubType.IF09,
                        MediaType.Video, MediaSubType.CPLA, MediaType.Video, MediaSubType.RGB1, MediaType.Video, MediaSubType.RGB4, MediaType.Video, MediaSubType.RGB8,
                        MediaType.Video, MediaSubType.RGB565, MediaType.Video, MediaSubType.RGB555, MediaType.Video, MediaSubType.RGB24, MediaType.Video, MediaSubType.RGB32,
                        MediaType.Video, MediaSubType.ARGB1555, MediaType.Video, MediaSubType.ARGB4444, MediaType.Video, MediaSubType.ARGB32, MediaType.Video, MediaSubType.YV12,
                        MediaType.Video, MediaSubType.NV12, MediaType.Video, MediaSubType.AnalogVideo_NTSC_M, MediaType.Video, MediaSubType.AnalogVideo_PAL_B,
                        MediaType.Video, MediaSubType.AnalogVideo_PAL_D, MediaType.Video, MediaSubType.AnalogVideo_PAL_G, MediaType.Video, MediaSubType.AnalogVideo_PAL_H,
                        MediaType.Video, MediaSubType.AnalogVideo_PAL_I, MediaType.Video, MediaSubType.AnalogVideo_PAL_M, MediaType.Video, MediaSubType.AnalogVideo_PAL_N,
                        MediaType.Video, MediaSubType.AnalogVideo_PAL_N_COMBO, MediaType.Video, MediaSubType.AnalogVideo_SECAM_B, MediaType.Video, MediaSubType.AnalogVideo_SECAM_D,
                        MediaType.Video, MediaSubType.AnalogVideo_SECAM_G, MediaType.Video, MediaSubType.AnalogVideo_SECAM_H, MediaType.Video, MediaSubType.AnalogVideo_SECAM_K,
                        MediaType.Video, MediaSubType.AnalogVideo_SECAM_K1, MediaType.Video, MediaSubType.AnalogVideo_SECAM_L
                    };

                IEnumMoniker piEnum;
                // With bInputNeeded and bOutputNeeded both true, a filter must register an input
                // pin and an output pin that each match one of the pairs. Only filters whose merit
                // is at least Merit.Normal are returned. The HRESULT kept in result is not checked
                // here; a failed call is detected through piEnum instead.
                int result = mapper.EnumMatchingFilters(
                    out piEnum,
                    //EnumMatchingFilters __in flags
                    0,
                    //__in bExactMatch
                    false,
                    // __in dwMerit - if flag = Default than all filters with merit higher than or equal
                    //       specified value will be enumerated
                    Merit.Normal,
                    //__in bInputNeeded 
                    true,
                    //__in cInputTypes
                    outputTypes.Length / 2,
                    //__in pInputTypes
                    inputTypes,
                    //__in pRegIPin
                    null,
                    //__in pCLSIn
                    null,
                    //__in bRender
                    false,
                    //__in bOutputNeeded
                    true,
                    //__in cOutputTypes - We want only filters with video output pins
                    outputTypes.Length / 2,
                    //__in pOutputTypes
                    outputTypes,
                    //__in pRegOPin
                    null,
                    //__in pCLSOut
                    null);

                // A null enumerator means no moniker list came back, so only the mapper needs
                // releasing before leaving and the problem list stays empty.
                if (piEnum == null)
                {
                    ReleaseComObject(mapper);
                    return;
                }

                // A zero pointer is passed for the fetched-count argument, so the loop relies only
                // on the return code to know whether a moniker arrived.
                IntPtr cFetched = IntPtr.Zero;
                while (true)
                {
                    // A fresh one-element array is allocated on every pass, so the release at the
                    // bottom of the loop never touches a moniker from an earlier pass.
                    IMoniker[] moniker = new IMoniker[1];

                    // Next returns 0 (S_OK) only when it fetched the requested moniker. Any other
                    // value, either the end of the list or an error, ends the loop.
                    result = piEnum.Next(1, moniker, cFetched);
                    if (result != 0)
                        break;

                    if (moniker[0] == null)
                        continue;

                    // BindToStorage is asked for the IPropertyBag interface, which is where the
                    // filter's registry-stored name is read from.
                    Guid guid = typeof(IPropertyBag).GUID;
                    object value;
                    moniker[0].BindToStorage(null, null, ref guid, out value);

                    if (value != null)
                    {
                        IPropertyBag propertyBag = value as IPropertyBag;

                        if (null != propertyBag)
                        {
                            object friendlyName;
                            // The read fills friendlyName with the registered display string, the
                            // same kind of name the trusted list is compared against.
                            propertyBag.Read("FriendlyName", out friendlyName, null);

                            // Friendly names are matched exactly and case-sensitively against the
                            // trusted list. Every name not found there is recorded; a filter
                            // registered without a friendly name is skipped.
                            string filterName = friendlyName?.ToString();
                            if (filterName != null && FTrustedFilters.IndexOf(filterName) == -1)
                            {
                                FProblemFilters.Add(filterName);
                            }

                            // The property bag is released inside the null check, so it is
                            // released only when the cast to IPropertyBag succeeded.
                            ReleaseComObject(propertyBag);
                        }
                    }

                    // The moniker array goes to DSHelper.ReleaseCOM once its name has been read,
                    // whether or not a property bag was obtained.
                    DSHelper.ReleaseCOM(moniker);
                }

                // The enumerator and then the mapper are released after the loop ends.
                ReleaseComObject(piEnum);
                ReleaseComObject(mapper);
            }
        }

        /// <summary>
        /// Method returns list of problem / bad filters.
        /// </summary>
        /// <returns>Problem filters list</returns>
        public List<string> DirectShow_Filters_ProblemFilters()
        {
            try
            {
                // The field itself is returned rather than a copy, so changes the caller makes to
                // the list are seen by the component, and a later fill call clears the list the
                // caller is holding.
                return FProblemFilters;
            }
            catch
            {
            }

            return new List<string>();
        }

        /// <summary>
        /// Method returns if named filter has property pages.
        /// </summary>
        /// <returns>Has property pages</returns>
        /// <param name="pageType">Property page type to check</param>
        /// <param name="name">Filter name</param>
        public static bool DirectShow_Filter_Has_Dialog(string name, VFPropertyPage pageType)
        {
            try
            {
                // The lookup is restricted to the legacy DirectShow filter category, so a filter
                // registered only under another category is not found by name. Any exception from
                // the helper becomes false.
                return HasFilterPropertyPage(name, FilterCategory.LegacyAmFilterCategory, pageType);
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Method returns filter merit.
        /// </summary>
        /// <param name="name">Filter name</param>
        /// <returns>Merit</returns>
        public uint DirectShow_Filter_Merit_Get(string name)
        {
            try
            {
                // The empty string is passed as the second argument to the merit manager, and any
                // exception turns the result into 0.
                return this.FMeritManager.GetFilterMerit(name, string.Empty);
            }
            catch
            {
            }

            return 0;
        }

        /// <summary>
        /// Method sets filter merit.
        /// </summary>
        /// <param name="name">Filter name</param>
        /// <param name="merit">Merit to set</param>
        /// <returns>True if success</returns>
        public bool DirectShow_Filter_Merit_Set(string name, uint merit)
        {
            try
            {
                // Any exception from the merit manager is reported as false, the same value as an
                // unsuccessful set.
                return this.FMeritManager.SetFilterMerit(name, string.Empty, merit);
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// This method shows property dialog.
        /// </summary>
        /// <param name="name">Filter name</param>
        /// <param name="pageType">Property page type to check</param>
        /// <param name="parent">Parent window</param>
        public static void DirectShow_Filter_Show_Dialog(IntPtr parent, string name, VFPropertyPage pageType)
        {
            try
            {
                // Exceptions are swallowed, so a missing filter or a failed dialog produces no
                // visible error for the caller.
                ShowFilterPropertyPage(parent, name, FilterCategory.LegacyAmFilterCategory, pageType);
            }
            catch
            {
            }
        }
        
        #endregion

        /// <summary>
        /// This method returns current duration in frames.
        /// </summary>
        /// <returns>Number of frames</returns>
        public int Duration_Frames()
        {
            // Zero is returned when there is no seeking interface or when any step below throws.
            int frames = 0;

            try
            {
                if (dsMediaSeeking != null)
                {
                    Int64 position;
                    // The position comes back in 100-nanosecond units, so ten million units equal
                    // one second.
                    dsMediaSeeking.GetCurrentPosition(out position);

                    try
                    {
                        // The length of one frame is expressed in the same 100-nanosecond units.
                        // For example, at 25 fps a frame lasts 400,000 units, so a position of
                        // 10,000,000 rounds to 25 frames. The division is done in double, so a
                        // frame rate of 0 gives an infinite frame length and a result of 0 frames.
                        double frameDuration = (1.0 / Video_FrameRate) * 10000000.0;
                        frames = (int) Math.Round((position / frameDuration), 0);
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }

            return frames;
        }

        /// <summary>
        /// This method returns current duration in milliseconds.
        /// </summary>
        /// <returns>Duration</returns>
        public int Duration_Time()
        {
            // Zero is returned when no seeking interface exists or when reading the position
            // throws.
            int milliseconds = 0;

            try
            {
                if (dsMediaSeeking != null)
                {
                    Int64 position;
                    dsMediaSeeking.GetCurrentPosition(out position);

                    try
                    {
                        // Dividing by 10,000 converts 100-nanosecond units to milliseconds. For
                        // example, a position of 12,345,678 gives 1234.5678, which rounds to 1235
                        // ms.
                        milliseconds = (int) Math.Round(position/10000.0, 0);
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }

            return milliseconds;
        }
    }
}
