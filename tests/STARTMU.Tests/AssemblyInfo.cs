using Xunit;

// The tool keeps its state in statics and in Setting.ini beside the assembly: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
