using Xunit;

// The host stand-in is static, as Unity's player loop is: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Saves are written on the thread pool while a test runs frames; on a two-core machine the test
/// runner's own threads can take up the pool's first threads, so it starts with more.
/// </summary>
internal static class ThreadPoolSetup
{
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void Init() => System.Threading.ThreadPool.SetMinThreads(8, 8);
}
