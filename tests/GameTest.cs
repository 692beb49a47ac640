using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Events;
using Gameplay.Player;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game through the example's host and reads what it printed; an exception logged by a script
/// fails the test.
/// </summary>
public abstract class GameTest : IDisposable
{
    readonly StringWriter _output = new StringWriter();
    protected bool ExceptionExpected;

    protected GameTest() => Console.SetOut(_output);

    protected string Output => _output.ToString();

    protected int Count(string line) => Output.Split('\n').Count(l => l.TrimEnd() == line);

    protected static void Run(params string[] commands)
    {
        foreach (var command in commands) Host.Do(command);
    }

    /// <summary>Starts a game and crashes the ball; the game-over panel is up.</summary>
    protected static void Die() => Run("touch", "release", "land 60 0", "wait 2.1");

    protected static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

    /// <summary>An active object of the scenes by name, or null.</summary>
    protected static GameObject Named(string name) => Engine.Objects.FirstOrDefault(g => g.name == name);

    protected static Rigidbody2D Ball => Find<PlayerController>().GetComponent<Rigidbody2D>();

    protected static List<Event> Listen(params string[] types)
    {
        var seen = new List<Event>();
        foreach (var type in types) GameEvents.AddListener(type, seen.Add);
        return seen;
    }

    public void Dispose()
    {
        if (!ExceptionExpected) Assert.DoesNotContain("Exception:", Output);
    }
}
