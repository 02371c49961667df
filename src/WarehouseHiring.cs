/*
 * Host-side Harmony patches on the fixer dialogue add Driver and Soldier hiring choices and handle
 * them. The choice list gets two entries copied from a Packager or Handler choice. Picking one
 * records the role together with the controller's instance ID in a shared selection. A later
 * CONFIRM on that same controller hires through World.TryHire and skips the vanilla confirm. A
 * pending soldier selection also changes the quoted fees in the finalize text and the cash check.
 */
using HarmonyLib;
using Il2CppFishNet;
using Il2CppScheduleOne.DevUtilities;
using Il2CppScheduleOne.Dialogue;
using Il2CppScheduleOne.Money;
using Il2CppScheduleOne.Variables;
using MelonLoader;
using UnityEngine;

namespace CartelLogistics
{
    [HarmonyPatch(typeof(DialogueController_Fixer))]
    internal static class WarehouseHiring
    {
        internal const string DriverChoice = "CartelLogistics.Driver";
        internal const string SoldierChoice = "CartelLogistics.Soldier";
        private const string ConfirmChoice = "CONFIRM";
        /// <summary>
        /// Null when no Driver or Soldier choice is pending. Dialogue holds the controller's
        /// instance ID, so a CONFIRM from any other controller goes to vanilla.
        /// </summary>
        private static (int Dialogue, Role Role)? _selection;

        /// <summary>
        /// Returns true only when the two choices were added. It returns false if they are already
        /// in the list, which prevents duplicates, or if no Packager or Handler choice exists to
        /// copy.
        /// </summary>
        internal static bool AddRoleChoices(Il2CppSystem.Collections.Generic.List<DialogueChoiceData> choices)
        {
            DialogueChoiceData model = null;
            foreach (var option in choices)
            {
                if (option.ChoiceLabel == DriverChoice || option.ChoiceLabel == SoldierChoice) return false;
                if (option.ChoiceLabel is "Packager" or "Handler") model = option;
            }
            if (model == null) return false;

            // Copies the model's Guid and worldspace flag, and only the label tells the callback
            // that this is a custom role.
            choices.Add(new DialogueChoiceData
            {
                Guid = model.Guid,
                ChoiceLabel = DriverChoice,
                ChoiceText = "Driver",
                ShowWorldspaceDialogue = model.ShowWorldspaceDialogue
            });
            choices.Add(new DialogueChoiceData
            {
                Guid = model.Guid,
                ChoiceLabel = SoldierChoice,
                ChoiceText = "Soldier",
                ShowWorldspaceDialogue = model.ShowWorldspaceDialogue
            });
            return true;
        }

        [HarmonyPatch(nameof(DialogueController_Fixer.ModifyChoiceList))]
        [HarmonyPostfix]
        private static void AddWarehouseRoles(ref Il2CppSystem.Collections.Generic.List<DialogueChoiceData> existingChoices)
        { if (InstanceFinder.IsHost && AddRoleChoices(existingChoices)) _selection = null; }

        [HarmonyPatch(nameof(DialogueController_Fixer.ChoiceCallback))]
        [HarmonyPrefix]
        private static bool HandleWarehouseChoice(DialogueController_Fixer __instance, string choiceLabel)
        {
            Role? role = choiceLabel switch
            {
                DriverChoice => Role.Driver,
                SoldierChoice => Role.Soldier,
                _ => null
            };
            if (role.HasValue)
            {
                // Sets the vanilla employee type for the role and lets the vanilla callback
                // continue with it.
                __instance.selectedEmployeeType = World.EmployeeTypeFor(role.Value);
                _selection = (__instance.GetInstanceID(), role.Value);
                return true;
            }

            // Picking a vanilla role drops any pending custom role, so a later CONFIRM follows the
            // vanilla hire.
            if (choiceLabel is "Packager" or "Handler" or "Cleaner" or "Botanist" or "Chemist") _selection = null;
            // Vanilla handling runs for anything except a CONFIRM from the controller that holds
            // the pending selection.
            if (choiceLabel != ConfirmChoice || _selection is not { } selection || selection.Dialogue != __instance.GetInstanceID()) return true;

            // Cleared before the hire is attempted, so after a failure the role has to be chosen
            // again.
            _selection = null;
            __instance.lastConfirmationWasInitial = false;
            if (!World.TryHire(__instance.selectedProperty, selection.Role,
                               World.HiringFee(selection.Role), out var message))
            {
                // Shows the failure message for 4 seconds, and returning false keeps the vanilla
                // confirm from hiring anyone.
                __instance.handler.ShowWorldspaceDialogue(message, 4f);
                return false;
            }

            var variables = NetworkSingleton<VariableDatabase>.Instance;
            // True only on the first confirmed hire, when ClipboardAcquired is still false, and
            // the variable is then set so later hires are not initial.
            __instance.lastConfirmationWasInitial = !variables.GetValue<bool>("ClipboardAcquired");
            if (__instance.lastConfirmationWasInitial) variables.SetVariableValue("ClipboardAcquired", true.ToString(), true);
            MelonLogger.Msg("[Cartel Logistics] " + message);
            return false;
        }

        [HarmonyPatch(nameof(DialogueController_Fixer.ModifyDialogueText))]
        [HarmonyPrefix]
        private static void QuoteSoldierRates(DialogueController_Fixer __instance, string dialogueLabel, ref string dialogueText)
        {
            // Only the FINALIZE text is changed, and only while a soldier is pending on this
            // controller. Driver quotes keep the vanilla text.
            if (dialogueLabel != "FINALIZE" || !SoldierSelected(__instance)) return;
            dialogueText = dialogueText
                .Replace("<SIGN_FEE>", FormatMoney(World.HiringFee(Role.Soldier)))
                .Replace("<DAILY_WAGE>", FormatMoney(World.DailyWage(Role.Soldier)));
        }

        [HarmonyPatch(nameof(DialogueController_Fixer.CheckChoice))]
        [HarmonyPrefix]
        private static bool CheckSoldierRates(DialogueController_Fixer __instance, string choiceLabel, ref string invalidReason, ref bool __result)
        {
            // Vanilla checking still runs unless this is a soldier CONFIRM with cash below the
            // soldier hiring fee.
            if (choiceLabel != ConfirmChoice || !SoldierSelected(__instance) || World.Money.cashBalance >= World.HiringFee(Role.Soldier)) return true;
            invalidReason = "Insufficient cash";
            __result = false;
            return false;
        }

        private static bool SoldierSelected(DialogueController_Fixer controller)
        { return _selection is { } selection && selection.Role == Role.Soldier && selection.Dialogue == controller.GetInstanceID(); }
        /// <summary>
        /// Wraps the formatted amount in a rich-text colour tag.
        /// </summary>
        private static string FormatMoney(float amount) => $"<color=#54E717>{MoneyManager.FormatAmount(amount)}</color>";
    }
}
