using Xunit;

// The app keeps its user, settings and services in static state (UserData, DependencyService, caches),
// so test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
