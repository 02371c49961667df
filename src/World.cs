using System;
using System.Collections.Generic;
using System.Linq;
using Il2CppScheduleOne.DevUtilities;
using Il2CppScheduleOne.Economy;
using Il2CppScheduleOne.Employees;
using Il2CppScheduleOne.GameTime;
using Il2CppScheduleOne.Levelling;
using Il2CppScheduleOne.Money;
using Il2CppScheduleOne.ObjectScripts;
using Il2CppScheduleOne.Vehicles;
using Player = Il2CppScheduleOne.PlayerScripts.Player;
using Property = Il2CppScheduleOne.Property.Property;
using Business = Il2CppScheduleOne.Property.Business;

namespace CartelLogistics;

/// <summary>
/// The mod's one view of the game. Roles live in the employee ID, because IsRole also runs on
/// clients, where no logistics save data is loaded.
/// </summary>
internal static class World
{
    private const string DriverPrefix = "cartellogistics-driver-";
    private const string SoldierPrefix = "cartellogistics-soldier-";
    /// <summary>
    /// Staff work from 7:00 until 4:00 the next morning.
    /// </summary>
    private const int ShiftStart = 700, ShiftEnd = 400;

    private static string Prefix(Role role) => role == Role.Driver ? DriverPrefix : SoldierPrefix;

    public static bool IsRole(string id, Role role) => id != null && id.StartsWith(Prefix(role), StringComparison.Ordinal);

    public static bool IsLogisticsStaff(string id) => IsRole(id, Role.Driver) || IsRole(id, Role.Soldier);

    /// <summary>
    /// A Driver is hired as a Handler and a Soldier as a Cleaner.
    /// </summary>
    public static EEmployeeType EmployeeTypeFor(Role role) => role == Role.Driver ? EEmployeeType.Handler : EEmployeeType.Cleaner;

    /// <summary>
    /// The game's own pay for the vanilla type underneath the role, or null where it has none.
    /// </summary>
    public static Employee? PayReference(Role role) =>
        NetworkSingleton<EmployeeManager>.InstanceExists ? NetworkSingleton<EmployeeManager>.Instance.GetEmployeePrefab(EmployeeTypeFor(role)) : null;

    /// <summary>
    /// Soldiers cost twice the reference, as LogisticsEmployeeRates pays them.
    /// </summary>
    public static float HiringFee(Role role) => (PayReference(role)?.SigningFee ?? 0f) * (role == Role.Soldier ? 2 : 1);

    public static float DailyWage(Role role) => (PayReference(role)?.DailyWage ?? 0f) * (role == Role.Soldier ? 2 : 1);

    public static bool TryHire(Property? property, Role role, float fee, out string message)
    {
        if (property == null)
        {
            message = "Choose a property for the new employee.";
            return false;
        }
        if (property.Employees.Count >= property.EmployeeCapacity)
        {
            message = $"{property.PropertyName} has no room for another employee.";
            return false;
        }
        if (Money.cashBalance < fee)
        {
            message = "Not enough cash for the signing fee.";
            return false;
        }
        Money.ChangeCashBalance(-fee, true, true);
        var employee = NetworkSingleton<EmployeeManager>.Instance.CreateEmployee(property, EmployeeTypeFor(role), Prefix(role) + Guid.NewGuid().ToString("N"));
        message = $"Hired {employee.FullName} as a {role} at {property.PropertyName}.";
        return true;
    }

    public static IEnumerable<Employee> Staff(Role role) =>
        NetworkSingleton<EmployeeManager>.InstanceExists
            ? NetworkSingleton<EmployeeManager>.Instance.AllEmployees.Where(employee => Available(employee) && IsRole(employee.ID, role))
            : [];

    public static Employee? FindStaff(string id, Role role) => Staff(role).FirstOrDefault(employee => employee.ID == id);

    /// <summary>
    /// Present, not fired, alive and conscious.
    /// </summary>
    public static bool Available(Employee? employee) =>
        employee != null && !employee.Fired && employee.Health != null && !employee.Health.IsDead && employee.IsConscious;

    /// <summary>
    /// Available, with a locker, paid for today and inside the working shift.
    /// </summary>
    public static bool CanWork(Employee? employee) =>
        Available(employee) && employee!.GetHome() != null && employee.PaidForToday
        && NetworkSingleton<TimeManager>.InstanceExists && NetworkSingleton<TimeManager>.Instance.IsCurrentTimeWithinRange(ShiftStart, ShiftEnd);

    public static IEnumerable<LandVehicle> Vans() =>
        NetworkSingleton<VehicleManager>.InstanceExists
            ? NetworkSingleton<VehicleManager>.Instance.PlayerOwnedVehicles.Where(vehicle => vehicle != null)
            : [];

    public static LandVehicle? FindVan(string id) => string.IsNullOrEmpty(id) ? null : Vans().FirstOrDefault(vehicle => vehicle.GUID.ToString() == id);

    public static bool PlayerControls(LandVehicle van) => van.CurrentPlayerOccupancy > 0;

    public static int Rank => NetworkSingleton<LevelManager>.InstanceExists ? (int)NetworkSingleton<LevelManager>.Instance.Rank : 0;

    /// <summary>
    /// Elapsed game minutes: days × 1440 plus the minute of the day (CurrentTime is HHMM).
    /// </summary>
    public static int Minute
    {
        get
        {
            if (!NetworkSingleton<TimeManager>.InstanceExists) return 0;
            var time = NetworkSingleton<TimeManager>.Instance;
            return time.ElapsedDays * 1440 + time.CurrentTime / 100 * 60 + time.CurrentTime % 100;
        }
    }

    public static MoneyManager Money => NetworkSingleton<MoneyManager>.Instance;

    public static IEnumerable<Property> Properties() => Property.OwnedProperties.Where(property => property != null);

    public static IEnumerable<Business> Businesses() => Business.OwnedBusinesses.Where(business => business != null);

    public static Business? FindBusiness(string code) => Businesses().FirstOrDefault(business => business.PropertyCode == code);

    public static IEnumerable<Dealer> Dealers() => Dealer.AllPlayerDealers.Where(dealer => dealer != null);

    public static Dealer? FindDealer(string id) => Dealers().FirstOrDefault(dealer => dealer.ID == id);

    /// <summary>
    /// Each placed storage of the property, found the way DriverRoutes.Shelves finds storage.
    /// </summary>
    public static IEnumerable<Stash> Stashes(Property property)
    {
        foreach (var item in property.BuildableItems)
        {
            if (item == null) continue;
            var storage = item.TryCast<PlaceableStorageEntity>()?.StorageEntity ?? item.TryCast<SurfaceStorageEntity>()?.StorageEntity;
            if (storage != null && storage.ItemSlots.Count > 0) yield return new Stash(item.GUID.ToString(), property, storage);
        }
    }

    public static Stash? FindStash(string id) =>
        Properties().Concat(Businesses()).SelectMany(Stashes).FirstOrDefault(stash => stash.Id == id);

    public static IEnumerable<Player> ActivePlayers() =>
        Player.PlayerList.Where(player => player != null && player.gameObject.activeInHierarchy);
}
