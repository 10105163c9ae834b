using Xunit;

// The content filter's list paths are static, and the installer's dialogs share one display.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
