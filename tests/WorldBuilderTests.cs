/*
 * Tests the World Builder scene: the free-flying builder camera, saving and loading the map file,
 * and entering Adventure after it. InWorldBuilder registers a player and opens the scene with one
 * frame run. Camera distances follow from step counts, for example 50 W steps moving 7 units, 0.14
 * per step.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class WorldBuilderTests
{
    /// <summary>
    /// Registers a new player, opens the World Builder and runs one frame so its objects are ready.
    /// </summary>
    static Game InWorldBuilder()
    {
        var game = new Game();
        game.Register();
        game.Run("click WorldBuilder", "wait 0.02");
        return game;
    }

    [Fact]
    public void TheBuilderCameraFliesTurnsAndJumpsOnTheWheel()
    {
        using var game = InWorldBuilder();
        var start = game.Position("BuilderCamera");
        game.Run("key W 50");
        Assert.Equal(start.z + 7, game.Position("BuilderCamera").z, 2);
        game.Run("key LeftControl+W 50");
        // Holding LeftControl moves 0.42 per step, three times normal, after a first step at the
        // normal 0.14.
        Assert.Equal(start.z + 7 + 0.14f + 49 * 0.42f, game.Position("BuilderCamera").z, 2);
        game.Run("key Space 50");
        // Space raises the camera 0.08 per step, 4 units over 50 steps.
        Assert.Equal(start.y + 4, game.Position("BuilderCamera").y, 2);
        game.Run("key D 10");
        Assert.Equal(start.x + 1.4f, game.Position("BuilderCamera").x, 2);

        game.Run("drag 9 0 10");
        var forward = game.Find("BuilderCamera").transform.forward;
        Assert.Equal(1, forward.x, 3);
        var before = game.Position("BuilderCamera");
        game.Run("scroll 1");
        // One wheel notch moves the camera 8 units along the way it faces, here +x.
        Assert.Equal(before.x + 8, game.Position("BuilderCamera").x, 2);

        game.Run("drag 0 100 1");
        // Unlike the adventure camera, the builder camera can pitch to face straight up.
        Assert.Equal(1, game.Find("BuilderCamera").transform.forward.y, 3);
    }

    [Fact]
    public void SaveMapThenLoadMapReplacesTheTerrain()
    {
        using var game = InWorldBuilder();
        Assert.Single(Object.FindObjectsOfType<Terrain>());
        // Loading before any save reports the missing file and leaves the terrain in place.
        Assert.Contains("Load path missing", game.Run("click LoadMap"));
        Assert.Single(Object.FindObjectsOfType<Terrain>());

        Assert.Contains("Saved Sucessfully!", game.Run("click SaveMap"));
        Assert.True(File.Exists(Path.Combine(game.Folder, "playerInfo.dat")));
        var before = Object.FindObjectOfType<Terrain>();
        Assert.Contains("Loaded map!", game.Run("click LoadMap"));
        var after = Assert.Single(Object.FindObjectsOfType<Terrain>());
        // Loading replaces the terrain with a new object rather than reusing the old one, and only
        // one terrain remains.
        Assert.NotSame(before, after);
    }

    [Fact]
    public void EnteringHostsAMatchAndALaterEntryJoinsTheListedOne()
    {
        using var game = new Game();
        game.Register();
        var first = game.Run("click Adventure", "wait 0.2");
        Assert.Contains("Started Room", first);
        // The first entry finds no match listed, so it hosts match 1.
        Assert.Contains("UNet: hosting match 1", first);
        Assert.DoesNotContain("joined match", first);

        var again = game.Run("key Escape", "click MainMenu", "click Adventure", "wait 0.2");
        // A later entry finds match 1 listed and joins it instead of hosting.
        Assert.Contains("UNet: joined match 1", again);
        Assert.DoesNotContain("hosting", again);
    }
}
