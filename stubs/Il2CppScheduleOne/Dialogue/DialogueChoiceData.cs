// Stand-in for the game's DialogueChoiceData: one choice of a dialogue node.
namespace Il2CppScheduleOne.Dialogue
{
    public partial class DialogueChoiceData
    {
        // The link to the node the choice leads to.
        public string Guid = System.Guid.NewGuid().ToString();

        public string ChoiceLabel = "";

        public string ChoiceText = "";

        public bool ShowWorldspaceDialogue;
    }
}
