// The tests share the program's static state (settings, schema) and one display.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
