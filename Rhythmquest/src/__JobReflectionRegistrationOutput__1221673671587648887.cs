/*
 * Registers job reflection data for a fixed list of job structs before the first scene loads, so
 * the data exists before those jobs are scheduled. EarlyInit runs once Unity has loaded the
 * assemblies and calls CreateJobReflectionData. That method initialises each listed job in turn
 * and passes any exception to Unity's failure helper so that it does not propagate.
 */
#pragma warning disable 219
using System;
using Unity.Jobs.LowLevel.Unsafe;

[Unity.Jobs.DOTSCompilerGeneratedAttribute]
class __JobReflectionRegistrationOutput__1221673671587648887
{
    public static void CreateJobReflectionData()
    {
        try
        {
            Unity.Jobs.IJobParallelForExtensions.EarlyJobInit<BpmAnalyzer.AudioDataJob>();
            Unity.Jobs.IJobParallelForExtensions.EarlyJobInit<BpmAnalyzer.PeakStftJob>();
            Unity.Jobs.IJobParallelForExtensions.EarlyJobInit<BpmAnalyzer.LogJob>();
            Unity.Jobs.IJobParallelForExtensions.EarlyJobInit<BpmAnalyzer.CombJob>();
            Unity.Jobs.IJobParallelForExtensions.EarlyJobInit<BpmAnalyzer.MaxJob>();
            Unity.Jobs.IJobParallelForExtensions.EarlyJobInit<BpmAnalyzer.StrengthJob>();
            Unity.Jobs.IJobParallelForExtensions.EarlyJobInit<BpmAnalyzer.StrengthsJob>();
            Unity.Jobs.IJobParallelForExtensions.EarlyJobInit<BpmAnalyzer.StartTimeJob>();
            Unity.Jobs.IJobParallelForExtensions.EarlyJobInit<WaveformRenderer.ParallelJob>();
            Unity.Jobs.IJobParallelForExtensions.EarlyJobInit<LevelParticles.ParallelJob>();
            Unity.Jobs.IJobParallelForExtensions.EarlyJobInit<AutoOffset.AudioDataJob>();
            Unity.Jobs.IJobParallelForExtensions.EarlyJobInit<AutoOffset.OffsetScoreJob>();
            Unity.Jobs.IJobParallelForExtensions.EarlyJobInit<DensityChartRenderer.RenderJob>();
            Unity.Jobs.IJobParallelForExtensions.EarlyJobInit<NWaves.Transforms.StftBurst.DirectJob>();
            // FilterJob goes through IJobExtensions, not IJobParallelForExtensions, because the
            // extension used must match the job interface the struct implements. Moving a job to
            // another interface means changing its line here.
            Unity.Jobs.IJobExtensions.EarlyJobInit<NWaves.Filters.CombFeedbackFilterBurst.FilterJob>();
        }
        catch (Exception e)
        {
            // Only the first failure is reported: any job after the failing call in the try block
            // is left uninitialised by this method.
            Unity.Jobs.EarlyInitHelpers.JobReflectionDataCreationFailed(e);
        }
    }

    /// <summary>
    /// AfterAssembliesLoaded makes Unity call this on startup, before the first scene loads.
    /// </summary>
    [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.AfterAssembliesLoaded)]
    public static void EarlyInit()
    {
        CreateJobReflectionData();
    }
}
