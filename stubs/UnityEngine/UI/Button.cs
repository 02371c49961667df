// Stand-in for UnityEngine.UI.Button: a selectable whose onClick listeners run when it is clicked.
namespace UnityEngine.UI
{
    public partial class Button
    {
        public ButtonClickedEvent onClick = new();

        // Stand-in flow: a player's click. It reaches onClick only when the button can be used;
        // returns whether it did.
        public bool Click()
        {
            if (!Reachable()) return false;
            onClick.Invoke();
            return true;
        }
    }
}
