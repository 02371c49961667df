using Il2CppScheduleOne.Persistence;
using Xunit;

namespace CartelLogistics.Tests;

public class SessionTests
{
    [Fact]
    public void ALoadedHostSaveBeginsASessionAndAGameSaveWritesTheRoutes()
    {
        using var game = new Game();
        Assert.NotNull(CartelLogisticsMod.CurrentOperations);
        game.Saving.Save();
        var routes = Path.Combine(game.SaveFolder, "Modded", "CartelLogistics", "routes.json");
        Assert.Empty(OperationsData.Load(game.SaveFolder).Routes);
        Assert.True(File.Exists(routes));
    }
}

public class PatchTests
{
    [Fact]
    public void EveryPatchClassOfTheModIsApplied()
    {
        using var game = new Game();
        var applied = HarmonyLib.Harmony.GetAllPatchedMethods()
            .Select(HarmonyLib.Harmony.GetPatchInfo)
            .SelectMany(info => info.Prefixes.Concat(info.Postfixes))
            .Select(patch => patch.PatchMethod.DeclaringType)
            .ToHashSet();
        var patchClasses = typeof(CartelLogisticsMod).Assembly.GetTypes()
            .Where(type => type.GetCustomAttributes(typeof(HarmonyLib.HarmonyPatch), false).Length > 0);
        Assert.All(patchClasses, type => Assert.Contains(type, applied));
    }
}
