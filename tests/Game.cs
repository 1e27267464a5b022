// Runs the host as a player would: a fresh game over its own data folder, its output captured.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Game : IDisposable
{
    static readonly TextWriter console = Console.Out;
    readonly StringWriter output = new StringWriter();
    readonly bool ownsFolder;
    public readonly string Folder;
    public readonly Host Host;

    /// <summary>A new run of the game; given a folder, a later run over an earlier run's data.</summary>
    public Game(string folder = null)
    {
        ownsFolder = folder == null;
        Folder = folder ?? NewFolder();
        Console.SetOut(output);
        Host = new Host(Folder);
    }

    /// <summary>Runs the commands and returns what the game printed meanwhile.</summary>
    public string Run(params string[] commands)
    {
        output.GetStringBuilder().Clear();
        foreach (var command in commands) Host.Do(command);
        return output.ToString();
    }

    /// <summary>Calls into the game directly and returns what it printed.</summary>
    public string Call(Action action)
    {
        output.GetStringBuilder().Clear();
        action();
        return output.ToString();
    }

    public static string NewFolder() => Path.Combine(Path.GetTempPath(), "adventure-test-" + Guid.NewGuid().ToString("N"));

    public GameObject Find(string name) => Host.Find(name);
    public T Get<T>(string name) => Find(name).GetComponent<T>();
    public string Text(string name) => Get<Text>(name).text;
    public Vector3 Position(string name) => Find(name).transform.position;
    public GameControl Control => UnityEngine.Object.FindObjectOfType<GameControl>();

    public string Register(string email = "amy@example.com", string password = "secret1", string username = "Amy") => Run(
        "type Email " + email, "type Password " + password, "click Register",
        "type ConfirmPassword " + password, "click Register", "type Username " + username, "click Continue");

    public string LogIn(string email = "amy@example.com", string password = "secret1", string username = "Amy") => Run(
        "type Email " + email, "type Password " + password, "click LogIn", "type Username " + username, "click Continue");

    /// <summary>A new player in the Adventure scene, online with its player spawned.</summary>
    public static Game InAdventure()
    {
        var game = new Game();
        game.Register();
        game.Run("click Adventure", "wait 1");
        return game;
    }

    public void Dispose()
    {
        Console.SetOut(console);
        if (ownsFolder && Directory.Exists(Folder)) Directory.Delete(Folder, true);
    }
}
