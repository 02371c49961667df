// Stand-in for a parking request: the lot's GUID, the spot index and the alignment.
namespace Il2CppScheduleOne.Vehicles
{
    public partial struct ParkData
    {
        public System.Guid lotGUID;
        public int spotIndex;
        public EParkingAlignment alignment;

        public ParkData(System.Guid lotGUID, int spotIndex, EParkingAlignment alignment)
        {
            this.lotGUID = lotGUID;
            this.spotIndex = spotIndex;
            this.alignment = alignment;
        }
    }
}
