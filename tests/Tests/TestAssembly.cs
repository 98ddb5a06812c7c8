using Xunit;

// Several tests set the static Environment.Current the program uses, so test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
