// Stand-in for a computed vehicle path: its points from the vehicle to the target.
using System.Collections.Generic;
using UnityEngine;

namespace Il2CppScheduleOne.Vehicles.AI
{
    public partial class VehiclePath
    {
        public List<Vector3> vectorPath = new();
    }
}
