// Mono's WinForms runs one UI driver per process: the window tests must not run side by side.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
