// Test helper: a fresh data folder (MAHJONG_DATA) for each test; the engine is one global world, so tests run one at a time.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestData
{
    // The host notes the game's static values before any test changes one, so each GameHost.Start is a fresh process.
    [ModuleInitializer]
    internal static void BeforeAnyTest()
    {
        // Runs GameHost's static constructor before any test code, so it notes the game's static
        // values while they are still untouched.
        RuntimeHelpers.RunClassConstructor(typeof(GameHost).TypeHandle);
    }

    public static string FreshFolder()
    {
        // A new GUID without dashes gives each call its own folder.
        string dir = Path.Combine(Path.GetTempPath(), "mahjong-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        // Set before GameHost.Start, so the game's files go into this folder.
        Environment.SetEnvironmentVariable("MAHJONG_DATA", dir);
        return dir;
    }
}
