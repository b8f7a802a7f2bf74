using Xunit;

// The programs keep their state in static fields and open WinForms windows: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
