using Xunit;

// the serialization sessions, the package pool and the settings are static: the tests run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]
