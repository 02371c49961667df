// Stand-in for the game's Employee: a hired NPC with pay, home, outfit, orders, initialisation and a work tick.
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Il2CppFishNet.Connection;
using Il2CppScheduleOne.Core.Avatar;
using Il2CppScheduleOne.NPCs.Behaviour;
using UnityEngine;

namespace Il2CppScheduleOne.Employees
{
    public partial class Employee
    {
        public EEmployeeType EmployeeType;

        public Guid GUID;

        public Property.Property AssignedProperty;

        public bool Fired;

        public bool PaidForToday;

        public float SigningFee;

        public float DailyWage;

        public Outfit EmployeeOutfit;

        // The employee's locker; without one the employee waits outside instead of working.
        public EmployeeHome Home;

        public bool WaitingOutside;

        // What the last work tick set the employee doing (null when nothing), and at what.
        public string CurrentTask;

        public object TaskTarget;

        public EmployeeHome GetHome() => Home != null ? Home : null;

        public void SetIdle(bool idle)
        {
            var behaviour = Behaviour?.GetBehaviour<IdleBehaviour>();
            if (behaviour != null) behaviour.Active = idle;
        }

        // Movement is instant either way; a teleport leaves no destination behind.
        public void SetDestination(Vector3 position, bool teleport)
        {
            if (teleport) Movement?.Warp(position);
            else Movement?.SetDestination(position);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetWaitOutside(bool wait)
        {
            WaitingOutside = wait;
            if (wait) Movement?.Stop();
        }

        // The server's initialisation, sent on to every machine.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Initialize(NetworkConnection conn, string firstName, string lastName, string id, string guid, string propertyID) =>
            RpcLogic___Initialize_2260823878(conn, firstName, lastName, id, guid, propertyID);

        // Takes on the identity and the property (looked up by its code among the live properties).
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RpcLogic___Initialize_2260823878(NetworkConnection conn, string firstName, string lastName, string id, string guid, string propertyID)
        {
            ID = id;
            FullName = $"{firstName} {lastName}".Trim();
            GUID = Guid.TryParse(guid, out var parsed) ? parsed : Guid.NewGuid();
            AssignedProperty = UnityEngine.Object.FindObjectsOfType<Property.Property>().FirstOrDefault(property => property.PropertyCode == propertyID);
        }

        // The part of a work tick every employee shares: a fired, unassigned or seated employee
        // does no work, and one without a home waits outside. True when the employee may work.
        protected bool PrepareWork()
        {
            CurrentTask = null;
            TaskTarget = null;
            if (Fired || AssignedProperty == null || IsInVehicle) return false;
            var wait = GetHome() == null;
            if (wait != WaitingOutside) SetWaitOutside(wait);
            if (!WaitingOutside) return true;
            CurrentTask = "Waiting outside";
            return false;
        }

        protected bool StartTask(string task, Component target)
        {
            CurrentTask = task;
            TaskTarget = target;
            SetDestination(target.transform.position, false);
            return true;
        }

        // One work tick (NPCManager.Tick); true while the employee is busy, so it does not idle.
        public virtual bool Tick()
        {
            PrepareWork();
            return CurrentTask != null;
        }
    }
}
