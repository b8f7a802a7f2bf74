using Xunit;

// Mono's WinForms keeps one driver for the whole process: tests that make forms run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
