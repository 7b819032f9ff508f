using Xunit;

// The engine stand-in and the game's singletons are static: test collections run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
