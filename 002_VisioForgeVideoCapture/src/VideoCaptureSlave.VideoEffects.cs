/*
 * Keeps a list of video effect entries, each keyed by the integer ID in its smp settings, and
 * copies changes into a live effects filter while capture runs. Each public method looks in
 * FEffectList for the first entry whose smp.ID matches, overwrites that entry's settings and stops
 * there. When no entry matches, the effect methods build a new entry with DefaultEffect and append
 * it; the text logo update does not. Changes reach dsVideoEffects only when Status is Started,
 * dsVideoEffects is non-null and IntfAvailable is true: existing entries go through
 * effect_settings, new ones through effect +=. Every method catches any exception and logs it only
 * when Debug_Mode is set.
 */
using System;
using VisioForge.MediaFramework.VisioForge;
using VisioForge.Types;
using VisioForge.VideoCapture.Resources;

namespace VisioForge.VideoCapture
{
    /// <summary>
    /// Video capture source.
    /// </summary>
    public sealed partial class VideoCaptureSlave
    {
        #region Effects

        /// <summary>
        /// Updates parameters for Video Effects - Text Logo.
        /// </summary>
        /// <param name="id">Effects ID.</param>
        /// <param name="enabled">True, if effect enabled.</param>
        public void Video_Effects_Text_Logo_Parameters_Update(int id, bool enabled)
        {
            // Any exception from the list or filter access is caught below, so callers never see a
            // failure. It is logged only in Debug_Mode and otherwise dropped.
            try
            {
                // Linear search over FEffectList. The method returns at the first entry with a
                // matching ID, so a later entry with the same ID is never touched.
                for (int i = 0; i < this.FEffectList.Count; i++)
                {
                    VFVideoEffect item = this.FEffectList[i];
                    if (item.smp.ID != id)
                    {
                        continue;
                    }

                    // Only Enabled changes here. The time range, type and amounts stay as they
                    // were when another method created the entry.
                    item.smp.Enabled = enabled;
                    // The live filter is pushed only while Status is Started, a non-null
                    // dsVideoEffects exists and its interface is available. In every other case
                    // only the stored entry changes.
                    if ((Status == VFVideoCaptureStatus.Started) && (this.dsVideoEffects != null)
                        && this.dsVideoEffects.IntfAvailable)
                    {
                        this.dsVideoEffects.EffectsIntf.effect_settings = item.smp;
                    }

                    // When no entry has the given id, the loop ends without a match and the method
                    // returns without adding anything. The effect methods below append a new entry
                    // in that case instead.
                    return;
                }
            }
            catch (Exception exception)
            {
                // With Debug_Mode off, the exception is dropped silently. The message prefix comes
                // from the resource table.
                if (Debug_Mode)
                {
                    Logger.Error(VisioForge.VideoCapture.Resources.Resources.E_Video_Effects_Text_Logo_Plus_Parameters_Update + exception.Message);
                }
            }
        }

        /// <summary>
        /// Video effects.
        /// </summary>
        /// <param name="id">Effects ID.</param>
        /// <param name="startTime">Start time in milliseconds.</param>
        /// <param name="stopTime">Stop time in milliseconds.</param>
        /// <param name="enabled">True, if effect enabled.</param>
        /// <param name="effect">Effect.</param>
        /// <param name="amount">Effect parameter.</param>
        public void Video_Effect_Ex(int id, int startTime, int stopTime, bool enabled, VFVideoEffectType effect, double amount)
        {
            // Updates the entry with this id if one exists, otherwise adds a new one. Either way
            // the live filter is told only in the Started state.
            try
            {
                // found records whether an entry with this id exists. When it stays false, a
                // new effect is created after the loop.
                bool found = false;
                // The loop stops at the first entry with a matching ID. If the list ever held two
                // entries with the same ID, only the first would be updated.
                for (int i = 0; i < this.FEffectList.Count; i++)
                {
                    VFVideoEffect item = this.FEffectList[i];
                    if (item.smp.ID == id)
                    {
                        found = true;
                        item.smp.ID = id;
                        item.smp.StartTime = startTime;
                        item.smp.StopTime = stopTime;
                        item.smp.Enabled = enabled;
                        item.smp.Type = (int)effect;
                        // The cast truncates toward zero. An amount of 2.7 stores AmountI 2 and
                        // AmountD 2.7, and -2.7 stores AmountI -2. Both forms are kept in the
                        // settings.
                        item.smp.AmountI = (int)amount;
                        item.smp.AmountD = amount;
                        // This test must come before the IntfAvailable check below, because
                        // reading IntfAvailable on a null dsVideoEffects would throw. Outside the
                        // Started state, only the stored entry has been updated when the loop
                        // exits here.
                        if ((Status != VFVideoCaptureStatus.Started) || (this.dsVideoEffects == null))
                        {
                            break;
                        }

                        // An existing entry is sent by replacing effect_settings. effect += is
                        // used only for entries that are new to the list.
                        if (this.dsVideoEffects.IntfAvailable)
                        {
                            this.dsVideoEffects.EffectsIntf.effect_settings = item.smp;
                        }

                        break;
                    }
                }

                // A matched entry has been fully handled, including any push to the filter. The
                // add path below must not run, or the ID would appear twice in the list.
                if (found)
                {
                    return;
                }

                VFVideoEffect newEffect = new VFVideoEffect();
                // DefaultEffect initialises the new entry before the specific fields are set. Any
                // field not assigned below, such as MinI or ScaleD for this effect, keeps the
                // value DefaultEffect gave it.
                DefaultEffect(ref newEffect);
                newEffect.smp.ID = id;
                newEffect.smp.StartTime = startTime;
                newEffect.smp.StopTime = stopTime;
                newEffect.smp.Enabled = enabled;
                newEffect.smp.Type = (int)effect;
                newEffect.smp.AmountI = (int)amount;
                newEffect.smp.AmountD = amount;
                // The entry is added to the list before the filter is contacted. If the push below
                // throws, the entry stays stored and the exception is only logged.
                this.FEffectList.Add(newEffect);
                // Short-circuit evaluation makes this order matter: Status and the null check are
                // tested before IntfAvailable is read.
                if ((Status == VFVideoCaptureStatus.Started) && (this.dsVideoEffects != null)
                    && this.dsVideoEffects.IntfAvailable)
                {
                    this.dsVideoEffects.EffectsIntf.effect += newEffect.smp;
                }
            }
            catch (Exception exception)
            {
                if (Debug_Mode)
                {
                    Logger.Error(VisioForge.VideoCapture.Resources.Resources.E_Video_Effects_Ex_Add + exception.Message);
                }
            }
        }

        /// <summary>
        /// Video effects: Filter Blue.
        /// </summary>
        /// <param name="id">Effects ID.</param>
        /// <param name="startTime">Start time in milliseconds.</param>
        /// <param name="stopTime">Stop time in milliseconds.</param>
        /// <param name="enabled">True, if effect enabled.</param>
        /// <param name="min">Min value.</param>
        /// <param name="max">Max value.</param>
        /// <param name="secondMode">Second mode.</param>
        public void Video_Effects_Filter_Blue(
            int id, int startTime, int stopTime, bool enabled, int min, int max, bool secondMode)
        {
            // Uses the same find-or-add flow as Video_Effect_Ex. Instead of amounts it stores a
            // Type chosen by secondMode and an integer MinI/MaxI range.
            try
            {
                bool found = false;
                for (int i = 0; i < this.FEffectList.Count; i++)
                {
                    VFVideoEffect item = this.FEffectList[i];
                    if (item.smp.ID == id)
                    {
                        found = true;
                        item.smp.ID = id;
                        item.smp.StartTime = startTime;
                        item.smp.StopTime = stopTime;
                        item.smp.Enabled = enabled;
                        // secondMode selects between two Type codes: true stores 8 and false
                        // stores 7. The Red and Green filters use their own pairs, 12/11 and 10/9.
                        if (secondMode)
                        {
                            item.smp.Type = 8;
                        }
                        else
                        {
                            item.smp.Type = 7;
                        }

                        // min and max are stored as given. Nothing checks that min is not above
                        // max, so the filter receives whatever the caller passed.
                        item.smp.MinI = min;
                        item.smp.MaxI = max;
                        // For an existing entry, the push uses effect_settings. The null check
                        // comes first, so IntfAvailable is never read on a null dsVideoEffects.
                        if ((Status != VFVideoCaptureStatus.Started) || (this.dsVideoEffects == null))
                        {
                            break;
                        }

                        if (this.dsVideoEffects.IntfAvailable)
                        {
                            this.dsVideoEffects.EffectsIntf.effect_settings = item.smp;
                        }

                        break;
                    }
                }

                if (found)
                {
                    return;
                }

                VFVideoEffect newEffect = new VFVideoEffect();
                // A new entry starts from DefaultEffect and then gets the same fields as the
                // update path, including the same Type choice from secondMode.
                DefaultEffect(ref newEffect);
                newEffect.smp.ID = id;
                newEffect.smp.StartTime = startTime;
                newEffect.smp.StopTime = stopTime;
                newEffect.smp.Enabled = enabled;
                if (secondMode)
                {
                    newEffect.smp.Type = 8;
                }
                else
                {
                    newEffect.smp.Type = 7;
                }

                newEffect.smp.MinI = min;
                newEffect.smp.MaxI = max;
                // The entry is appended before any push, so it stays in FEffectList even when
                // capture is not started yet.
                this.FEffectList.Add(newEffect);
                // This condition is the inverse of the push condition used elsewhere: it returns
                // early unless the state is Started and the filter interface is available.
                if ((Status != VFVideoCaptureStatus.Started) || (this.dsVideoEffects == null)
                    || !this.dsVideoEffects.IntfAvailable)
                {
                    return;
                }

                // Reached only in the Started state with an available interface. A new entry goes
                // to the filter with effect += rather than effect_settings.
                this.dsVideoEffects.EffectsIntf.effect += newEffect.smp;
            }
            catch (Exception exception)
            {
                if (Debug_Mode)
                {
                    Logger.Error(VisioForge.VideoCapture.Resources.Resources.E_Video_Effects_Filter_Blue + exception.Message);
                }
            }
        }

        /// <summary>
        /// Video effects: Filter Red.
        /// </summary>
        /// <param name="id">Effects ID.</param>
        /// <param name="startTime">Start time in milliseconds.</param>
        /// <param name="stopTime">Stop time in milliseconds.</param>
        /// <param name="enabled">True, if effect enabled.</param>
        /// <param name="min">Min value.</param>
        /// <param name="max">Max value.</param>
        /// <param name="secondMode">Second mode.</param>
        public void Video_Effects_Filter_Red(int id, int startTime, int stopTime, bool enabled, int min, int max, bool secondMode)
        {
            // Follows the same flow as the Blue filter, with secondMode choosing Type 12 over 11.
            try
            {
                bool found = false;
                for (int i = 0; i < this.FEffectList.Count; i++)
                {
                    VFVideoEffect item = this.FEffectList[i];
                    if (item.smp.ID == id)
                    {
                        found = true;
                        item.smp.ID = id;
                        item.smp.StartTime = startTime;
                        item.smp.StopTime = stopTime;
                        item.smp.Enabled = enabled;
                        if (secondMode)
                        {
                            item.smp.Type = 12;
                        }
                        else
                        {
                            item.smp.Type = 11;
                        }

                        item.smp.MinI = min;
                        item.smp.MaxI = max;
                        // Here the three push conditions are merged into one test. The stored
                        // entry is updated whether or not the filter is told, and the loop ends
                        // either way.
                        if ((Status != VFVideoCaptureStatus.Started) || (this.dsVideoEffects == null)
                            || !this.dsVideoEffects.IntfAvailable)
                        {
                            break;
                        }

                        this.dsVideoEffects.EffectsIntf.effect_settings = item.smp;
                        break;
                    }
                }

                if (found)
                {
                    return;
                }

                // No entry had this ID, so a fresh one is built. A later call with the same ID
                // will take the update path above instead of adding again.
                VFVideoEffect newEffect = new VFVideoEffect();
                DefaultEffect(ref newEffect);
                newEffect.smp.ID = id;
                newEffect.smp.StartTime = startTime;
                newEffect.smp.StopTime = stopTime;
                newEffect.smp.Enabled = enabled;
                if (secondMode)
                {
                    newEffect.smp.Type = 12;
                }
                else
                {
                    newEffect.smp.Type = 11;
                }

                newEffect.smp.MinI = min;
                newEffect.smp.MaxI = max;
                this.FEffectList.Add(newEffect);
                // Same guard as for an existing entry: the new entry is already in the list, and
                // the filter is told only in the Started state with an available interface.
                if ((Status != VFVideoCaptureStatus.Started) || (this.dsVideoEffects == null)
                    || !this.dsVideoEffects.IntfAvailable)
                {
                    return;
                }

                this.dsVideoEffects.EffectsIntf.effect += newEffect.smp;
            }
            catch (Exception exception)
            {
                if (Debug_Mode)
                {
                    // The error text is logged only when Debug_Mode is set.
                    Logger.Error(VisioForge.VideoCapture.Resources.Resources.E_Video_Effects_Filter_Red + exception.Message);
                }
            }
        }

        /// <summary>
        /// Video effects: Filter Green.
        /// </summary>
        /// <param name="id">Effects ID.</param>
        /// <param name="startTime">Start time in milliseconds.</param>
        /// <param name="stopTime">Stop time in milliseconds.</param>
        /// <param name="enabled">True, if effect enabled.</param>
        /// <param name="min">Min value.</param>
        /// <param name="max">Max value.</param>
        /// <param name="secondMode">Second mode.</param>
        public void Video_Effects_Filter_Green(int id, int startTime, int stopTime, bool enabled, int min, int max, bool secondMode)
        {
            // Follows the same flow again, with secondMode choosing Type 10 over 9.
            try
            {
                bool found = false;
                for (int i = 0; i < this.FEffectList.Count; i++)
                {
                    VFVideoEffect item = this.FEffectList[i];
                    if (item.smp.ID == id)
                    {
                        found = true;
                        item.smp.ID = id;
                        item.smp.StartTime = startTime;
                        item.smp.StopTime = stopTime;
                        item.smp.Enabled = enabled;
                        if (secondMode)
                        {
                            item.smp.Type = 10;
                        }
                        else
                        {
                            item.smp.Type = 9;
                        }

                        item.smp.MinI = min;
                        item.smp.MaxI = max;
                        if ((Status != VFVideoCaptureStatus.Started) || (this.dsVideoEffects == null)
                            || !this.dsVideoEffects.IntfAvailable)
                        {
                            break;
                        }

                        // Reached only when Status is Started, dsVideoEffects is non-null and its
                        // interface is available.
                        this.dsVideoEffects.EffectsIntf.effect_settings = item.smp;
                        break;
                    }
                }

                if (found)
                {
                    return;
                }

                VFVideoEffect newEffect = new VFVideoEffect();
                DefaultEffect(ref newEffect);
                newEffect.smp.ID = id;
                newEffect.smp.StartTime = startTime;
                newEffect.smp.StopTime = stopTime;
                newEffect.smp.Enabled = enabled;
                if (secondMode)
                {
                    newEffect.smp.Type = 10;
                }
                else
                {
                    newEffect.smp.Type = 9;
                }

                newEffect.smp.MinI = min;
                newEffect.smp.MaxI = max;
                this.FEffectList.Add(newEffect);
                // If capture is not started, the method ends with the entry stored but not yet
                // sent to the filter.
                if ((Status != VFVideoCaptureStatus.Started) || (this.dsVideoEffects == null)
                    || !this.dsVideoEffects.IntfAvailable)
                {
                    return;
                }

                this.dsVideoEffects.EffectsIntf.effect += newEffect.smp;
            }
            catch (Exception exception)
            {
                if (Debug_Mode)
                {
                    // This message is a literal string rather than a resource entry. It is still
                    // written only in Debug_Mode.
                    Logger.Error("E Video effects Filter Green. " + exception.Message);
                }
            }
        }

        /// <summary>
        /// Video effects: Marble.
        /// </summary>
        /// <param name="id">Effects ID.</param>
        /// <param name="startTime">Start time in milliseconds.</param>
        /// <param name="stopTime">Stop time in milliseconds.</param>
        /// <param name="enabled">True, if effect enabled.</param>
        /// <param name="scale">Scale.</param>
        /// <param name="turbulence">Turbulence.</param>
        public void Video_Effects_Marble(int id, int startTime, int stopTime, bool enabled, double scale, int turbulence)
        {
            // Marble stores a double scale and an integer turbulence. Its Type is fixed at 19,
            // with no mode choice.
            try
            {
                bool found = false;
                for (int i = 0; i < this.FEffectList.Count; i++)
                {
                    VFVideoEffect item = this.FEffectList[i];
                    if (item.smp.ID == id)
                    {
                        found = true;
                        item.smp.ID = id;
                        item.smp.StartTime = startTime;
                        item.smp.StopTime = stopTime;
                        item.smp.Enabled = enabled;
                        item.smp.Type = 19;
                        item.smp.ScaleD = scale;
                        item.smp.TurbulenceI = turbulence;
                        // This single condition is the positive form of the push test: the filter
                        // is told only when all three parts hold, and the loop breaks either way.
                        if ((Status == VFVideoCaptureStatus.Started) && (this.dsVideoEffects != null)
                            && this.dsVideoEffects.IntfAvailable)
                        {
                            this.dsVideoEffects.EffectsIntf.effect_settings = item.smp;
                        }
                        break;
                    }
                }

                if (found)
                {
                    return;
                }

                // When no entry matched, a new Marble entry is built from DefaultEffect with
                // ScaleD and TurbulenceI set. Range fields such as MinI keep their default values.
                VFVideoEffect newEffect = new VFVideoEffect();
                DefaultEffect(ref newEffect);
                newEffect.smp.ID = id;
                newEffect.smp.StartTime = startTime;
                newEffect.smp.StopTime = stopTime;
                newEffect.smp.Enabled = enabled;
                newEffect.smp.Type = 19;
                newEffect.smp.ScaleD = scale;
                newEffect.smp.TurbulenceI = turbulence;
                this.FEffectList.Add(newEffect);
                // The entry is already in FEffectList at this point, so returning here still keeps
                // the effect registered.
                if ((Status != VFVideoCaptureStatus.Started) || (this.dsVideoEffects == null)
                    || !this.dsVideoEffects.IntfAvailable)
                {
                    return;
                }

                this.dsVideoEffects.EffectsIntf.effect += newEffect.smp;
            }
            catch (Exception exception)
            {
                if (Debug_Mode)
                {
                    Logger.Error("E Video effects Marble. " + exception.Message);
                }
            }
        }

        /// <summary>
        /// Video effects ShakeDown.
        /// </summary>
        /// <param name="id">Effects ID.</param>
        /// <param name="startTime">Start time in milliseconds.</param>
        /// <param name="stopTime">Stop time in milliseconds.</param>
        /// <param name="enabled">True, if effect enabled.</param>
        /// <param name="factor">Factor.</param>
        public void Video_Effects_ShakeDown(int id, int startTime, int stopTime, bool enabled, int factor)
        {
            // Stores one integer factor under the fixed Type 27 and follows the same find-or-add
            // flow as the other effects.
            try
            {
                bool found = false;
                for (int i = 0; i < this.FEffectList.Count; i++)
                {
                    VFVideoEffect item = this.FEffectList[i];
                    if (item.smp.ID == id)
                    {
                        found = true;
                        item.smp.ID = id;
                        item.smp.StartTime = startTime;
                        item.smp.StopTime = stopTime;
                        item.smp.Enabled = enabled;
                        item.smp.Type = 27;
                        item.smp.FactorI = factor;
                        // When capture is not started or the interface is unavailable, only the
                        // stored entry changes and the loop exits.
                        if ((Status != VFVideoCaptureStatus.Started) || (this.dsVideoEffects == null)
                            || !this.dsVideoEffects.IntfAvailable)
                        {
                            break;
                        }

                        this.dsVideoEffects.EffectsIntf.effect_settings = item.smp;
                        break;
                    }
                }

                if (found)
                {
                    return;
                }

                // A new ShakeDown entry gets ID, times, Enabled, Type 27 and FactorI. Every other
                // field keeps the value DefaultEffect gave it.
                VFVideoEffect newEffect = new VFVideoEffect();
                DefaultEffect(ref newEffect);
                newEffect.smp.ID = id;
                newEffect.smp.StartTime = startTime;
                newEffect.smp.StopTime = stopTime;
                newEffect.smp.Enabled = enabled;
                newEffect.smp.Type = 27;
                newEffect.smp.FactorI = factor;
                // Added before the push, so a failure in the filter call leaves the entry stored
                // and only logged.
                this.FEffectList.Add(newEffect);
                if ((Status != VFVideoCaptureStatus.Started) || (this.dsVideoEffects == null)
                    || !this.dsVideoEffects.IntfAvailable)
                {
                    return;
                }

                this.dsVideoEffects.EffectsIntf.effect += newEffect.smp;
            }
            catch (Exception exception)
            {
                if (Debug_Mode)
                {
                    // As in every method here, the exception is written only in Debug_Mode and is
                    // otherwise swallowed.
                    Logger.Error(VisioForge.VideoCapture.Resources.Resources.E_Video_Effects_ShakeDown + exception.Message);
                }
            }
        }
        #endregion
    }
}
