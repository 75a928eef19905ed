using Xunit;

// Test classes run one after another: under Mono, classes started together at times crash the
// test host in native code (SIGSEGV) before any test runs.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
