// Stand-in for the Il2CppScheduleOne.Dialogue types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace Il2CppScheduleOne.Dialogue
{
    public partial class DialogueController : UnityEngine.MonoBehaviour { }
    public partial class DialogueController_Fixer : DialogueController { }
    public partial class DialogueChoiceData { }
    public partial class DialogueHandler : UnityEngine.MonoBehaviour { }
}
