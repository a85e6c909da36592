using Xunit;

// The app keeps process-wide state (MAUI's current application, Essentials, the stand-ins of
// device services), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
