// Stand-in for the game's Cleaner: its management configuration and a work tick that picks up trash.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Il2CppScheduleOne.Management;
using UnityEngine;

namespace Il2CppScheduleOne.Employees
{
    public partial class Cleaner
    {
        // Trash at the property, picked up (destroyed) one piece per task.
        public List<GameObject> Trash = new();

        private CleanerConfiguration _configuration;

        public EntityConfiguration Configuration =>
            _configuration != null && _configuration.cleaner == this ? _configuration : _configuration = new CleanerConfiguration { cleaner = this };

        public EConfigurableType ConfigurableType => EConfigurableType.Cleaner;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TryStartNewTask()
        {
            Trash.RemoveAll(piece => piece == null);
            if (Trash.Count == 0) return;
            var piece = Trash[0];
            Trash.RemoveAt(0);
            var position = piece.transform.position;
            Object.Destroy(piece);
            CurrentTask = "Cleaning";
            TaskTarget = position;
            SetDestination(position, false);
        }

        public override bool Tick()
        {
            if (!PrepareWork()) return CurrentTask != null;
            TryStartNewTask();
            return CurrentTask != null;
        }
    }
}
