// The tests share one Windows Forms message loop and the stand-in cameras, so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
