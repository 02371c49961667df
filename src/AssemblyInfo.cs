using MelonLoader;

[assembly: MelonInfo(typeof(CartelLogistics.CartelLogisticsMod), "CartelLogistics", "1.0.0", "CartelLogistics")]
[assembly: MelonGame("TVGS", "Schedule I")]
