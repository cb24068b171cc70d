/*
 * Creates or updates deinterlace and denoise entries in the shared FEffectList, keyed by an
 * integer ID, and forwards them to the video-effects filter while capture is running. Every method
 * follows one path: scan the list for the first entry with the given ID, overwrite its enabled
 * flag, timing, type code and effect-specific fields, then push the settings through
 * effect_settings. If no entry matches, the method builds one with DefaultEffect, appends it and
 * hands it to the filter through the effect += operator. While capture is not Started, changes are
 * stored in the list only. Exceptions are caught here and logged only in debug mode, so callers
 * never see a failure.
 */
using System;
using NLog;
using VisioForge.MediaFramework;
using VisioForge.MediaFramework.VisioForge;
using VisioForge.Types;

namespace VisioForge.VideoCapture
{
	using VisioForge.MediaFramework.Classes;

	public sealed partial class VideoCaptureSlave
	{
		#region Public Properties

		/// <summary>
		/// Blend deinterlace, stored under type code 33, with two byte thresholds and two double
		/// constants. For example, with entries holding IDs 1 and 5, a call with id 5 matches at
		/// index 1 and updates that entry, while a call with id 7 finds no match and appends a
		/// third entry.
		/// </summary>
		public void Video_Effects_Deinterlace_Blend(int id, int startTime, int stopTime, bool enabled,
			byte threshold1, byte threshold2, double constants1, double constants2)
		{
			try
			{
				bool found = false;
				VFVideoEffect vEf;

				VFVideoEffect newEffect = new VFVideoEffect();

				// Linear scan that stops at the first match, so with duplicate IDs only the
				// earliest entry is changed. An empty list goes straight to the insert branch.
				for (int i = 0; i < FEffectList.Count; i++)
				{
					vEf = FEffectList[i];
					if (vEf.smp.ID == id)
					{
						found = true;
						vEf.smp.Enabled = enabled;
						vEf.smp.StartTime = startTime;
						vEf.smp.StopTime = stopTime;
						// This type code must match the one written in the insert branch, or the
						// same call would yield different entries depending on whether the ID
						// already existed.
						vEf.smp.Type = 33;
						vEf.smp.DeintBlend.BlendThresh1 = threshold1;
						vEf.smp.DeintBlend.BlendThresh2 = threshold2;
						vEf.smp.DeintBlend.BlendConstants1 = constants1;
						vEf.smp.DeintBlend.BlendConstants2 = constants2;

						// The negated condition is true only when Status is Started and
						// dsVideoEffects is non-null. The inner test adds IntfAvailable, so all
						// three must hold before the filter is touched.
						if ((Status != VFVideoCaptureStatus.Started || dsVideoEffects == null) == false)
						{
							if ((dsVideoEffects == null || dsVideoEffects.IntfAvailable == false) == false)
							{
								// An ID already in the list is sent through effect_settings,
								// unlike the effect += path used for new entries below.
								dsVideoEffects.EffectsIntf.effect_settings = (vEf.smp);
							}
						}
						break;
					}
				}

				if (found == false)
				{
					newEffect = new VFVideoEffect();

					// DefaultEffect runs first so that every assignment after it overrides
					// whatever it filled in.
					DefaultEffect(ref newEffect);
					newEffect.smp.ID = id;
					newEffect.smp.Enabled = enabled;
					newEffect.smp.StartTime = startTime;
					newEffect.smp.StopTime = stopTime;
					newEffect.smp.Type = 33;
					newEffect.smp.DeintBlend.BlendThresh1 = threshold1;
					newEffect.smp.DeintBlend.BlendThresh2 = threshold2;
					newEffect.smp.DeintBlend.BlendConstants1 = constants1;
					newEffect.smp.DeintBlend.BlendConstants2 = constants2;
					// The entry is appended before the filter call, so if that call throws, the
					// list still keeps the new entry.
					FEffectList.Add(newEffect);
					if (this.Status == VFVideoCaptureStatus.Started && dsVideoEffects != null && dsVideoEffects.IntfAvailable == true)
						this.dsVideoEffects.EffectsIntf.effect += newEffect.smp;
				}
			}
			catch (Exception E)
			{
				// Failures are swallowed; with Debug_Mode off nothing is logged and the caller
				// gets no signal.
				if (this.Debug_Mode == true)
				{
					Logger.Error(Resources.Resources.E_Video_Effects_Deinterlace_Blend + E.Message);
				}
			}
		}

		/// <summary>
		/// CAVT deinterlace, type code 35, with a single byte threshold; lookup, update and insert
		/// work as in the blend method.
		/// </summary>
		public void Video_Effects_Deinterlace_CAVT(int id, int startTime, int stopTime, bool enabled, byte threshold)
		{
			try
			{
				bool found = false;
				VFVideoEffect vEf;

				VFVideoEffect newEffect = new VFVideoEffect();

				for (int i = 0; i < FEffectList.Count; i++)
				{
					vEf = FEffectList[i];
					if (vEf.smp.ID == id)
					{
						found = true;
						vEf.smp.Enabled = enabled;
						vEf.smp.StartTime = startTime;
						vEf.smp.StopTime = stopTime;
						vEf.smp.Type = 35;
						vEf.smp.DeintCAVTThreshold = threshold;

						// The list entry has already been changed, so a failed push leaves the list
						// and the running filter out of step.
						if ((Status != VFVideoCaptureStatus.Started || (dsVideoEffects == null || dsVideoEffects.IntfAvailable == false)) == false)
							this.dsVideoEffects.EffectsIntf.effect_settings = (vEf.smp);
						break;
					}
				}

				if (found == false)
				{
					newEffect = new VFVideoEffect();

					DefaultEffect(ref newEffect);
					newEffect.smp.ID = id;
					newEffect.smp.Enabled = enabled;
					newEffect.smp.StartTime = startTime;
					newEffect.smp.StopTime = stopTime;
					newEffect.smp.Type = 35;
					newEffect.smp.DeintCAVTThreshold = threshold;
					FEffectList.Add(newEffect);
					if ((this.Status == VFVideoCaptureStatus.Started && dsVideoEffects != null && dsVideoEffects.IntfAvailable == true))
						this.dsVideoEffects.EffectsIntf.effect += newEffect.smp;
				}
			}
			catch (Exception E)
			{
				if (this.Debug_Mode == true)
				{
					Logger.Error(Resources.Resources.E_Video_Effects_Deinterlace_CAVT + E.Message);
				}
			}
		}

		/// <summary>
		/// Mosquito denoise, type code 32, takes no effect-specific values. On update, fields other
		/// than ID, enabled, timing and type keep whatever they held before, even values written
		/// under a different type code for the same ID.
		/// </summary>
		public void Video_Effects_Denoise_Mosquito(int id, int startTime, int stopTime, bool enabled)
		{
			try
			{
				bool found = false;
				VFVideoEffect vEf;

				VFVideoEffect newEffect = new VFVideoEffect();

				for (int i = 0; i < FEffectList.Count; i++)
				{
					vEf = FEffectList[i];
					if (vEf.smp.ID == id)
					{
						found = true;
						vEf.smp.Enabled = enabled;
						vEf.smp.StartTime = startTime;
						vEf.smp.StopTime = stopTime;
						vEf.smp.Type = 32;
						// Same live-filter test as the blend method: Started, dsVideoEffects
						// non-null and IntfAvailable all required.
						if ((Status != VFVideoCaptureStatus.Started || dsVideoEffects == null) == false)
						{
							if ((dsVideoEffects == null || dsVideoEffects.IntfAvailable == false) == false)
							{
								dsVideoEffects.EffectsIntf.effect_settings = (vEf.smp);
							}
						}
						break;
					}
				}

				if (found == false)
				{
					newEffect = new VFVideoEffect();

					// The only effect-specific settings a new mosquito entry carries are those
					// DefaultEffect leaves in place.
					DefaultEffect(ref newEffect);

					newEffect.smp.ID = id;
					newEffect.smp.Enabled = enabled;
					newEffect.smp.StartTime = startTime;
					newEffect.smp.StopTime = stopTime;
					newEffect.smp.Type = 32;
					FEffectList.Add(newEffect);
					if (this.Status == VFVideoCaptureStatus.Started && dsVideoEffects != null && dsVideoEffects.IntfAvailable == true)
						this.dsVideoEffects.EffectsIntf.effect += newEffect.smp;
				}
			}
			catch (Exception E)
			{
				if (Debug_Mode == true)
				{
					Logger.Error(Resources.Resources.E_Video_Effects_Denoise_Mosquito + E.Message);
				}
			}
		}

		/// <summary>
		/// Triangle deinterlace, type code 34, with a byte weight stored as given.
		/// </summary>
		public void Video_Effects_Deinterlace_Triangle(int id, int startTime, int stopTime, bool enabled, byte weight)
		{
			try
			{
				bool found = false;

				VFVideoEffect vEf;
				VFVideoEffect newEffect = new VFVideoEffect();

				for (int i = 0; i < FEffectList.Count; i++)
				{
					vEf = FEffectList[i];
					if (vEf.smp.ID == id)
					{
						found = true;
						vEf.smp.Enabled = enabled;
						vEf.smp.StartTime = startTime;
						vEf.smp.StopTime = stopTime;
						vEf.smp.Type = 34;
						vEf.smp.DeintTriangleWeight = weight;

						// Evaluates to the same three requirements as the other methods: Started
						// status, non-null dsVideoEffects and IntfAvailable true.
						if ((Status != VFVideoCaptureStatus.Started || dsVideoEffects == null || (dsVideoEffects != null && dsVideoEffects.IntfAvailable == false)) == false)
							dsVideoEffects.EffectsIntf.effect_settings = (vEf.smp);
						break;
					}
				}

				if (found == false)
				{
					newEffect = new VFVideoEffect();

					DefaultEffect(ref newEffect);
					newEffect.smp.ID = id;
					newEffect.smp.Enabled = enabled;
					newEffect.smp.StartTime = startTime;
					newEffect.smp.StopTime = stopTime;
					newEffect.smp.Type = 34;
					newEffect.smp.DeintTriangleWeight = weight;
					FEffectList.Add(newEffect);
					if (this.Status == VFVideoCaptureStatus.Started && dsVideoEffects != null && dsVideoEffects.IntfAvailable == true)
						this.dsVideoEffects.EffectsIntf.effect += newEffect.smp;
				}
			}
			catch (Exception E)
			{
				if (Debug_Mode == true)
				{
					Logger.Error(Resources.Resources.E_Video_Effects_Deinterlace_Triangle + E.Message);
				}
			}
		}

		/// <summary>
		/// Adaptive denoise, type code 31; threshold and blurMode are stored without any range
		/// check beyond their byte type.
		/// </summary>
		public void Video_Effects_Denoise_Adaptive(int id, int startTime, int stopTime, bool enabled, byte threshold, byte blurMode)
		{
			try
			{
				bool found = false;
				VFVideoEffect vEf;

				VFVideoEffect newEffect = new VFVideoEffect();

				for (int i = 0; i < FEffectList.Count; i++)
				{
					vEf = FEffectList[i];
					if (vEf.smp.ID == id)
					{
						found = true;
						vEf.smp.Enabled = enabled;
						vEf.smp.StartTime = startTime;
						vEf.smp.StopTime = stopTime;
						vEf.smp.Type = 31;
						vEf.smp.DenoiseAdaptiveThreshold = threshold;
						vEf.smp.DenoiseAdaptiveBlurMode = blurMode;
						// Pushed to the filter only during a running capture; otherwise the list
						// entry alone holds the new threshold and blur mode.
						if ((Status != VFVideoCaptureStatus.Started || dsVideoEffects == null || (dsVideoEffects != null && dsVideoEffects.IntfAvailable == false)) == false)
							dsVideoEffects.EffectsIntf.effect_settings = (vEf.smp);
						break;
					}
				}

				if (found == false)
				{
					newEffect = new VFVideoEffect();

					DefaultEffect(ref newEffect);

					newEffect.smp.ID = id;
					newEffect.smp.Enabled = enabled;
					newEffect.smp.StartTime = startTime;
					newEffect.smp.StopTime = stopTime;
					newEffect.smp.Type = 31;
					newEffect.smp.DenoiseAdaptiveThreshold = threshold;
					newEffect.smp.DenoiseAdaptiveBlurMode = blurMode;

					FEffectList.Add(newEffect);
					if (this.Status == VFVideoCaptureStatus.Started && dsVideoEffects != null && dsVideoEffects.IntfAvailable == true)
						this.dsVideoEffects.EffectsIntf.effect += newEffect.smp;
				}
			}
			catch (Exception E)
			{
				if (Debug_Mode == true)
				{
					Logger.Error(Resources.Resources.E_Video_Effects_Denoise_Adaptive + E.Message);
				}
			}
		}


		/// <summary>
		/// CAST denoise, type code 30, takes no tuning parameters and always writes a fixed set of
		/// ten DenoiseCAST values.
		/// </summary>
		public void Video_Effects_Denoise_CAST(int id, int startTime, int stopTime, bool enabled)
		{
			try
			{
				bool found = false;
				VFVideoEffect vEf;

				VFVideoEffect newEffect = new VFVideoEffect();

				for (int i = 0; i < FEffectList.Count; i++)
				{
					vEf = FEffectList[i];
					if (vEf.smp.ID == id)
					{
						found = true;
						vEf.smp.Enabled = enabled;
						vEf.smp.StartTime = startTime;
						vEf.smp.StopTime = stopTime;
						vEf.smp.Type = 30;
						// Every call rewrites all ten tuning values, so any other change made to
						// this entry's DenoiseCAST fields is reset to these numbers on each call.
						vEf.smp.DenoiseCAST.NumberOfMotionPixelsThreshold = 0;
						vEf.smp.DenoiseCAST.StrongEdgeThreshold = 8;
						vEf.smp.DenoiseCAST.BlockWidth = 4;
						vEf.smp.DenoiseCAST.BlockHeight = 4;
						vEf.smp.DenoiseCAST.HistoryWeight = 192;
						vEf.smp.DenoiseCAST.TemporalDifferenceThreshold = 16;
						vEf.smp.DenoiseCAST.EdgePixelWeight = 128;
						vEf.smp.DenoiseCAST.NonEdgePixelWeight = 16;
						vEf.smp.DenoiseCAST.GaussianThresholdY = 12;
						vEf.smp.DenoiseCAST.GaussianThresholdUV = 6;

						// Only the settings push is guarded; the list update above has already
						// happened whether or not capture is running.
						if ((Status != VFVideoCaptureStatus.Started || dsVideoEffects == null || (dsVideoEffects != null && dsVideoEffects.IntfAvailable == false)) == false)
							dsVideoEffects.EffectsIntf.effect_settings = (vEf.smp);
						break;
					}
				}

				if (found == false)
				{
					newEffect = new VFVideoEffect();

					DefaultEffect(ref newEffect);
					newEffect.smp.ID = id;
					newEffect.smp.Enabled = enabled;
					newEffect.smp.StartTime = startTime;
					newEffect.smp.StopTime = stopTime;
					newEffect.smp.Type = 30;

					// These ten values must stay identical to those in the update branch, or an
					// entry's tuning would depend on whether its ID was new.
					newEffect.smp.DenoiseCAST.NumberOfMotionPixelsThreshold = 0;
					newEffect.smp.DenoiseCAST.StrongEdgeThreshold = 8;
					newEffect.smp.DenoiseCAST.BlockWidth = 4;
					newEffect.smp.DenoiseCAST.BlockHeight = 4;
					newEffect.smp.DenoiseCAST.HistoryWeight = 192;
					newEffect.smp.DenoiseCAST.TemporalDifferenceThreshold = 16;

					newEffect.smp.DenoiseCAST.EdgePixelWeight = 128;
					newEffect.smp.DenoiseCAST.NonEdgePixelWeight = 16;
					newEffect.smp.DenoiseCAST.GaussianThresholdY = 12;
					newEffect.smp.DenoiseCAST.GaussianThresholdUV = 6;

					FEffectList.Add(newEffect);
					// Same guard as the other insert paths; when capture is stopped, the appended
					// entry is not sent to the filter here.
					if (this.Status == VFVideoCaptureStatus.Started && dsVideoEffects != null && dsVideoEffects.IntfAvailable == true)
						this.dsVideoEffects.EffectsIntf.effect += newEffect.smp;
				}
			}
			catch (Exception E)
			{
				if (Debug_Mode == true)
				{
					Logger.Error(Resources.Resources.E_Video_Effects_Denoise_CAST + E.Message);
				}
			}
		}

		#endregion
	}
}
