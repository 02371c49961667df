/*
 * Exercises the mod's phone app on the host: shelf labels and settings saved from its fields and
 * buttons, settings that survive a restart, the check runner and its console command, and the
 * typing flag while a field has focus. Find searches the first app's container by object name,
 * including inactive children. Button and Texts read a row's named button or every Text under it,
 * and the tests treat those texts as the visible state. A false result from Click marks a button
 * that must not act.
 */
using Il2CppFishNet;
using Il2CppScheduleOne;
using Il2CppScheduleOne.Dialogue;
using Il2CppTMPro;
using MelonLoader;
using S1API.Console;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace CartelLogistics.Tests;

public class PhoneAppTests
{
    static GameObject Find(Game game, string name) =>
        game.Host.Apps[0].Container.GetComponentsInChildren<Transform>(true).First(child => child.gameObject.name == name).gameObject;

    static Button Button(Game game, string row, string button) => Find(game, row).transform.Find(button).GetComponent<Button>();

    static string[] Texts(Game game, string name) => Find(game, name).GetComponentsInChildren<Text>(true).Select(text => text.text).ToArray();

    [Fact]
    public void SaveShelfLabelsStoresTrimmedLabelsAndRefusesLabelsEqualWithoutCase()
    {
        using var game = new Game();
        game.Host.Apps[0].Open();
        var fields = game.Host.Apps[0].Container.GetComponentsInChildren<TMP_InputField>();
        (fields[0].text, fields[1].text) = ("  ", "  Van In  ");
        Assert.True(Button(game, "Shelf labels", "Save shelf labels").Click());
        Assert.Equal(["Shelf labels saved."], Texts(game, "Status"));
        Assert.Equal(("DRIVER PICKUP", "Van In"), (fields[0].text, fields[1].text));
        // van in differs from the dropoff Van In only in case, so the save is refused and the
        // stored pickup label stays DRIVER PICKUP.
        fields[0].text = "van in";
        Assert.True(Button(game, "Shelf labels", "Save shelf labels").Click());
        Assert.Equal(["Pickup and dropoff need different labels."], Texts(game, "Status"));
        Assert.Equal("DRIVER PICKUP", CartelLogisticsMod.CurrentSettings.PickupLabel);
    }

    [Fact]
    public void ANumberStopsAtItsBoundAndSettingsSurviveARestart()
    {
        using var game = new Game();
        game.Host.Apps[0].Open();
        // Five clicks of + push the minimum rank against its bound, which is stored as 10 and
        // shown as Kingpin.
        for (var click = 0; click < 5; click++) Assert.True(Button(game, "Minimum attack rank", "+").Click());
        Assert.True(Button(game, "Auto launder", "Off").Click());
        // The value is already in the preferences file before the restart reads it back.
        Assert.Contains("MinimumRank = 10", File.ReadAllText(MelonPreferences.FilePath));
        using var next = game.Restart();
        // The restarted Game's rows show the saved rank and Auto launder switched On.
        Assert.Equal(["Minimum attack rank", "−", "Kingpin", "+"], Texts(next, "Minimum attack rank"));
        Assert.Equal(["Auto launder", "On"], Texts(next, "Auto launder"));
    }

    [Fact]
    public void RunChecksOnALoadedHostSessionPassesEveryCheckAndClcheckLogsTheSame()
    {
        using var game = new Game();
        var home = game.AddProperty("home", Vector3.zero);
        game.AddLot(home, new Vector3(0, 0, 10));
        game.Hire(Role.Driver, home);
        game.Hire(Role.Soldier, home);
        new GameObject("Fixer").AddComponent<DialogueController_Fixer>();
        game.Host.Apps[0].Open();
        var run = Button(game, "Test controls", "Run checks");
        // Run checks does nothing until Show test controls is switched on.
        Assert.False(run.Click());
        Assert.True(Button(game, "Show test controls", "Off").Click());
        Assert.True(run.Click());
        var summary = Assert.Single(Texts(game, "Status"));
        // Either all 9 checks pass, or 8 pass and 1 is skipped; both summaries are accepted.
        Assert.Contains(summary, new[] { "8 checks passed, 1 skipped. Details in MelonLoader.", "9 checks passed, 0 skipped. Details in MelonLoader." });
        // The clcheck console command logs a line that contains the same summary.
        Assert.Contains(summary, Game.Log(() => Assert.True(ConsoleCommands.Run("clcheck"))));
        Assert.True(Button(game, "Test controls", "Test clipboard").Click());
        Assert.StartsWith("Clipboard check passed.", Assert.Single(Texts(game, "Status")));
        // The app icon is 48 by 48 pixels.
        Assert.Equal((48, 48), (game.Host.Apps[0].Icon.texture.width, game.Host.Apps[0].Icon.texture.height));
    }

    [Fact]
    public void TypingRaisesIsTypingUntilTheFieldIsLeftAndAGuestSeesTheHostNote()
    {
        using var game = new Game();
        var app = game.Host.Apps[0];
        var field = app.Container.GetComponentsInChildren<TMP_InputField>(true)[0];
        // The host sees Settings, and Host settings stays hidden.
        Assert.Equal((true, false), (Find(game, "Settings").activeSelf, Find(game, "Host settings").activeSelf));
        // Each way of leaving the field must clear IsTyping: deselecting it, closing the app, or
        // turning the session into a guest and running one frame.
        foreach (var leave in new Action[] { () => field.Deselect(), app.Close, () => { InstanceFinder.IsHost = false; game.Frames(1); } })
        {
            app.Open();
            Assert.True(field.Select());
            Assert.True(GameInput.IsTyping);
            leave();
            Assert.False(GameInput.IsTyping);
            // Deselecting again resets the field before the next round.
            field.Deselect();
        }
        // After the switch to guest the panels swap, and the guest sees the host note instead of
        // the settings.
        Assert.Equal((false, true), (Find(game, "Settings").activeSelf, Find(game, "Host settings").activeSelf));
    }
}
