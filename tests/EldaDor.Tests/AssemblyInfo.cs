// The tests share process-wide state (Strings.Culture, the app's services and main thread): one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
