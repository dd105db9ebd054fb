// Test helper: a fresh data folder (MAHJONG_DATA) for each test; the engine is one global world, so tests run one at a time.
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestData
{
    public static string FreshFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "mahjong-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("MAHJONG_DATA", dir);
        return dir;
    }
}
