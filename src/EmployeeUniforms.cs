/*
 * A Harmony prefix on the employee's initialize RPC gives logistics staff a generated uniform in
 * place of their display outfit. Drivers get the driver pieces, and every other logistics role
 * gets the soldier pieces. Each role's outfit is built on first use from clothing registry items
 * and stored in a static dictionary that all employees share. A failed build is stored as null, so
 * later calls keep the vanilla outfit without trying again.
 */
using HarmonyLib;
using Il2CppInterop.Runtime.InteropTypes.Arrays;
using Il2CppScheduleOne;
using Il2CppScheduleOne.Clothing;
using Il2CppScheduleOne.Core.Avatar;
using Il2CppScheduleOne.Employees;
using MelonLoader;
using UnityEngine;

namespace CartelLogistics
{
    // The employee decides its network-shared uniform for itself. This changes only that display outfit.
    [HarmonyPatch(typeof(Employee), nameof(Employee.RpcLogic___Initialize_2260823878))]
    internal static class EmployeeUniforms
    {
        /// <summary>
        /// Each entry pairs a registry item ID with the colour its default instance is made in, and
        /// the array order becomes the order of AvatarObjects.
        /// </summary>
        private static readonly (string, EClothingColor)[] DriverPieces =
        [
            ("tshirt", EClothingColor.White),
            ("collarjacket", EClothingColor.Orange),
            ("cargopants", EClothingColor.Navy),
            ("combatboots", EClothingColor.Charcoal),
            ("cap", EClothingColor.Navy)
        ];
        private static readonly (string, EClothingColor)[] SoldierPieces =
        [
            ("tshirt", EClothingColor.Charcoal),
            ("tacticalvest", EClothingColor.DarkGreen),
            ("cargopants", EClothingColor.DarkGreen),
            ("combatboots", EClothingColor.Black),
            ("fingerlessgloves", EClothingColor.Black),
            ("cap", EClothingColor.Crimson)
        ];

        /// <summary>
        /// Keyed by role, so there is at most one Outfit object per role, shared by every matching
        /// employee.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<Role, Outfit> Uniforms = new();

        /// <summary>
        /// As a prefix, this runs before the original initialize logic, so that logic already sees
        /// the replaced EmployeeOutfit.
        /// </summary>
        private static void Prefix(Employee __instance, string id)
        {
            if (!World.IsLogisticsStaff(id)) return;
            // Any logistics role that is not Driver falls through to the soldier uniform.
            var type = World.IsRole(id, Role.Driver) ? Role.Driver : Role.Soldier;
            if (!Uniforms.TryGetValue(type, out var outfit))
            {
                outfit = CreateOutfit(type);
                // The result is stored even when it is null, so a failed build is not retried by
                // later employees.
                Uniforms[type] = outfit;
            }

            // Unity Object conversion: a missing reference must not replace valid vanilla clothing.
            if (outfit != null) __instance.EmployeeOutfit = outfit;
        }

        private static Outfit CreateOutfit(Role role)
        {
            // Catch failure inside this method; an uncaught method exception escaping an
            // Il2CppInterop prefix is reported outside managed code and only logs an error.
            try
            {
                var pieces = role == Role.Driver ? DriverPieces : SoldierPieces;
                var serialized = new Il2CppReferenceArray<SerializedAvatarObject>(pieces.Length);
                for (var i = 0; i < pieces.Length; i++)
                {
                    var (itemId, color) = pieces[i];
                    // TryCast yields null when the item is not clothing, and the ?. covers an item
                    // missing from the registry, so both cases reach the check below.
                    var definition = Registry.GetItem(itemId)?.TryCast<ClothingDefinition>();
                    // One missing piece aborts the whole outfit instead of leaving a null slot,
                    // and the catch below turns this into a warning.
                    if (definition == null) throw new System.InvalidOperationException($"Clothing item '{itemId}' is unavailable.");
                    serialized[i] = definition.GetDefaultInstance(color).GetSerializedAvatarObject();
                }

                var outfit = ScriptableObject.CreateInstance<Outfit>();
                outfit.name = $"Cartel Logistics {role} uniform";
                outfit.AvatarObjects = serialized;
                return outfit;
            }
            catch (System.Exception exception)
            {
                MelonLogger.Warning($"Cartel Logistics could not create the {role} uniform. {exception.Message}");
                return null;
            }
        }
    }
}
