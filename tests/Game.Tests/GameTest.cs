using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays on a fresh engine with its own persistent data folder.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Host.Begin(DataFolder);
        // The same rolls in every run, whatever ran before.
        UnityEngine.Random.InitState(1);
    }

    public virtual void Dispose()
    {
        Engine.Reset();
        Directory.Delete(DataFolder, true);
    }

    /// <summary>
    /// The engine logs a message's exception and goes on, as Unity does; a test fails on any.
    /// </summary>
    protected static void AssertNoExceptions()
    {
        Assert.Empty(Debug.Exceptions);
    }
}
