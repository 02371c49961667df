// Stand-in for the management overlay in the world: the configurable under the crosshair and the
// prompt shown for it, refreshed by the game's per-frame Update.
using System.Runtime.CompilerServices;

namespace Il2CppScheduleOne.Management
{
    public partial class ManagementWorldspaceCanvas
    {
        // The configurable the player looks at; set by the world.
        public IConfigurable HoveredConfigurable;

        // The crosshair prompt currently shown.
        public string _currentPromptMessage = "";

        // The game's per-frame flow.
        public void Update() => UpdateInputPrompt();

        // Stock: "Manage <type name>" for a hovered configurable, else no prompt.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateInputPrompt() =>
            SetCrosshairPromptMessage(HoveredConfigurable == null ? "" : "Manage " + ConfigurableType.GetTypeName(HoveredConfigurable.ConfigurableType));

        public void SetCrosshairPromptMessage(string message) => _currentPromptMessage = message ?? "";
    }
}
