/*
 * Runs a fixed set of self-checks on route label matching, route serialization, ambush and raider
 * loadout rules and, with a host save loaded, on live native objects. Each outcome is logged
 * through MelonLoader with a shared prefix and tallied into a DiagnosticsResult, whose Summary the
 * clcheck console command prints. Checks that need a loaded save or the More Business mod are
 * counted as skipped when those are absent. The clipboard check runs separately and returns its
 * own text.
 */
using Il2CppScheduleOne.Dialogue;
using S1API.Console;
using S1API.Entities.Equippables;

namespace CartelLogistics;

/// <summary>A point-in-time report of non-destructive diagnostic checks.</summary>
internal sealed record DiagnosticsResult(int Passed, int Failed, int Skipped)
{
    /// <summary>Summarizes the result for the console.</summary>
    public string Summary => Failed == 0
        ? Passed + " checks passed, " + Skipped + " skipped. Details in MelonLoader."
        : Failed + " checks failed. Details in MelonLoader.";
}

/// <summary>Runs non-destructive checks.</summary>
internal static class Diagnostics
{
    public static DiagnosticsResult Run()
    {
        int passed = 0;
        int failed = 0;
        int skipped = 0;
        // Each test is wrapped so that a throwing test counts as a failure and later checks still
        // run; the local function updates the three counters above.
        void Check(string name, System.Func<bool> test)
        {
            try
            {
                if (test()) { passed++; Log("PASS " + name); }
                else { failed++; Log("FAIL " + name); }
            }
            catch (System.Exception exception)
            {
                failed++;
                Log("FAIL " + name + ". " + exception.GetBaseException().Message);
            }
        }

        Check("Shelf labels match without case or surrounding whitespace", () => DriverRoutes.MatchesLabel(" driver pickup ", "DRIVER PICKUP", false));
        // A label with text after the selector, such as a named bin, must match only when the
        // third argument allows it.
        Check("Named More Business bins are only included by the dropoff selector", () => DriverRoutes.MatchesLabel("DRIVER DROPOFF / Casino", "DRIVER DROPOFF", true) && !DriverRoutes.MatchesLabel("DRIVER DROPOFF / Casino", "DRIVER DROPOFF", false));
        Check("Itinerary order and the next stop survive serialization", CheckRouteRoundTrip);
        // This pins the boundaries: a first value below the second is refused even at chance 100,
        // and at chance 20 a roll of 19 passes while 20 does not.
        Check("Ambush rank and chance boundaries", () => !IncidentRules.CanAmbush(5, 6, true, 100, 0) && IncidentRules.CanAmbush(6, 6, true, 20, 19) && !IncidentRules.CanAmbush(6, 6, true, 20, 20));
        Check("Raider loadout odds respect the configured boundaries", () =>
        {
            // Rolls 0 through 99 with the same settings must split into exactly 8 shotgun, 19
            // revolver and 73 M1911 results, which together make 100.
            string[] loadouts = Enumerable.Range(0, 100).Select(roll => RaiderLoadout.Choose(100, 8, 0, roll)).ToArray();
            return RaiderLoadout.Choose(0, 100, 0, 0) == null
                && RaiderLoadout.Choose(100, 100, 99, 99) == EquippablePath.PumpShotgun.ToString()
                && loadouts.Count(path => path == EquippablePath.PumpShotgun.ToString()) == 8
                && loadouts.Count(path => path == EquippablePath.Revolver.ToString()) == 19
                && loadouts.Count(path => path == EquippablePath.M1911.ToString()) == 73;
        });
        // The three native checks below need a live save, so without one all three are counted as
        // skipped here.
        if (CartelLogisticsMod.CurrentOperations == null) { skipped += 3; Log("SKIP Native warehouse, parking and phone fields. Load a host save."); }
        else
        {
            Check("Native Fixer dialogue adds Driver and Soldier", CheckWarehouseChoices);
            Check("Native parking stops resolve without duplicate identifiers", () =>
            {
                List<DriverStop> stops = DriverRoutes.AvailableStops().Select(option => option.Stop).ToList();
                // Distinct uses DriverStop record value equality, so two options with the same
                // property and parking identifiers count as a duplicate.
                return stops.Distinct().Count() == stops.Count && stops.All(stop => DriverRoutes.Resolve(stop) != null);
            });
            Check("Phone uses working native text fields", () => LogisticsPhoneApp.Active?.VerifyTextFields() ?? false);
        }
        // This check runs only when a loaded assembly defines MoreBusiness.Mod; otherwise it
        // counts as a skip, not a failure.
        if (AppDomain.CurrentDomain.GetAssemblies().Any(assembly => assembly.GetType("MoreBusiness.Mod") != null)) Check("Installed More Business operation interface is compatible", () => MoreBusinessBridge.TryBind() != null);
        else { skipped++; Log("SKIP More Business is not enabled."); }
        return new DiagnosticsResult(passed, failed, skipped);
    }

    /// <summary>Runs the clipboard check and logs its result.</summary>
    public static string CheckClipboard()
    {
        // An exception is turned into a message, so the caller always gets text that has also been
        // logged.
        try
        {
            string text = DriverClipboard.RunDiagnostic();
            Log(text);
            return text;
        }
        catch (System.Exception exception)
        {
            string text = "Clipboard check failed. " + exception.GetBaseException().Message;
            Log(text);
            return text;
        }
    }

    private static bool CheckRouteRoundTrip()
    {
        // Two stops share the property code first but have different parking identifiers, so
        // merging or reordering them would fail the comparison.
        List<DriverStop> stops = [new DriverStop("first", "lot-a"), new DriverStop("second", "lot-b"), new DriverStop("first", "lot-c")];
        OperationsData original = new() { Routes = [new Route { DriverId = "test", VanId = "vehicle", Stops = stops, NextStop = 1 }] };
        Route loaded = OperationsData.ReadCurrent(original.Serialize()).Routes.Single();
        return loaded.NextStop == 1 && loaded.Stops.SequenceEqual(stops) && loaded.VanId == "vehicle";
    }

    private static bool CheckWarehouseChoices()
    {
        DialogueController_Fixer controller = UnityEngine.Object.FindObjectOfType<DialogueController_Fixer>();
        if (controller == null) return false;
        // The list is seeded with one base choice, so the check proves Driver and Soldier are
        // added and existing entries are kept.
        Il2CppSystem.Collections.Generic.List<DialogueChoiceData> choices = new();
        choices.Add(new DialogueChoiceData { ChoiceLabel = "Packager", ChoiceText = "Handler" });
        controller.ModifyChoiceList("SELECT_EMPLOYEE", ref choices);
        bool driver = false, soldier = false, baseChoice = false;
        foreach (DialogueChoiceData choice in choices)
        {
            driver |= choice.ChoiceLabel == WarehouseHiring.DriverChoice;
            soldier |= choice.ChoiceLabel == WarehouseHiring.SoldierChoice;
            baseChoice |= choice.ChoiceLabel == "Packager";
        }
        return driver && soldier && baseChoice;
    }

    private static void Log(string text) => MelonLoader.MelonLogger.Msg("[Logistics check] " + text);
}

/// <summary>Console command for running diagnostics during a live host session.</summary>
public sealed class LogisticsCheckCommand : BaseConsoleCommand
{
    /// <summary>
    /// Arguments are ignored, and the summary goes to the MelonLoader log.
    /// </summary>
    public override string CommandWord => "clcheck";
    public override string CommandDescription => "Run Cartel Logistics diagnostics.";
    public override string ExampleUsage => "clcheck";
    public override void ExecuteCommand(List<string> args) => MelonLoader.MelonLogger.Msg(Diagnostics.Run().Summary);
}
