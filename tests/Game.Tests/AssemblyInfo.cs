using Xunit;

// The host stand-in is static, as Unity's player loop is: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
