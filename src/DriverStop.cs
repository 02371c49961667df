namespace CartelLogistics;

/// <summary>Durable property/parking reference owned by Cartel Logistics.</summary>
internal sealed record DriverStop(string PropertyCode, string ParkingId);
