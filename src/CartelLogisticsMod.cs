/*
 * Runs a per-save logistics session for the host and shows its messages to the player. Every half
 * second, OnUpdate checks that this instance is host, the game is loaded and a local player
 * exists. When the loaded save folder changes, it starts a new session. A session loads
 * OperationsData from that folder, builds Operations with notification, text and warning
 * callbacks, and hooks the save-complete event so route data is written after each game save. An
 * exception ends the session and blocks a restart on that folder until the host or load checks
 * lapse.
 */
using System.IO;
using System.Linq;
using Il2CppFishNet;
using Il2CppScheduleOne.DevUtilities;
using Il2CppScheduleOne.Persistence;
using Il2CppScheduleOne.PlayerScripts;
using Il2CppScheduleOne.UI;
using MelonLoader;
using UnityEngine;
using Player = Il2CppScheduleOne.PlayerScripts.Player;

namespace CartelLogistics;

public sealed class CartelLogisticsMod : MelonMod
{
    private string? _savePath;
    private float _nextTick;
    /// <summary>
    /// Save folder whose session threw. While it matches the loaded path, no session is begun.
    /// </summary>
    private string? _failedSavePath;
    private bool _saveListener;
    internal static Settings CurrentSettings { get; private set; } = null!;
    internal static Operations? CurrentOperations { get; private set; }

    public override void OnInitializeMelon()
    {
        CurrentSettings = new Settings();
        LoggerInstance.Msg("Cartel Logistics is ready. Global settings are in the CartelLogistics phone app.");
    }

    public override void OnUpdate()
    {
        if (Time.unscaledTime < _nextTick) return;
        // Throttles work to at most twice per second of unscaled time, so the cadence stays the
        // same when the game's time scale changes.
        _nextTick = Time.unscaledTime + 0.5f;
        try
        {
            LogisticsPhoneApp.Active?.UpdateAuthority();
            var load = Singleton<LoadManager>.InstanceExists ? Singleton<LoadManager>.Instance : null;
            if (!InstanceFinder.IsHost && load is { IsGameLoaded: true, IsLoading: false } &&
                Player.Local != null)
                LogisticsEmployeeRates.RefreshGuestRates();
            // If this instance is not the host, the game is loading or not loaded, or there is no
            // local player, any running session is ended. The failure marker is also cleared so a
            // later load can retry.
            if (!InstanceFinder.IsHost || load == null || !load.IsGameLoaded ||
                load.IsLoading || Player.Local == null)
            {
                if (CurrentOperations != null) EndSession();
                _failedSavePath = null;
                return;
            }
            var path = load.LoadedGameFolderPath;
            if (string.IsNullOrEmpty(path) || _failedSavePath == path) return;
            // A different folder, such as another save being loaded, closes the old session before
            // the new folder's data is loaded.
            if (_savePath != path)
            {
                EndSession();
                BeginSession(path);
            }
            // Do not inspect dozens of runtime drivers while the game is writing its save.
            if (!Singleton<SaveManager>.Instance.IsSaving)
            {
                var operations = CurrentOperations;
                if (operations != null)
                {
                    // With no active players, only incidents are ticked.
                    if (World.ActivePlayers().Any())
                        operations.Tick();
                    else
                        operations.TickIncident();
                }
            }
        }
        catch (System.Exception ex)
        {
            LoggerInstance.Error($"Cartel Logistics stopped for this session. {ex}");
            // Falls back to the loader's current path when the failure came before _savePath was
            // set, for example inside OperationsData.Load.
            _failedSavePath = _savePath ?? (Singleton<LoadManager>.InstanceExists
                ? Singleton<LoadManager>.Instance.LoadedGameFolderPath : null);
            EndSession();
        }
    }

    private void BeginSession(string path)
    {
        DriverRoutes.ResetCache();
        var data = OperationsData.Load(path);
        _savePath = path;
        CurrentOperations = new Operations(
            data,
            CurrentSettings,
            Notify,
            SendIncidentText,
            message => LoggerInstance.Warning(message));
        S1API.Utils.EventHelper.AddListener(OnGameSaved, Singleton<SaveManager>.Instance.onSaveComplete);
        // Records the hook so EndSession removes the listener only when it was added.
        _saveListener = true;
        LoggerInstance.Msg($"Loaded logistics for {Path.GetFileName(path)} with {data.Routes.Count} routes.");
    }

    private void OnGameSaved()
    {
        // Route data is not written when the game's own save reported an error.
        if (_savePath == null || CurrentOperations == null || SaveManager.SaveError) return;
        try { CurrentOperations.Data.Save(_savePath); }
        catch (System.Exception ex)
        {
            LoggerInstance.Error($"Could not save the logistics routes. {ex}");
            Notify("Could not save logistics routes. Check the MelonLoader log.");
        }
    }

    public override void OnSceneWasUnloaded(int buildIndex, string sceneName)
    {
        if (sceneName == "Main")
            EndSession();
    }

    public override void OnDeinitializeMelon() => EndSession();

    private void EndSession()
    {
        if (_saveListener && Singleton<SaveManager>.InstanceExists)
            S1API.Utils.EventHelper.RemoveListener(OnGameSaved, Singleton<SaveManager>.Instance.onSaveComplete);
        _saveListener = false;
        // Clears the shared state before Stop runs, so a throwing Stop still leaves no session
        // behind. This also lets the method run when no session exists.
        var operations = CurrentOperations;
        CurrentOperations = null;
        _savePath = null;
        try { operations?.Stop(); }
        catch (System.Exception ex) { LoggerInstance.Warning("Could not release all logistics objects. " + ex.Message); }
        DriverRoutes.ResetCache();
    }

    private void Notify(string text)
    {
        LoggerInstance.Msg(text);
        if (Singleton<NotificationsManager>.InstanceExists)
            Singleton<NotificationsManager>.Instance.SendNotification("Cartel Logistics", text, null, 8f, true);
    }

    private void SendIncidentText(string text)
    {
        LoggerInstance.Msg(text);
        try
        {
            // Incident texts are sent as phone messages from the NPC with this id. A missing NPC
            // or a failed send is only logged.
            var manny = S1API.Entities.NPC.Get("manny_oakfield");
            if (manny == null)
            {
                LoggerInstance.Warning("Manny is unavailable to send the cartel alert.");
                return;
            }
            manny.Messaging.SendTextMessage(text, null, 1f, true);
        }
        catch (System.Exception ex)
        {
            LoggerInstance.Warning("Could not send the cartel text. " + ex.GetBaseException().Message);
        }
    }
}
