/*
 * Wraps the CartelLogistics MelonPreferences category. The constructor registers each entry with
 * its default, getters clamp or normalize the stored value on every read, and setters clamp the
 * same way before assigning and saving preferences immediately.
 */
namespace CartelLogistics;

using System;
using MelonLoader;

internal sealed class Settings
{
    /// <summary>
    /// These defaults also serve as fallbacks when a stored label is blank.
    /// </summary>
    internal const string DefaultPickupLabel = "DRIVER PICKUP";
    internal const string DefaultDropoffLabel = "DRIVER DROPOFF";

    private readonly MelonPreferences_Entry<bool> _raids, _ambushes, _playtestTools, _autoLaunder;
    private readonly MelonPreferences_Entry<int> _minimumRank, _raidHours, _ambushChance, _attackers, _armedChance, _shotgunChance, _idleSeconds;
    private readonly MelonPreferences_Entry<string> _pickupLabel, _dropoffLabel;

    public bool Raids => _raids.Value;
    public bool Ambushes => _ambushes.Value;
    /// <summary>
    /// Getters clamp rather than fix the stored value, so an out-of-range edit stays on disk but is
    /// read within range; for example a MinimumRank of 15 reads as 10.
    /// </summary>
    public int MinimumRank => Math.Clamp(_minimumRank.Value, 0, 10);
    public int RaidHours => Math.Clamp(_raidHours.Value, 6, 240);
    public int AmbushChance => Math.Clamp(_ambushChance.Value, 0, 100);
    public int Attackers => Math.Clamp(_attackers.Value, 1, 5);
    public int ArmedChance => Math.Clamp(_armedChance.Value, 0, 100);
    public int ShotgunChance => Math.Clamp(_shotgunChance.Value, 0, 100);
    public bool PlaytestTools => _playtestTools.Value;
    public string PickupLabel => NormalizeLabel(_pickupLabel.Value, DefaultPickupLabel);
    public string DropoffLabel => NormalizeLabel(_dropoffLabel.Value, DefaultDropoffLabel);
    public int IdleSeconds => Math.Clamp(_idleSeconds.Value, 1, 300);
    public bool AutoLaunder => _autoLaunder.Value;

    /// <summary>
    /// The second argument of each CreateEntry is the default for that entry.
    /// </summary>
    public Settings()
    {
        var settings = MelonPreferences.CreateCategory("CartelLogistics");
        _raids = settings.CreateEntry("PropertyRaids", true);
        _ambushes = settings.CreateEntry("VanAmbushes", true);
        _minimumRank = settings.CreateEntry("MinimumRank", 6);
        _raidHours = settings.CreateEntry("MinimumHoursBetweenRaids", 48);
        _ambushChance = settings.CreateEntry("AmbushChancePercent", 20);
        _attackers = settings.CreateEntry("Attackers", 3);
        _armedChance = settings.CreateEntry("ArmedAttackersPercent", 100);
        _shotgunChance = settings.CreateEntry("ShotgunsAmongArmedAttackersPercent", 8);
        _playtestTools = settings.CreateEntry("PlaytestTools", false);
        _pickupLabel = settings.CreateEntry("PickupLabel", DefaultPickupLabel);
        _dropoffLabel = settings.CreateEntry("DropoffLabel", DefaultDropoffLabel);
        _idleSeconds = settings.CreateEntry("StopIdleSeconds", 12);
        _autoLaunder = settings.CreateEntry("AutoLaunder", false);
    }

    /// <summary>
    /// Both labels are normalized first and then compared ignoring case; on a match nothing is
    /// stored and false is returned, so the two labels stay distinguishable. For example, a blank
    /// pickup and a dropoff of "driver pickup" both become the default pickup text, and the call
    /// fails.
    /// </summary>
    public bool SaveLabels(string pickup, string dropoff)
    {
        pickup = NormalizeLabel(pickup, DefaultPickupLabel);
        dropoff = NormalizeLabel(dropoff, DefaultDropoffLabel);
        if (string.Equals(pickup, dropoff, StringComparison.OrdinalIgnoreCase)) return false;
        _pickupLabel.Value = pickup; _dropoffLabel.Value = dropoff;
        MelonPreferences.Save();
        return true;
    }

    /// <summary>
    /// Setters apply the same ranges as the getters and persist at once; each call saves all
    /// MelonPreferences.
    /// </summary>
    public void SetIdleSeconds(int value) => SaveSetting(_idleSeconds, Math.Clamp(value, 1, 300));
    public void SetAutoLaunder(bool value) => SaveSetting(_autoLaunder, value);
    public void SetRaids(bool value) => SaveSetting(_raids, value);
    public void SetAmbushes(bool value) => SaveSetting(_ambushes, value);
    public void SetMinimumRank(int value) => SaveSetting(_minimumRank, Math.Clamp(value, 0, 10));
    public void SetRaidHours(int value) => SaveSetting(_raidHours, Math.Clamp(value, 6, 240));
    public void SetAmbushChance(int value) => SaveSetting(_ambushChance, Math.Clamp(value, 0, 100));
    public void SetAttackers(int value) => SaveSetting(_attackers, Math.Clamp(value, 1, 5));
    public void SetArmedChance(int value) => SaveSetting(_armedChance, Math.Clamp(value, 0, 100));
    public void SetShotgunChance(int value) => SaveSetting(_shotgunChance, Math.Clamp(value, 0, 100));
    public void SetPlaytestTools(bool value) => SaveSetting(_playtestTools, value);

    /// <summary>
    /// Trims, maps null or blank to the fallback, and keeps at most 48 characters, so a
    /// 60-character label keeps its first 48.
    /// </summary>
    private static string NormalizeLabel(string label, string fallback)
    {
        var value = label?.Trim() ?? "";
        return value.Length == 0 ? fallback : value[..Math.Min(48, value.Length)];
    }

    private static void SaveSetting<T>(MelonPreferences_Entry<T> setting, T value)
    {
        setting.Value = value;
        MelonPreferences.Save();
    }
}
