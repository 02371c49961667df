/*
 * Adds assignment editors to the stock management clipboard for employees the mod records as
 * Drivers or Soldiers. Harmony postfixes on the packager and cleaner config panels call Bind,
 * which removes any earlier editor, hides the native task fields and builds an Editor below the
 * panel's home field. Editor redraws a whole page for each view: it clears its children, then lays
 * labels and buttons out in fixed-height rows, and every edit goes through Operations before the
 * page is drawn again. Two more postfixes retitle the selection card and the hover prompt for
 * those employees. RunDiagnostic runs the pickers on a hidden panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Il2CppFishNet.Object;
using Il2CppInterop.Runtime;
using Il2CppInterop.Runtime.Injection;
using Il2CppScheduleOne.UI.Management;
using Il2CppScheduleOne.NPCs;
using Il2CppScheduleOne.DevUtilities;
using Il2CppScheduleOne.Employees;
using Il2CppScheduleOne.Management;
using Il2CppScheduleOne.Management.UI;
using Il2CppScheduleOne.ObjectScripts;
using Il2CppScheduleOne.Vehicles;
using Il2CppScheduleOne.PlayerScripts;
using Il2CppTMPro;
using MelonLoader;
using S1API.Map;
using S1API.UI;
using UnityEngine;
using UnityEngine.UI;
using HarmonyPatch = HarmonyLib.HarmonyPatch;

namespace CartelLogistics;

/// <summary>Stock-UI pickers for driver vehicles and delivery stops.</summary>
internal static class DriverClipboard
{
    /// <summary>
    /// Name of the editor root. Bind looks it up to replace an earlier editor, and CheckPanel looks
    /// it up to see whether an editor was mounted.
    /// </summary>
    internal const string ContentName = "CartelLogistics.Clipboard";

    // A diagnostic mounts the native picker and immediately removes it, without saving the open panel.
    internal static string RunDiagnostic()
    {
        // Only the first hired Driver and the first hired Soldier are checked, and only for the
        // roles that exist.
        var driver = World.Staff(Role.Driver).FirstOrDefault();
        var soldier = World.Staff(Role.Soldier).FirstOrDefault();
        if (driver == null && soldier == null) return "Clipboard check skipped. Hire a Driver or Soldier first.";
        // Uses the singleton when there is one. Otherwise it searches every loaded instance and
        // keeps one whose scene is valid, which skips prefab assets.
        var menu = Singleton<ManagementInterface>.InstanceExists ? Singleton<ManagementInterface>.Instance
            : Resources.FindObjectsOfTypeAll<ManagementInterface>().FirstOrDefault(instance => instance != null && instance.gameObject.scene.IsValid());
        if (menu == null) return "Clipboard check failed. The native management interface is unavailable.";
        var checks = new List<string>();
        if (driver != null)
        {
            // The first role that fails ends the check, so a Driver failure also hides the Soldier
            // result.
            var failure = CheckPanel(menu, driver, Role.Driver);
            if (failure != null) return "Clipboard check failed. " + failure;
            checks.Add("Driver vehicle and parking pickers");
        }
        if (soldier != null)
        {
            var failure = CheckPanel(menu, soldier, Role.Soldier);
            if (failure != null) return "Clipboard check failed. " + failure;
            checks.Add("Soldier duty and equipment rack pickers");
        }
        // With both roles present, the two phrases are joined, giving "Driver vehicle and parking
        // pickers and Soldier duty and equipment rack pickers".
        return "Clipboard check passed. Native " + string.Join(" and ", checks) + " responded.";
    }

    /// <summary>
    /// Returns null on success, or a failure sentence. It builds a real panel from the worker's
    /// prefab and binds it so the Harmony postfix mounts the editor. It then clicks the first
    /// picker, then Back, then the second picker.
    /// </summary>
    private static string CheckPanel(ManagementInterface menu, Employee worker, Role role)
    {
        var configurable = worker.TryCast<IConfigurable>();
        if (configurable?.Configuration == null || menu.GetConfigPanelPrefab(configurable.ConfigurableType) == null)
            return $"The {role} has no native configuration panel.";
        var panel = UnityEngine.Object.Instantiate(menu.GetConfigPanelPrefab(configurable.ConfigurableType), menu.PanelContainer);
        // The test panel is transparent and ignores raycasts, so it is never seen or clicked while
        // the check runs.
        var group = panel.gameObject.GetComponent<CanvasGroup>() ?? panel.gameObject.AddComponent<CanvasGroup>();
        group.alpha = 0f; group.blocksRaycasts = false;
        // The finally block deactivates and destroys the panel on success, on any early failure
        // return and on an exception.
        try
        {
            // BindInternal takes an Il2Cpp list. A single configuration lets Bind open the full
            // editor rather than the multi-selection message.
            var configurations = new Il2CppSystem.Collections.Generic.List<EntityConfiguration>();
            configurations.Add(configurable.Configuration);
            panel.BindInternal(configurations);
            var content = panel.transform.Find(ContentName);
            if (content == null) return $"{role} controls were not mounted.";
            var buttons = content.GetComponentsInChildren<Button>(true);
            // Fewer than two buttons means Bind showed only a message, for example when no
            // Operations is current, so no pickers exist.
            if (buttons.Length < 2) return $"{role} assignment controls were not built.";
            // These captions must equal the titles that ChooseVehicle, ChooseStop, ChooseDuty and
            // ChooseRack pass to ShowChoices. If one changes without the other, the check fails.
            var captions = role == Role.Driver
                ? ("Choose vehicle", "Choose a parking stop")
                : ("Choose a duty", "Choose an equipment rack");
            // The first button built by ShowRoute or ShowSoldier is the vehicle or duty picker.
            // The second opens the stop or rack picker.
            buttons[0].onClick.Invoke();
            if (!HasVisibleLabel(content, captions.Item1)) return $"The {role}’s first picker did not open.";
            if (!ClickCaption(content, "Back")) return $"The {role}’s picker did not return to the clipboard.";
            // The search includes inactive objects but keeps only active ones. Pages cleared by
            // BeginPage are only deactivated until Destroy takes effect.
            var restoredButtons = content.GetComponentsInChildren<Button>(true).Where(button => button.gameObject.activeSelf).ToArray();
            if (restoredButtons.Length < 2) return $"The {role}’s clipboard did not restore its controls.";
            restoredButtons[1].onClick.Invoke();
            return HasVisibleLabel(content, captions.Item2) ? null : $"The {role}’s second picker did not open.";
        }
        finally { panel.gameObject.SetActive(false); UnityEngine.Object.Destroy(panel.gameObject); }
    }

    /// <summary>
    /// Requires both the label and its parent to be active, which skips text on pages that were
    /// deactivated but not yet destroyed.
    /// </summary>
    private static bool HasVisibleLabel(Transform editor, string caption) =>
        editor.GetComponentsInChildren<TextMeshProUGUI>(true).Any(label => label.gameObject.activeSelf
            && label.transform.parent.gameObject.activeSelf && label.text == caption);

    /// <summary>
    /// Clicks the first active button whose caption exactly equals the given text, and returns
    /// false when none matches.
    /// </summary>
    private static bool ClickCaption(Transform editor, string caption)
    {
        foreach (var button in editor.GetComponentsInChildren<Button>(true))
        {
            if (!button.gameObject.activeSelf) continue;
            if (button.GetComponentInChildren<TextMeshProUGUI>(true)?.text != caption) continue;
            button.onClick.Invoke();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only packager and cleaner configurations yield an employee. Any other configuration, or
    /// null, gives null.
    /// </summary>
    private static Employee FindEmployee(EntityConfiguration configuration) =>
        configuration?.TryCast<PackagerConfiguration>()?.packager ?? configuration?.TryCast<CleanerConfiguration>()?.cleaner;

    /// <summary>
    /// Driver is tested before Soldier, so an ID recorded under both roles reports Driver.
    /// </summary>
    private static Role? GetRole(Employee employee)
    {
        if (employee == null) return null;
        if (World.IsRole(employee.ID, Role.Driver)) return Role.Driver;
        if (World.IsRole(employee.ID, Role.Soldier)) return Role.Soldier;
        return null;
    }

    [HarmonyPatch(typeof(PackagerConfigPanel), nameof(PackagerConfigPanel.BindInternal))]
    private static class HandlerPanel
    {
        /// <summary>
        /// __0 holds the configurations being bound. Packager panels hide both StationsUI and
        /// RoutesUI, and the stations button serves as the style template.
        /// </summary>
        private static void Postfix(PackagerConfigPanel __instance, Il2CppSystem.Collections.Generic.List<EntityConfiguration> __0) =>
            Bind(__instance.transform, __instance.BedUI, __instance.StationsUI.Button, __0,
                __instance.StationsUI.gameObject, __instance.RoutesUI.gameObject);
    }

    [HarmonyPatch(typeof(CleanerConfigPanel), nameof(CleanerConfigPanel.BindInternal))]
    private static class CleanerPanel
    {
        /// <summary>
        /// Cleaner panels hide only BinsUI and borrow its button as the template.
        /// </summary>
        private static void Postfix(CleanerConfigPanel __instance, Il2CppSystem.Collections.Generic.List<EntityConfiguration> __0) =>
            Bind(__instance.transform, __instance.BedUI, __instance.BinsUI.Button, __0, __instance.BinsUI.gameObject);
    }

    /// <summary>The native manager’s selected-unit card has never shown which employee it refers to.</summary>
    [HarmonyPatch(typeof(SelectionInfoUI), nameof(SelectionInfoUI.Set))]
    private static class SelectionTitle
    {
        private static void Postfix(SelectionInfoUI __instance, Il2CppSystem.Collections.Generic.List<IConfigurable> __0)
        {
            // Only a single selection is retitled, for example as "<full name> (Driver)".
            if (__0.Count != 1) return;
            var employee = FindEmployee(__0[0].Configuration);
            var role = GetRole(employee);
            if (role != null && employee != null) __instance.Title.text = $"{employee.FullName} ({role})";
        }
    }

    /// <summary>Makes native office-worker indicators state worker duties, while leaving ordinary machines untouched.</summary>
    [HarmonyPatch(typeof(ManagementWorldspaceCanvas), nameof(ManagementWorldspaceCanvas.UpdateInputPrompt))]
    private static class HoverPrompt
    {
        private static void Postfix(ManagementWorldspaceCanvas __instance)
        {
            var configurable = __instance.HoveredConfigurable;
            // The prompt is replaced only while it still holds the stock "Manage <type name>"
            // text, so any other prompt is left alone. A Driver's prompt becomes "Manage Driver".
            if (configurable == null || __instance._currentPromptMessage != "Manage " + ConfigurableType.GetTypeName(configurable.ConfigurableType)) return;
            var role = GetRole(FindEmployee(configurable.Configuration));
            if (role != null) __instance.SetCrosshairPromptMessage($"Manage {role}");
        }
    }

    /// <summary>
    /// Runs after every BindInternal, so it must undo its own work. It drops the previous editor
    /// first. When the new selection has no role, it makes the native fields visible again.
    /// </summary>
    private static void Bind(Transform panel, ObjectFieldUI home, Button template, Il2CppSystem.Collections.Generic.List<EntityConfiguration> configurations, params GameObject[] nativeTaskFields)
    {
        var old = panel.Find(ContentName);
        if (old != null) { old.gameObject.SetActive(false); UnityEngine.Object.Destroy(old.gameObject); }
        // selected is set only for a single selection. With several, owns is true if any of them
        // holds a role, and the editor then shows a message.
        var selected = configurations.Count == 1 ? FindEmployee(configurations[0]) : null;
        var role = GetRole(selected);
        var owns = role != null;
        if (configurations.Count > 1)
        {
            foreach (var configuration in configurations) owns |= GetRole(FindEmployee(configuration)) != null;
        }
        // With no role and no earlier editor there is nothing to restore or mount, so the native
        // fields are left untouched.
        if (!owns && old == null) return;
        foreach (var nativeField in nativeTaskFields)
        {
            var hider = nativeField.GetComponent<CanvasGroup>();
            // A CanvasGroup is added only when hiding a field. When showing, an existing group is
            // reset to visible and a field without one is left as it is.
            if (owns && hider == null) hider = nativeField.AddComponent<CanvasGroup>();
            if (hider != null)
            {
                hider.alpha = owns ? 0f : 1f;
                hider.interactable = !owns;
                hider.blocksRaycasts = !owns;
            }
        }
        if (!owns) return;
        // Build failures are logged rather than thrown, so the native panel's bind still finishes.
        try
        {
            var editor = new Editor(panel, home, template);
            // The editor can only edit when exactly one role-holding employee is selected and an
            // Operations instance is current. Otherwise a message fills the first row.
            if (role != null && selected != null && CartelLogisticsMod.CurrentOperations is { } operations)
                editor.Open(selected.ID, (Role)role, operations);
            else editor.Message(role != null ? "The host manages this employee’s assignments." : "Select one employee to edit their assignments.");
        }
        catch (Exception exception) { MelonLogger.Error($"Could not open the logistics clipboard. {exception}"); }
    }

    /// <summary>
    /// Keeps layout measurements taken at construction and the employee being edited. Each view
    /// discards and rebuilds _children.
    /// </summary>
    private sealed class Editor
    {
        /// <summary>
        /// Upper limit on item rows per page, however tall the panel is.
        /// </summary>
        private const int MaxPageSize = 4;

        private readonly RectTransform _root;
        private readonly TextMeshProUGUI _font;
        private readonly Button _template;
        /// <summary>
        /// Gap cut from the bottom of each row and added below the home field.
        /// </summary>
        private readonly float _spacing;
        /// <summary>
        /// Height of one layout row in panel units.
        /// </summary>
        private readonly float _row;
        private readonly int _pageSize;
        /// <summary>
        /// Every row object created since the last BeginPage, which the next BeginPage destroys.
        /// </summary>
        private readonly List<GameObject> _children = new();
        private string _employeeId = "";
        private Role _role;
        private Operations _operations;
        /// <summary>
        /// Text returned by the last Change. It is shown instead of the default status until
        /// another change replaces it.
        /// </summary>
        private string _status = "";
        /// <summary>
        /// Kept across redraws so the route view comes back to the same page after a stop is
        /// edited.
        /// </summary>
        private int _routePage;

        internal Editor(Transform panel, ObjectFieldUI home, Button template)
        {
            // Forces layout so the home field's rectangle reflects the current panel before it is
            // measured.
            Canvas.ForceUpdateCanvases();
            var area = panel.Cast<RectTransform>();
            var source = home.transform.Cast<RectTransform>();
            var local = source.rect;
            var left = float.PositiveInfinity; var right = float.NegativeInfinity; var bottom = float.PositiveInfinity;
            // The corner bits choose the min or max x and y. The four corners are converted into
            // panel space, and their least x, greatest x and least y bound the field.
            for (var corner = 0; corner < 4; corner++)
            {
                var point = area.InverseTransformPoint(source.TransformPoint(
                    new Vector3((corner & 1) == 0 ? local.xMin : local.xMax, (corner & 2) == 0 ? local.yMin : local.yMax)));
                left = Math.Min(left, point.x); right = Math.Max(right, point.x); bottom = Math.Min(bottom, point.y);
            }
            var areaRect = area.rect;
            _font = home.FieldLabel;
            _template = template;
            // Anchor to the native field’s measured rectangle, with modest content padding.
            // This keeps the editor clear of neighbouring clipboard controls in every content context.
            _spacing = Mathf.Clamp(_font.fontSize * 0.35f, 4f, 10f);
            // If the panel top is at 200, the field bottom is at 120 and the spacing is 6, the gap
            // is 86. The gap is capped at half the panel height.
            var gap = Mathf.Clamp(areaRect.yMax - bottom + _spacing, 0f, areaRect.height * 0.5f);
            // Each side inset is capped at 15% of the panel width.
            var inset = Mathf.Clamp(left - areaRect.xMin, 0f, areaRect.width * 0.15f);
            var rightInset = Mathf.Clamp(areaRect.xMax - right, 0f, areaRect.width * 0.15f);
            // A font size of 20 gives 33, inside the 22–44 clamp. A panel 400 high with a gap of
            // 86 allows 314 / 7 ≈ 44.9, so the row is 33.
            _row = Mathf.Min(Mathf.Clamp(_font.fontSize * 1.65f, 22f, 44f), Mathf.Max(18f, (areaRect.height - gap) / 7f));
            // Five rows are kept for the header, controls, pagination and status. (400 - 86 - 165)
            // / 33 is 4.5, so the page holds 4 items, clamped to 1 through MaxPageSize.
            _pageSize = Mathf.Clamp(Mathf.FloorToInt((areaRect.height - gap - _row * 5f) / _row), 1, MaxPageSize);
            _root = CreateRect(panel, ContentName);
            // ignoreLayout keeps any layout group on the panel from moving the root. The root
            // stretches over the panel, less the insets and the top gap.
            _root.gameObject.AddComponent<LayoutElement>().ignoreLayout = true;
            _root.anchorMin = Vector2.zero; _root.anchorMax = Vector2.one;
            _root.offsetMin = new Vector2(inset, 0f); _root.offsetMax = new Vector2(-rightInset, -gap);
        }

        internal void Open(string employeeId, Role role, Operations operations)
        {
            // The fields are set before ShowAssignments because every view reads them.
            _employeeId = employeeId; _role = role; _operations = operations; ShowAssignments();
        }

        /// <summary>
        /// Used on a new editor instead of Open, so there is no earlier page to clear.
        /// </summary>
        internal void Message(string message) => Label(message, 0, 0f, 1f);

        private void ShowAssignments()
        {
            if (_role == Role.Driver) ShowRoute();
            else ShowSoldier();
        }

        /// <summary>
        /// Row 0 holds the vehicle and row 1 the Add stop button. From row 2 come the current page
        /// of stops, then pagination and status.
        /// </summary>
        private void ShowRoute()
        {
            BeginPage();
            var route = _operations.FindDriverRoute(_employeeId);
            var van = route == null ? null : World.FindVan(route.VanId);
            var stops = route?.Stops.ToArray() ?? Array.Empty<DriverStop>();
            Label("Vehicle", 0, 0f, .24f);
            AddButton(van == null ? "Choose vehicle" : VehicleDisplayName(van), 0, .25f, 1f, () => ChooseVehicle(0));
            Label("Route stops", 1, 0f, .53f);
            AddButton("Add stop", 1, .55f, 1f, () => ChooseStop(0));
            _routePage = ClampPage(_routePage, stops.Length);
            var pageStart = _routePage * _pageSize;
            // With 6 stops, page size 4 and page 1, pageStart is 4 and two rows show stops 5 and
            // 6. ClampPage pulls a stale page back after stops are removed.
            var visible = Math.Min(_pageSize, stops.Length - pageStart);
            if (visible == 0) Label("Choose a property, business, or recruited dealer.", 2, 0f, 1f);
            for (var visibleRow = 0; visibleRow < visible; visibleRow++)
            {
                var index = pageStart + visibleRow;
                var row = visibleRow + 2;
                var name = DriverRoutes.Resolve(stops[index])?.Label ?? "Unavailable stop";
                // index is declared inside the loop, so each button captures its own stop.
                AddButton($"{index + 1}. {name}", row, 0f, 1f, () => ShowStopActions(index), leftAligned: true);
            }
            // Pagination goes below the stop rows, or below the empty-route hint when there are no
            // stops.
            var paginationRow = 2 + Math.Max(1, visible);
            if (stops.Length > _pageSize) AddPagination(paginationRow++, _routePage, stops.Length, page => { _routePage = page; ShowRoute(); });
            // A status from the last change wins over the Operations status. With no route and no
            // change, no status row is drawn.
            var status = _status.Length > 0 ? _status : route == null ? "" : _operations.Status(route);
            if (status.Length > 0) Label(status, paginationRow, 0f, 1f);
        }

        private void ShowStopActions(int index)
        {
            var stops = CurrentStops();
            // The unsigned cast also rejects negative values. A stale index falls back to the
            // route view.
            if ((uint)index >= (uint)stops.Count)
            {
                ShowRoute();
                return;
            }

            BeginPage();
            Label($"Route stop {index + 1}", 0, 0f, .69f);
            AddButton("Back", 0, .71f, 1f, ShowRoute);
            Label(DriverRoutes.Resolve(stops[index])?.Label ?? "Unavailable stop", 1, 0f, 1f);
            // The move buttons are disabled at the ends of the route.
            AddButton("Move up", 2, 0f, .48f, () => MoveStop(index, -1), index > 0);
            AddButton("Move down", 2, .52f, 1f, () => MoveStop(index, 1), index < stops.Count - 1);
            AddButton("Remove stop", 3, 0f, 1f, () => RemoveStop(index));
        }

        /// <summary>
        /// The target and rack IDs are shown only when they still match the soldier's assigned
        /// property. IDs that no longer match read "unavailable".
        /// </summary>
        private void ShowSoldier()
        {
            BeginPage();
            var assignment = _operations.FindSoldierAssignment(_employeeId);
            var property = World.FindStaff(_employeeId, Role.Soldier)?.AssignedProperty;
            var target = property == null ? null : GuardTargets(property).FirstOrDefault(employee => employee.ID == assignment?.TargetId);
            var rack = property == null ? null : World.Stashes(property).FirstOrDefault(stash => stash.Id == assignment?.RackId);
            Label("Duty", 0, 0f, .35f);
            // An unset target reads "Patrol property". A set target that is no longer found reads
            // "Employee unavailable".
            AddButton(target != null ? "Guard " + target.FullName : assignment?.TargetId == null ? "Patrol property" : "Employee unavailable",
                0, .36f, 1f, () => ChooseDuty(0));
            Label("Equipment rack", 1, 0f, .35f);
            AddButton(rack != null ? RackName(rack) : assignment?.RackId == null ? "Choose storage" : "Rack unavailable",
                1, .36f, 1f, () => ChooseRack(0));
            Label(_status.Length > 0 ? _status : "Stock a melee weapon, firearm, and matching ammo.", 2, 0f, 1f);
        }
        private void ChooseDuty(int page)
        {
            var property = World.FindStaff(_employeeId, Role.Soldier)?.AssignedProperty;
            // "Patrol property" is always first, followed by the guard targets sorted by full
            // name.
            var options = (property == null ? Enumerable.Empty<Employee>() : GuardTargets(property))
                .OrderBy(employee => employee.FullName)
                .Select(employee => new Choice("Guard " + employee.FullName, () => AssignDuty(employee.ID)))
                .Prepend(new Choice("Patrol property", () => AssignDuty(null)))
                .ToArray();
            ShowChoices("Choose a duty", options, page, ChooseDuty);
        }

        private void ChooseRack(int page)
        {
            var property = World.FindStaff(_employeeId, Role.Soldier)?.AssignedProperty;
            var options = (property == null ? Enumerable.Empty<Stash>() : World.Stashes(property))
                .OrderBy(RackName)
                .Select(stash => new Choice(RackName(stash), () => AssignRack(stash.Id)))
                .Prepend(new Choice("Unassign rack", () => AssignRack(null)))
                .ToArray();
            ShowChoices("Choose an equipment rack", options, page, ChooseRack);
        }

        /// <summary>
        /// Yields lazily. It excludes the soldier itself and any employee that is unavailable or
        /// assigned to another property.
        /// </summary>
        private IEnumerable<Employee> GuardTargets(Il2CppScheduleOne.Property.Property property)
        {
            foreach (var employee in property.Employees)
                if (World.Available(employee) && employee.AssignedProperty == property && employee.ID != _employeeId) yield return employee;
        }

        /// <summary>
        /// IDs longer than six characters show their first six. Shorter IDs are shown whole.
        /// </summary>
        private static string RackName(Stash stash) =>
            $"{stash.Storage.StorageEntityName} [{stash.Id[..Math.Min(stash.Id.Length, 6)]}]";

        /// <summary>
        /// Duty changes keep the stored rack, and AssignRack keeps the stored target, so each
        /// picker changes only its own half.
        /// </summary>
        private void AssignDuty(string target) => Change(() =>
            _operations.ConfigureSoldier(_employeeId, target, _operations.FindSoldierAssignment(_employeeId)?.RackId));

        private void AssignRack(string rack) => Change(() =>
            _operations.ConfigureSoldier(_employeeId, _operations.FindSoldierAssignment(_employeeId)?.TargetId, rack));

        private void ChooseVehicle(int page)
        {
            // Null vans are dropped. Sorting uses the full label, so equal names are ordered by ID
            // prefix.
            var vehicles = World.Vans()
                .Where(vehicle => vehicle != null)
                .OrderBy(VehicleName)
                .Select(vehicle => new Choice(VehicleName(vehicle), () => Apply(vehicle.GUID.ToString())))
                .Prepend(new Choice("Unassign vehicle", () => Apply(null)))
                .ToArray();
            ShowChoices("Choose vehicle", vehicles, page, ChooseVehicle);
        }

        /// <summary>
        /// No "none" entry is prepended, so with no available stops the list shows "No matching
        /// assignments available."
        /// </summary>
        private void ChooseStop(int page)
        {
            var options = DriverRoutes.AvailableStops().OrderBy(option => option.Label)
                .Select(option => new Choice(option.Label, () => AddStop(option.Stop))).ToArray();
            ShowChoices("Choose a parking stop", options, page, ChooseStop);
        }

        /// <summary>
        /// turnPage calls the same chooser with a new page, which rebuilds the options from current
        /// data.
        /// </summary>
        private void ShowChoices(string title, Choice[] choices, int page, Action<int> turnPage)
        {
            BeginPage();
            Label(title, 0, 0f, .69f);
            // Back returns to the role's main view, even from a stop-related list.
            AddButton("Back", 0, .71f, 1f, ShowAssignments);
            page = ClampPage(page, choices.Length);
            var pageStart = page * _pageSize;
            var itemsOnPage = Math.Min(_pageSize, choices.Length - pageStart);
            if (itemsOnPage == 0) Label("No matching assignments available.", 1, 0f, 1f);
            for (var visibleRow = 0; visibleRow < itemsOnPage; visibleRow++)
            {
                var choice = choices[pageStart + visibleRow];
                AddButton(choice.Label, visibleRow + 1, 0f, 1f, choice.Select);
            }
            // Pagination sits directly below the items on the page.
            if (choices.Length > _pageSize) AddPagination(itemsOnPage + 1, page, choices.Length, turnPage);
        }

        private void AddPagination(int row, int page, int count, Action<int> change)
        {
            // Clamping int.MaxValue gives the last page index. With 9 items and page size 4 that
            // is 2, shown as "x / 3".
            var lastPage = ClampPage(int.MaxValue, count);
            AddButton("Previous", row, 0f, .30f, () => change(page - 1), page > 0);
            Label($"{page + 1} / {lastPage + 1}", row, .38f, .65f);
            AddButton("Next", row, .70f, 1f, () => change(page + 1), page < lastPage);
        }

        /// <summary>
        /// Uses integer division on count − 1. A count of 0 to 4 with size 4 gives page 0, and a
        /// count of 5 gives page 1.
        /// </summary>
        private int ClampPage(int page, int count) => Math.Clamp(page, 0, Math.Max(0, (count - 1) / _pageSize));

        private void AddStop(DriverStop stop)
        {
            var stops = CurrentStops();
            stops.Add(stop);
            // Jumps to the page that holds the newly appended stop.
            _routePage = (stops.Count - 1) / _pageSize;
            ApplyStops(stops);
        }

        private void MoveStop(int index, int amount)
        {
            var stops = CurrentStops();
            var destination = index + amount;
            if ((uint)index >= (uint)stops.Count || (uint)destination >= (uint)stops.Count) return;
            (stops[index], stops[destination]) = (stops[destination], stops[index]);
            // The page follows the moved stop to its new position.
            _routePage = destination / _pageSize;
            ApplyStops(stops);
        }

        private void RemoveStop(int index)
        {
            var stops = CurrentStops();
            if ((uint)index >= (uint)stops.Count) return;
            // _routePage is left alone. If the last page empties, ClampPage pulls it back on
            // redraw.
            stops.RemoveAt(index);
            ApplyStops(stops);
        }

        /// <summary>
        /// ToList returns a new list, so edits touch the stored route only through ConfigureRoute.
        /// </summary>
        private List<DriverStop> CurrentStops() => _operations.FindDriverRoute(_employeeId)?.Stops.ToList() ?? new List<DriverStop>();

        /// <summary>
        /// A vehicle change keeps the current stops, and ApplyStops keeps the current van.
        /// </summary>
        private void Apply(string vehicle) => Change(() => _operations.ConfigureRoute(_employeeId, vehicle, CurrentStops()));

        private void ApplyStops(List<DriverStop> stops) =>
            Change(() => _operations.ConfigureRoute(_employeeId, _operations.FindDriverRoute(_employeeId)?.VanId, stops));

        private void Change(Func<string> apply)
        {
            // The change is dropped if the mod's Operations was replaced after this editor opened,
            // so a stale editor writes nowhere.
            if (CartelLogisticsMod.CurrentOperations != _operations) return;
            _status = apply();
            ShowAssignments();
        }

        private static string VehicleName(LandVehicle van)
        {
            var id = van.GUID.ToString();
            var displayName = VehicleDisplayName(van);
            // Without a local player, the label has no distance.
            var player = Player.Local; if (player == null) return displayName + " [" + id[..Math.Min(id.Length, 6)] + "]";
            // Distance is rounded to whole metres.
            return $"{displayName} [{id[..Math.Min(id.Length, 6)]}] ({Vector3.Distance(player.transform.position, van.transform.position):0} m)";
        }

        private static string VehicleDisplayName(LandVehicle van) =>
            !string.IsNullOrWhiteSpace(van.VehicleName) ? van.VehicleName : van.VehicleCode;

        private void BeginPage()
        {
            // Objects are deactivated before Destroy because Destroy takes effect later. The
            // diagnostic's lookups skip inactive objects.
            foreach (var child in _children) { child.SetActive(false); UnityEngine.Object.Destroy(child); }
            _children.Clear();
        }

        private void Label(string value, int row, float left, float right)
        {
            var rect = RowRect("Label", row, left, right);
            StyleLabel(rect, value, _font.color,
                TextAlignmentOptions.MidlineLeft);
        }
        private void AddButton(string value, int row, float left, float right, Action action, bool enabled = true, bool leftAligned = false)
        {
            var rect = RowRect("Button", row, left, right);
            var image = rect.gameObject.AddComponent<Image>();
            // The edit form opens before an overlaid right-click explanation closes.
            // Borrow the screen’s resolved button image while the explanation still covers the screen.
            var templateImage = _template.targetGraphic?.TryCast<Image>();
            // A template image under 0.1 alpha counts as unresolved, and the button uses a faint
            // tint of the label colour instead.
            if (templateImage != null && templateImage.color.a >= 0.1f)
            {
                image.sprite = templateImage.sprite;
                image.type = templateImage.type;
                image.color = templateImage.color;
            }
            else
            {
                var fallback = _font.color;
                fallback.a = 0.14f;
                image.color = fallback;
            }
            var button = rect.gameObject.AddComponent<Button>();
            // The button takes the template's colour states. A disabled button stays visible but
            // does not respond.
            button.targetGraphic = image; button.colors = _template.colors; button.interactable = enabled;
            // Wrapping the action keeps an exception in a click handler from escaping into the UI
            // event. The exception is logged instead.
            button.onClick.AddListener((Action)delegate
            {
                try { action(); }
                catch (Exception exception) { MelonLogger.Error($"Could not update the logistics clipboard. {exception}"); }
            });
            var caption = CreateRect(rect, "Caption");
            caption.anchorMin = Vector2.zero; caption.anchorMax = Vector2.one;
            // The caption is inset 8 units from each side and 2 from the top and bottom.
            caption.offsetMin = new Vector2(8f, 2f); caption.offsetMax = new Vector2(-8f, -2f);
            var labelSource = _template.GetComponentInChildren<TextMeshProUGUI>(true);
            StyleLabel(caption, value, labelSource == null ? _font.color : labelSource.color,
                leftAligned ? TextAlignmentOptions.MidlineLeft : TextAlignmentOptions.Center);
        }

        private void StyleLabel(RectTransform rect, string value, Color color, TextAlignmentOptions alignment)
        {
            var text = rect.gameObject.AddComponent<TextMeshProUGUI>();
            text.font = _font.font; text.fontSharedMaterial = _font.fontSharedMaterial;
            // Text is capped at 65% of the row height, and autosizing may shrink it to 60% of
            // that. A 33 row gives at most 21.45.
            var bestFit = Mathf.Min(_font.fontSize, _row * .65f);
            text.fontSize = bestFit; text.fontSizeMin = bestFit * .6f; text.fontSizeMax = bestFit;
            text.enableAutoSizing = true; text.color = color;
            // Rich text is off, so names containing angle brackets show literally. Long text is
            // truncated to fit.
            text.alignment = alignment; text.overflowMode = TextOverflowModes.Truncate; text.richText = false;
            // Text ignores raycasts, so clicks reach the button image beneath it.
            text.raycastTarget = false; text.text = value;
        }

        private RectTransform RowRect(string name, int row, float left, float right)
        {
            var rect = CreateRect(_root, name); _children.Add(rect.gameObject);
            rect.anchorMin = new Vector2(left, 1f); rect.anchorMax = new Vector2(right, 1f);
            // With a row of 33 and spacing of 6, row 2 spans from −66 down to −93 below the root's
            // top.
            rect.offsetMin = new Vector2(0f, -(row + 1) * _row + _spacing);
            rect.offsetMax = new Vector2(0f, -row * _row);
            return rect;
        }

        private static RectTransform CreateRect(Transform parent, string name)
        {
            // The object is created with a RectTransform so anchors apply. SetParent with false
            // keeps its local values.
            var rect = new GameObject(name, Il2CppType.Of<RectTransform>()).transform.Cast<RectTransform>();
            rect.SetParent(parent, false); return rect;
        }

        /// <summary>
        /// Pairs a list entry's text with the action its button runs.
        /// </summary>
        private sealed record Choice(string Label, Action Select);
    }
}
