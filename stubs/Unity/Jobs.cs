// Stand-in for Unity.Jobs: the parallel-for job interface, and a Schedule that runs every Execute on the calling thread before it returns.
namespace Unity.Jobs
{
    public interface IJobParallelFor
    {
        void Execute(int index);
    }

    /// <summary>Scheduled work has already run by the time a handle exists, so Complete has nothing to wait for.</summary>
    public struct JobHandle
    {
        public void Complete()
        {
        }
    }

    public static class IJobParallelForExtensions
    {
        /// <summary>Runs Execute for every index from 0 to arrayLength - 1, in order; the batch size only matters to a worker pool.</summary>
        public static JobHandle Schedule<T>(this T jobData, int arrayLength, int innerloopBatchCount) where T : struct, IJobParallelFor
        {
            for (int i = 0; i < arrayLength; i++)
            {
                jobData.Execute(i);
            }
            return default;
        }
    }
}
