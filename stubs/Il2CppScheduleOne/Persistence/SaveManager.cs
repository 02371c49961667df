// Stand-in for the game's save: Save writes the contents of the player's vehicles while IsSaving,
// then fires onSaveComplete; SaveError tells a failed save.
using Il2CppScheduleOne.DevUtilities;
using Il2CppScheduleOne.Vehicles;
using UnityEngine.Events;

namespace Il2CppScheduleOne.Persistence
{
    public partial class SaveManager
    {
        // Set by a run: the save failed.
        public static bool SaveError;

        public bool IsSaving;

        public UnityEvent onSaveComplete = new();

        public void Save()
        {
            IsSaving = true;
            try
            {
                if (NetworkSingleton<VehicleManager>.InstanceExists)
                    foreach (var vehicle in NetworkSingleton<VehicleManager>.Instance.PlayerOwnedVehicles)
                        if (vehicle != null) vehicle.SaveContents();
            }
            finally { IsSaving = false; }
            onSaveComplete.Invoke();
        }
    }
}
