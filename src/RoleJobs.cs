/*
 * Harmony patches keep employees that World marks as logistics staff, by ID, out of vanilla work.
 * Cleaners never start a task, and packagers get null for station, brick press and transit-route
 * lookups. Waiting outside is refused while a convoy or soldier duty controls their movement. A
 * postfix on Employee.Initialize sets their signing fee and daily wage from a per-role pay
 * reference, doubling both for soldiers. RefreshGuestRates reapplies that postfix to every
 * existing employee.
 */
using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;
using Il2CppScheduleOne.DevUtilities;
using Il2CppScheduleOne.Employees;
using Il2CppScheduleOne.Management;
using Il2CppScheduleOne.ObjectScripts;

namespace CartelLogistics
{
    [HarmonyPatch(typeof(Cleaner), nameof(Cleaner.TryStartNewTask))]
    internal static class CleanerRoleJobs
    {
        /// <summary>
        /// Returning false skips the vanilla TryStartNewTask, but only for logistics staff.
        /// </summary>
        private static bool Prefix(Cleaner __instance) => !World.IsLogisticsStaff(__instance.ID);
    }

    [HarmonyPatch]
    internal static class HandlerRolePackaging
    {
        /// <summary>
        /// Both methods return a PackagingStation, so one prefix with a PackagingStation result
        /// serves both.
        /// </summary>
        private static IEnumerable<MethodBase> TargetMethods()
        {
            yield return AccessTools.Method(typeof(Packager), nameof(Packager.GetStationToAttend));
            yield return AccessTools.Method(typeof(Packager), nameof(Packager.GetStationMoveItems));
        }
        private static bool Prefix(Packager __instance, ref PackagingStation __result)
        {
            if (!World.IsLogisticsStaff(__instance.ID)) return true;
            // A null result reads as no station to use, and returning false skips the original
            // lookup.
            __result = null;
            return false;
        }
    }


    [HarmonyPatch]
    internal static class HandlerRoleBrickPress
    {
        private static IEnumerable<MethodBase> TargetMethods()
        {
            yield return AccessTools.Method(typeof(Packager), nameof(Packager.GetBrickPress));
            yield return AccessTools.Method(typeof(Packager), nameof(Packager.GetBrickPressMoveItems));
        }
        private static bool Prefix(Packager __instance, ref BrickPress __result)
        {
            if (!World.IsLogisticsStaff(__instance.ID)) return true;
            __result = null;
            return false;
        }
    }

    [HarmonyPatch(typeof(Packager), nameof(Packager.GetTransitRouteReady))]
    internal static class HandlerRoleTransit
    {
        private static bool Prefix(Packager __instance, ref AdvancedTransitRoute __result, ref Il2CppScheduleOne.ItemFramework.ItemInstance item)
        {
            if (!World.IsLogisticsStaff(__instance.ID)) return true;
            __result = null;
            // The item argument is cleared along with the route, so the caller gets neither.
            item = null;
            return false;
        }
    }

    [HarmonyPatch(typeof(Employee), nameof(Employee.SetWaitOutside))]
    internal static class LogisticsWaitOutside
    {
        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, a call with wait=false always passes, and
        /// wait=true is blocked if the employee is in transit with a convoy or under soldier-duty
        /// movement control.
        /// </summary>
        private static bool Prefix(Employee __instance, bool wait) =>
            !wait || !Convoy.CrewInTransit.Contains(__instance.Pointer) && !SoldierDuty.ControlsMovement(__instance.Pointer);
    }

    [HarmonyPatch(typeof(Employee), nameof(Employee.Initialize))]
    internal static class LogisticsEmployeeRates
    {
        /// <summary>
        /// This calls the postfix directly on each non-null employee, so a changed pay reference
        /// also applies to employees who were initialized earlier.
        /// </summary>
        internal static void RefreshGuestRates()
        {
            if (!NetworkSingleton<EmployeeManager>.InstanceExists) return;
            foreach (var employee in NetworkSingleton<EmployeeManager>.Instance.AllEmployees)
            {
                if (employee != null) Postfix(employee);
            }
        }

        private static void Postfix(Employee __instance)
        {
            if (!World.IsLogisticsStaff(__instance.ID) || !NetworkSingleton<EmployeeManager>.InstanceExists) return;
            var soldier = World.IsRole(__instance.ID, Role.Soldier);
            var reference = World.PayReference(soldier ? Role.Soldier : Role.Driver);
            // With no pay reference for the role, the employee's current rates are left unchanged.
            if (reference == null) return;

            // For example, a reference signing fee of 500 and daily wage of 100 gives a soldier
            // 1000 and 200, and a driver 500 and 100.
            var multiplier = soldier ? 2 : 1;
            var signingFee = reference.SigningFee * multiplier;
            var dailyWage = reference.DailyWage * multiplier;
            if (__instance.SigningFee != signingFee) __instance.SigningFee = signingFee;
            if (__instance.DailyWage != dailyWage) __instance.DailyWage = dailyWage;
        }
    }
}
