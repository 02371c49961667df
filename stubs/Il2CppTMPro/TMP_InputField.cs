// Stand-in for TMPro's TMP_InputField: an editable text whose value is shown by its text component, capped at the character limit, with events when the field gains and loses focus.
namespace Il2CppTMPro
{
    public partial class TMP_InputField
    {
        private string _text = "";

        public TMP_Text textComponent;

        public UnityEngine.RectTransform textViewport;

        public int characterLimit;

        public bool richText = true;

        public SelectionEvent onSelect = new();

        public SelectionEvent onDeselect = new();

        // True between Select and Deselect.
        public bool isFocused { get; private set; }

        // Text longer than a positive character limit is cut to it; the text component shows the value.
        public string text
        {
            get => _text;
            set
            {
                var next = value ?? "";
                if (characterLimit > 0 && next.Length > characterLimit) next = next[..characterLimit];
                _text = next;
                if (textComponent != null) textComponent.text = next;
            }
        }

        // Stand-in flow: the player clicks into the field. A usable, unfocused field takes focus and
        // reports its text through onSelect; returns whether it did.
        public bool Select()
        {
            if (isFocused || !Reachable()) return false;
            isFocused = true;
            onSelect.Invoke(_text);
            return true;
        }

        // Stand-in flow: the player clicks elsewhere. A focused field lets go and reports its text
        // through onDeselect; returns whether it did.
        public bool Deselect()
        {
            if (!isFocused) return false;
            isFocused = false;
            onDeselect.Invoke(_text);
            return true;
        }
    }
}
