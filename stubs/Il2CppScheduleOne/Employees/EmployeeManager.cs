// Stand-in for the game's EmployeeManager: every employee, each type's prefab (pay), and hiring at a property.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Il2CppScheduleOne.Employees
{
    public partial class EmployeeManager
    {
        private static readonly string[] FirstNames = { "Alex", "Sam", "Jordan", "Casey", "Morgan", "Riley", "Jamie", "Taylor", "Drew", "Quinn" };

        private static readonly string[] LastNames = { "Hayes", "Brooks", "Reed", "Porter", "Walsh", "Dunn", "Fisher", "Lane", "Moss", "Shaw" };

        private readonly System.Random _random = new();

        public Il2CppSystem.Collections.Generic.List<Employee> AllEmployees = new();

        // Set by a run, e.g. EmployeePrefabs[EEmployeeType.Handler] = new Packager { SigningFee = 1000, DailyWage = 200 }.
        public Dictionary<EEmployeeType, Employee> EmployeePrefabs = new();

        public Employee GetEmployeePrefab(EEmployeeType type) =>
            EmployeePrefabs.TryGetValue(type, out var prefab) && prefab != null ? prefab : null;

        // Handlers are Packagers and Cleaners are Cleaners; the prefab's pay and outfit are copied.
        public Employee CreateEmployee(Property.Property property, EEmployeeType type, string id = null)
        {
            if (property == null) return null;
            var gameObject = new GameObject(type + " employee");
            Employee employee = type switch
            {
                EEmployeeType.Handler => gameObject.AddComponent<Packager>(),
                EEmployeeType.Cleaner => gameObject.AddComponent<Cleaner>(),
                _ => gameObject.AddComponent<Employee>()
            };
            employee.EmployeeType = type;
            employee.transform.position = property.transform.position;
            var prefab = GetEmployeePrefab(type);
            if (prefab != null)
            {
                employee.SigningFee = prefab.SigningFee;
                employee.DailyWage = prefab.DailyWage;
                employee.EmployeeOutfit = prefab.EmployeeOutfit;
            }
            property.Employees.Add(employee);
            AllEmployees.Add(employee);
            var firstName = FirstNames[_random.Next(FirstNames.Length)];
            var lastName = LastNames[_random.Next(LastNames.Length)];
            employee.Initialize(null, firstName, lastName, id ?? NewId(firstName, lastName), Guid.NewGuid().ToString(), property.PropertyCode);
            return employee;
        }

        // "first_last", numbered when that id is taken.
        private string NewId(string firstName, string lastName)
        {
            var baseId = $"{firstName}_{lastName}".ToLowerInvariant();
            var id = baseId;
            for (var number = 2; AllEmployees.Any(employee => employee != null && employee.ID == id); number++) id = baseId + number;
            return id;
        }
    }
}
