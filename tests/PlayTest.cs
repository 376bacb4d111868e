/*
 * Hooks Unity's log, starts the game through Host and steps five frames, so every test begins at
 * the main menu. The hook is added before Host.Start, so startup exceptions count too. Any
 * exception logged before Dispose fails the test there, and every message is kept in logs for
 * tests that match log text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Starts the game through the host, as the example does, and fails a test that logged an exception.
/// </summary>
public abstract class PlayTest : IDisposable
{
    readonly List<string> exceptions = new List<string>();
    protected readonly List<string> logs = new List<string>();
    readonly LogCallback onLog;

    protected PlayTest()
    {
        onLog = (message, stackTrace, type) =>
        {
            if (type == LogType.Exception) exceptions.Add(message + "\n" + stackTrace);
            logs.Add(message);
        };
        Application.logMessageReceived += onLog;
        Host.Start();
        Run("frames 5");
    }

    public void Dispose()
    {
        Application.logMessageReceived -= onLog;
        Assert.Empty(exceptions);
    }

    protected static void Run(params string[] lines)
    {
        foreach (var line in lines) Host.Run(line);
    }

    protected static bool Active(string name) => GameObject.Find(name) != null;

    protected static string Playing() => Host.Show().Split("playing: ")[1];
}
