/*
 * Starts laundering jobs automatically and pays for them with cash stored on labelled shelves.
 * Tick, throttled, passes each business's drop-off stashes to Cargo.TryLaunderFullRun, then lets
 * MoreBusinessBridge fund shops of a MoreBusiness.Mod type found by reflection. The bridge
 * resolves every member it needs when it is built, so a mismatch throws and Tick pauses the
 * integration.
 */
using System;
using System.Reflection;
using System.Linq;
using UnityEngine;
using ItemFramework = Il2CppScheduleOne.ItemFramework;
using Il2CppFishNet.Managing;
using Il2CppFishNet.Connection;
using Il2CppScheduleOne.DevUtilities;
using Money = Il2CppScheduleOne.Money;
using Property = Il2CppScheduleOne.Property;
using MelonLoader;

namespace CartelLogistics;

internal sealed class AutoLaundering
{
    Action<string> _log; MoreBusinessBridge _moreBusiness;
    /// <summary>
    /// The lookup flag is set before TryBind runs, so a missing or failed binding is never retried
    /// by this instance.
    /// </summary>
    bool _lookedUpMoreBusiness; float _nextCheck;
    public AutoLaundering(Action<string> log) => _log = log;
    public void Tick(Settings settings, Action<string> notify)
    {
        // Work runs at most once per 3 seconds of Time.time, and the next check is booked before
        // any work, so a throwing pass does not rerun every frame.
        if (!settings.AutoLaunder || Time.time < _nextCheck) return; _nextCheck = Time.time + 3f;
        foreach (var business in World.Businesses())
        {
            var shelves = DriverRoutes.LabeledStashes(business, settings.DropoffLabel, false);
            if (Cargo.TryLaunderFullRun(business, shelves))
                notify($"Laundering started at {business.PropertyName}.");
        }
        // Errors from binding, such as MissingMemberException, or from Run drop the bridge, and
        // because the flag is already set it stays off.
        try { if (!_lookedUpMoreBusiness) { _lookedUpMoreBusiness = true; _moreBusiness = MoreBusinessBridge.TryBind(); } _moreBusiness?.Run(settings.DropoffLabel, notify); }
        catch (Exception ex) { _moreBusiness = null; _log("More Business integration paused for this session. " + ex.GetBaseException().Message); }
    }
}

internal sealed class MoreBusinessBridge
{
    const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
    readonly FieldInfo _enabled, _saveKey, _days, _shops, _operations, _shopId, _name, _capacity;
    readonly MethodInfo _owns, _laundering;
    readonly FieldInfo _opShop, _opAmount, _opDue, _opStart;
    readonly Type _opType;
    readonly MethodInfo _currentDay;
    MoreBusinessBridge(Type mod)
    {
        var shop = mod.GetNestedType("Shop", Members) ?? throw new MissingMemberException(mod.Name, "Shop");
        _opType = mod.GetNestedType("Op", Members) ?? throw new MissingMemberException(mod.Name, "Op");
        _enabled = RequireField(mod, "_enabled"); _saveKey = RequireField(mod, "_saveKey"); _days = RequireField(mod, "_launderDays");
        _shops = RequireField(mod, "Shops"); _operations = RequireField(mod, "Ops");
        _shopId = RequireField(shop, "Id"); _name = RequireField(shop, "Name"); _capacity = RequireField(shop, "Capacity");
        _owns = RequireMethod(mod, "IsOwned", typeof(bool), shop);
        _laundering = RequireMethod(mod, "Laundering", typeof(float), shop);
        _currentDay = RequireMethod(mod, "Today", typeof(int));
        _opShop = RequireField(_opType, "ShopId"); _opAmount = RequireField(_opType, "Amount");
        _opDue = RequireField(_opType, "DueDay"); _opStart = RequireField(_opType, "StartMin");
    }
    /// <summary>
    /// Uses the first loaded assembly that defines MoreBusiness.Mod, or returns null if none does.
    /// </summary>
    internal static MoreBusinessBridge TryBind() => AppDomain.CurrentDomain.GetAssemblies()
        .Select(assembly => assembly.GetType("MoreBusiness.Mod", false)).FirstOrDefault(type => type != null) is Type mod ? new MoreBusinessBridge(mod) : null;
    public void Run(string dropoff, Action<string> notify)
    {
        // Separators are trimmed first so that the last folder name is taken, e.g. "Saves/Slot_2/"
        // gives "Slot_2".
        var saveKey = System.IO.Path.GetFileName(Singleton<Il2CppScheduleOne.Persistence.LoadManager>.Instance.LoadedGameFolderPath.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar));
        if (!IsReady(saveKey) || _shops.GetValue(null) is not System.Collections.IEnumerable shops) return;
        var properties = World.Properties().ToArray();
        foreach (var shop in shops)
        {
            // Only owned shops whose Laundering value is exactly 0 are funded.
            if (!(bool)_owns.Invoke(null, new[] { shop }) || (float)_laundering.Invoke(null, new[] { shop }) != 0f) continue;
            var name = (string)_name.GetValue(shop);
            int capacity = ((MelonPreferences_Entry<int>)_capacity.GetValue(shop)).Value;
            // The label is the drop-off label plus the shop name, e.g. "Drop" and "Wash" give
            // "Drop / Wash", matched across every property; the query runs lazily inside
            // TrySpendCash.
            var shelves = properties.SelectMany(property => DriverRoutes.LabeledStashes(property, dropoff + " / " + name, false));
            if (capacity > 0 && Cargo.TrySpendCash(shelves, capacity, () => AddOperation(shop, capacity)))
                notify($"Laundering started at {name}.");
        }
    }
    internal bool IsReady(string saveKey)
    {
        return _enabled.GetValue(null) is MelonPreferences_Entry<bool> enabled && enabled.Value && _saveKey.GetValue(null) is string key && key == saveKey;
    }
    /// <summary>
    /// The due day is Today plus the configured days, clamped to at least 1, so Today 12 with a
    /// setting of 0 gives day 13.
    /// </summary>
    void AddOperation(object shop, float amount)
    {
        var op = Activator.CreateInstance(_opType, true);
        var delay = Math.Max(1, ((MelonPreferences_Entry<int>)_days.GetValue(null)).Value);
        _opShop.SetValue(op, _shopId.GetValue(shop)); _opAmount.SetValue(op, amount);
        _opDue.SetValue(op, (int)_currentDay.Invoke(null, null) + delay); _opStart.SetValue(op, World.Minute);
        ((System.Collections.IList)_operations.GetValue(null)).Add(op);
    }
    static FieldInfo RequireField(Type type, string name) => type.GetField(name, Members) ?? throw new MissingMemberException(type.FullName, name);
    /// <summary>
    /// Matches the overload by argument types and demands the exact return type; a missing method
    /// has a null ReturnType and so also throws.
    /// </summary>
    static MethodInfo RequireMethod(Type type, string name, Type returns, params Type[] arguments)
    {
        var method = type.GetMethod(name, Members, null, arguments, null);
        if (method?.ReturnType != returns) throw new MissingMethodException(type.FullName, name);
        return method;
    }
}
