using System;
using System.IO;
using Example;
using UnityEngine;
using Xunit;

// The engine stand-in holds one scene for the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test builds the example's scene afresh, with best scores in a file of its own and what the
/// game prints captured.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected const string BestKey = "25KFEA9J1";

    private static readonly string _online = Program.InternetCheckURL(true);
    private readonly TextWriter _console = Console.Out;
    private readonly StringWriter _printed = new StringWriter();

    protected Scene scene;

    protected GameTest()
    {
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
        Console.SetOut(_printed);
    }

    protected string Printed => _printed.ToString();

    protected Transform Runner => scene.player.transform;

    protected void Start(bool _online = true) => scene = new Scene(_online ? GameTest._online : Program.InternetCheckURL(false));

    /// <summary>
    /// Past the splash, with the round that waits paused resumed.
    /// </summary>
    protected void Play(bool _online = true)
    {
        Start(_online);
        Do("wait 3.6", "pause");
    }

    protected void Do(params string[] _commands)
    {
        foreach (string command in _commands)
        {
            Assert.True(scene.Command(command), command);
        }
    }

    /// <summary>
    /// Runs frames until the condition holds, for 10 s at most.
    /// </summary>
    protected void Until(Func<bool> _condition)
    {
        for (int i = 0; i < 600 && !_condition(); i++)
        {
            scene.Frames(1);
        }

        Assert.True(_condition());
    }

    public void Dispose()
    {
        Console.SetOut(_console);
        File.Delete(PlayerPrefs.path);
    }
}
