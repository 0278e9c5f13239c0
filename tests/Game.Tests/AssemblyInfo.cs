using Xunit;

// The game keeps its state in statics and the engine stand-in runs one player loop: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
