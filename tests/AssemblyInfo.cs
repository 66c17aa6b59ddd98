using Xunit;

//the program keeps static state (singletons, the open task): one test at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]
