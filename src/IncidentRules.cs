/*
 * Pure rules for ambush eligibility, raid delay and theft cap, plus the soldier order record
 * stored in the save.
 */
using System;

namespace CartelLogistics;

internal static class IncidentRules
{
    public static bool CanAmbush(int rank, int minimumRank, bool enabled, int chance, int roll)
        => enabled && rank >= minimumRank && roll < chance;

    /// <summary>
    /// Next excludes its upper bound, so 48 hours gives 2880 to 5760 inclusive.
    /// </summary>
    public static int RaidDelay(int minimumHours, Random random)
        => random.Next(minimumHours * 60, minimumHours * 120 + 1);

    public static int TheftLimit(int initialAttackers) => Math.Max(1, initialAttackers * 2);
}

internal sealed class SoldierAssignment
{
    public string SoldierId { get; set; } = "";
    public string TargetId { get; set; }
    public string RackId { get; set; }
}
