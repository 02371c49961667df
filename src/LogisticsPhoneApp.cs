/*
 * Builds and runs a settings screen inside the in-game phone, reading and changing the shared
 * settings object held by CartelLogisticsMod. OnCreatedUI lays out a title, a scrolling list of
 * rows for labels, toggles and step counters, and a status line; each control calls the matching
 * getter or setter and then redraws its own value text. UpdateAuthority shows the list only to the
 * session host and shows a notice to everyone else. The _typing flag records whether one of this
 * app's text fields has set the global typing flag, so that close, exit, destroy and losing host
 * rights can all clear it.
 */
using S1API.PhoneApp;
using S1API.UI;
using UnityEngine;
using UnityEngine.UI;
using Il2CppTMPro;

namespace CartelLogistics
{
    public sealed class LogisticsPhoneApp : PhoneApp
    {
        private const string Title = "CartelLogistics";
        /// <summary>
        /// Set when the UI is created and cleared on destroy only if it still points at this
        /// instance, so a newer instance is never unset by an older one.
        /// </summary>
        internal static LogisticsPhoneApp Active { get; private set; }
        private RectTransform _content;
        private Text _message;
        private GameObject _debugControls;
        private TMP_InputField _pickup, _dropoff;
        private GameObject _settingsArea;
        private Text _guestMessage;
        private bool _typing;
        private Sprite _icon;
        private static readonly Color Background = new Color(0.085f, 0.105f, 0.12f);
        private static readonly Color Control = new Color(0.18f, 0.225f, 0.25f);
        private static readonly Color Accent = new Color(0.24f, 0.37f, 0.32f);

        protected override string AppName => Title + "Settings";
        protected override string AppTitle => Title;
        protected override string IconLabel => Title;
        protected override string IconFileName => "";
        /// <summary>
        /// Each read goes through CreateIcon, which builds the texture once and then returns the
        /// cached sprite.
        /// </summary>
        protected override Sprite IconSprite => CreateIcon();

        protected override void OnCreatedUI(GameObject container)
        {
            Active = this;
            Settings settings = CartelLogisticsMod.CurrentSettings;
            var root = UIFactory.Panel(Title, container.transform, Background, null, null, true);
            Position(UIFactory.Text("Title", Title, root.transform, 34, TextAnchor.MiddleLeft, FontStyle.Bold).rectTransform, 0, .86f, 1, 1, 28, 0, -28, 0);
            var settingsArea = UIFactory.Panel("Settings", root.transform, Color.clear, null, null, true);
            Position(settingsArea.GetComponent<RectTransform>(), 0, .12f, 1, .86f, 18, 0, -18, 0);
            _settingsArea = settingsArea;
            _guestMessage = UIFactory.Text("Host settings", "The host manages logistics settings for this session.", root.transform, 24, TextAnchor.UpperLeft, FontStyle.Normal);
            Position(_guestMessage.rectTransform, 0, .12f, 1, .8f, 28, 0, -28, 0);
            _content = BuildScrollList(settingsArea);

            Section("Driver settings");
            _pickup = Field("Pickup shelf label", settings.PickupLabel);
            _dropoff = Field("Dropoff shelf label", settings.DropoffLabel);
            Button(Row("Shelf labels"), "Save shelf labels", 245, () =>
            {
                // On success the fields are refilled from what settings now holds rather than from
                // what was typed; on failure the typed text stays in place.
                bool saved = settings.SaveLabels(_pickup.text, _dropoff.text);
                if (saved)
                {
                    _pickup.text = settings.PickupLabel;
                    _dropoff.text = settings.DropoffLabel;
                }
                Say(saved ? "Shelf labels saved." : "Pickup and dropoff need different labels.");
            });
            Number("Idle at each stop", () => settings.IdleSeconds, settings.SetIdleSeconds, 3, " s");
            Toggle("Auto launder", () => settings.AutoLaunder, settings.SetAutoLaunder);

            Section("Cartel activity");
            Toggle("Property raids", () => settings.Raids, settings.SetRaids);
            Toggle("Vehicle ambushes", () => settings.Ambushes, settings.SetAmbushes);
            // The int is cast to the rank enum and underscores become spaces; this formatter
            // replaces the unit suffix entirely.
            Number("Minimum attack rank", () => settings.MinimumRank, settings.SetMinimumRank, 1, "",
                rank => ((Il2CppScheduleOne.Levelling.ERank)rank).ToString().Replace('_', ' '));
            Number("Minimum hours between raids", () => settings.RaidHours, settings.SetRaidHours, 6, " h");
            Number("Ambush chance", () => settings.AmbushChance, settings.SetAmbushChance, 5, "%");
            Number("Attackers", () => settings.Attackers, settings.SetAttackers, 1);
            Number("Armed attackers", () => settings.ArmedChance, settings.SetArmedChance, 5, "%");
            Number("Shotguns among gunmen", () => settings.ShotgunChance, settings.SetShotgunChance, 5, "%");

            Section("Diagnostics");
            // The callback also shows or hides the test-control row, which is created just below
            // and starts in the state the saved flag gives it.
            Toggle("Show test controls", () => settings.PlaytestTools, enabled =>
            {
                settings.SetPlaytestTools(enabled);
                _debugControls?.SetActive(enabled);
            });
            var diagnostics = Row("Test controls");
            _debugControls = diagnostics.gameObject;
            Button(diagnostics, "Run checks", 180, () => Say(Diagnostics.Run().Summary));
            Button(diagnostics, "Test clipboard", 200, () => Say(Diagnostics.CheckClipboard()));
            _debugControls.SetActive(settings.PlaytestTools);
            _message = UIFactory.Text("Status", "", root.transform, 22, TextAnchor.MiddleLeft, FontStyle.Normal);
            Position(_message.rectTransform, 0, 0, 1, .12f, 28, 0, -28, 0);
            UpdateAuthority();
        }

        internal void UpdateAuthority()
        {
            // Returns early before OnCreatedUI has built the UI.
            if (_settingsArea == null || _guestMessage == null) return;
            bool host = Il2CppFishNet.InstanceFinder.IsHost;
            // Only acts on a change, so repeated calls cost nothing; the input hold is released
            // before the fields are hidden, so a guest is not left in typing mode.
            if (_settingsArea.activeSelf != host)
            {
                if (!host) StopTyping();
                _settingsArea.SetActive(host);
            }
            if (_guestMessage.gameObject.activeSelf == host)
                _guestMessage.gameObject.SetActive(!host);
        }

        protected override void OnPhoneClosed() => StopTyping();
        protected override void OnDestroyed()
        {
            StopTyping();
            if (ReferenceEquals(Active, this)) Active = null;
            base.OnDestroyed();
        }
        public override void Exit(ExitAction exit)
        {
            // Clears the typing flag only while the app is open, before the base exit runs.
            if (IsOpen()) StopTyping();
            base.Exit(exit);
        }

        /// <summary>
        /// Checks that the pickup field accepts and returns an assigned string; the finally block
        /// puts the user's text back whether the check passes or throws.
        /// </summary>
        internal bool VerifyTextFields()
        {
            if (_pickup == null || _dropoff == null || _pickup.textComponent == null || _dropoff.textComponent == null)
                return false;
            string original = _pickup.text;
            try
            {
                _pickup.text = "Road test";
                return _pickup.text == "Road test";
            }
            finally { _pickup.text = original; }
        }

        private void StopTyping()
        {
            // Only clears the global typing flag if this app set it, so it does not override
            // typing started elsewhere.
            if (!_typing) return;
            _typing = false;
            Il2CppScheduleOne.GameInput.IsTyping = false;
        }

        private void Say(string text) { if (_message != null) _message.text = text; }

        private static RectTransform BuildScrollList(GameObject area)
        {
            var viewport = UIFactory.Panel("Viewport", area.transform, Color.clear, null, null, true);
            // The viewport receives raycasts so drags over empty space still reach the ScrollRect,
            // while the content panel and row panels do not block them.
            viewport.GetComponent<Image>().raycastTarget = true;
            viewport.AddComponent<RectMask2D>();
            var content = UIFactory.Panel("Content", viewport.transform, Color.clear, null, null, false);
            content.GetComponent<Image>().raycastTarget = false;
            var rect = content.GetComponent<RectTransform>();
            // A top pivot anchored to the top edge makes the content grow downward as rows are
            // added, and the size fitter sets its height to the layout group's preferred height.
            rect.pivot = new Vector2(.5f, 1);
            Position(rect, 0, 1, 1, 1, 0, 0, 0, 0);
            var layout = content.AddComponent<VerticalLayoutGroup>();
            layout.padding = new RectOffset(10, 10, 4, 8); layout.spacing = 8;
            layout.childControlWidth = true; layout.childControlHeight = true;
            layout.childForceExpandWidth = true; layout.childForceExpandHeight = false;
            var fit = content.AddComponent<ContentSizeFitter>();
            fit.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            var scroll = area.AddComponent<ScrollRect>();
            scroll.viewport = viewport.GetComponent<RectTransform>();
            // Clamped movement stops scrolling at the first and last row; with horizontal off,
            // only vertical drag or wheel input moves the list.
            scroll.content = rect; scroll.horizontal = false; scroll.movementType = ScrollRect.MovementType.Clamped;
            scroll.scrollSensitivity = 34;
            return rect;
        }

        private void Section(string name)
        {
            var text = UIFactory.Text(name, name, _content, 29, TextAnchor.MiddleLeft, FontStyle.Bold);
            // 48 px high against 47 for rows, with the list's 8 px spacing between entries.
            var layout = text.gameObject.AddComponent<LayoutElement>(); layout.preferredHeight = 48;
        }

        private Transform Row(string name)
        {
            var row = UIFactory.Panel(name, _content, Color.clear, null, null, false);
            row.GetComponent<Image>().raycastTarget = false;
            // Child height is forced to fill the 47 px row, while widths come from each child's
            // LayoutElement.
            var layout = row.AddComponent<LayoutElement>(); layout.preferredHeight = 47;
            var group = row.AddComponent<HorizontalLayoutGroup>(); group.childAlignment = TextAnchor.MiddleLeft;
            group.childControlWidth = true; group.childControlHeight = true; group.childForceExpandWidth = false;
            group.childForceExpandHeight = true; group.spacing = 8;
            return row.transform;
        }

        private static void RowLabel(Transform row, string label)
        {
            var text = UIFactory.Text("Label", label, row, 23, TextAnchor.MiddleLeft, FontStyle.Normal);
            text.raycastTarget = false;
            // A flexible width of 1 lets the label take whatever width the fixed-width buttons and
            // fields leave, never dropping below 160 px.
            var layout = text.gameObject.AddComponent<LayoutElement>(); layout.minWidth = 160; layout.flexibleWidth = 1;
        }

        /// <summary>
        /// Returns the caption text rather than the button, so callers such as Toggle can rewrite
        /// the caption after a click.
        /// </summary>
        private static Text Button(Transform row, string value, int width, System.Action click)
        {
            var button = UIFactory.Panel(value, row, Accent, null, null, false);
            var layout = button.AddComponent<LayoutElement>(); layout.preferredWidth = width;
            var action = button.AddComponent<Button>(); action.targetGraphic = button.GetComponent<Image>();
            var content = UIFactory.Text("Text", value, button.transform, 22, TextAnchor.MiddleCenter, FontStyle.Normal);
            content.raycastTarget = false;
            // The caption fills the button with 3 px of inset on each side.
            Position(content.rectTransform, 0, 0, 1, 1, 3, 0, -3, 0);
            action.onClick.AddListener(click);
            return content;
        }

        private TMP_InputField Field(string label, string value)
        {
            var row = Row(label); RowLabel(row, label);
            // The panel stays inactive while the input field is added, so the field's enable step
            // runs only after its viewport and text component are assigned.
            var panel = UIFactory.Panel("Input", row, Control, null, null, false); panel.SetActive(false);
            // Can shrink to 175 px and prefers 390 px; the label beside it absorbs any leftover
            // width.
            var layout = panel.AddComponent<LayoutElement>(); layout.minWidth = 175; layout.preferredWidth = 390;
            var viewport = UIFactory.Panel("Viewport", panel.transform, Color.clear, null, null, true);
            var viewportRect = viewport.GetComponent<RectTransform>();
            Position(viewportRect, 0, 0, 1, 1, 13, 2, -13, -2);
            viewport.AddComponent<RectMask2D>();
            var textObject = new GameObject("Text"); textObject.transform.SetParent(viewport.transform, false);
            var text = textObject.AddComponent<TextMeshProUGUI>();
            Position(text.rectTransform, 0, 0, 1, 1, 0, 0, 0, 0);
            text.fontSize = 23; text.alignment = TextAlignmentOptions.MidlineLeft; text.color = Color.white;
            text.raycastTarget = false;
            var field = panel.AddComponent<TMP_InputField>();
            field.targetGraphic = panel.GetComponent<Image>(); field.textViewport = viewportRect;
            field.textComponent = text; field.characterLimit = 48; field.richText = false;
            // Selecting the field marks this app as the one holding typing mode, so game input
            // treats key presses as text.
            field.onSelect.AddListener(new System.Action<string>(_ => { _typing = true; Il2CppScheduleOne.GameInput.IsTyping = true; }));
            field.onDeselect.AddListener(new System.Action<string>(_ => StopTyping()));
            panel.SetActive(true);
            // The starting value is assigned after reactivation, when the field is fully set up.
            field.text = value;
            return field;
        }

        private void Toggle(string title, System.Func<bool> get, System.Action<bool> set)
        {
            var row = Row(title); RowLabel(row, title);
            string Value() => get() ? "On" : "Off";
            Text value = null;
            // The lambda captures the variable, which is assigned by the time any click runs; each
            // click flips the stored value and redraws the caption from the getter, e.g. On to
            // Off.
            value = Button(row, Value(), 155, () => { set(!get()); value.text = Value(); });
        }

        private void Number(string title, System.Func<int> get, System.Action<int> set, int step, string unit = "",
            System.Func<int, string> format = null)
        {
            var row = Row(title); RowLabel(row, title);
            // The setter may adjust the value, so the text is always rebuilt from the getter; e.g.
            // ambush chance 25 with step 5 shows "25%", and a click on + calls set(30) and then
            // shows whatever get returns.
            string Value() => format?.Invoke(get()) ?? get() + unit;
            Text value = null;
            void Change(int amount) { set(get() + amount); value.text = Value(); }
            Button(row, "−", 55, () => Change(-step));
            value = UIFactory.Text("Value", Value(), row, 22, TextAnchor.MiddleCenter, FontStyle.Normal);
            value.gameObject.AddComponent<LayoutElement>().preferredWidth = 155;
            Button(row, "+", 55, () => Change(step));
        }

        /// <summary>
        /// Anchors are fractions of the parent rect, and the offsets are pixels from those anchors;
        /// e.g. left 28 and right -28 leave a 28 px margin on both sides.
        /// </summary>
        private static void Position(RectTransform target, float minX, float minY, float maxX, float maxY,
            float left, float bottom, float right, float top)
        {
            target.anchorMin = new Vector2(minX, minY); target.anchorMax = new Vector2(maxX, maxY);
            target.offsetMin = new Vector2(left, bottom); target.offsetMax = new Vector2(right, top);
        }

        private Sprite CreateIcon()
        {
            if (_icon != null) return _icon;
            // A 48×48 texture with no mipmaps; SetPixel's y runs from the bottom edge, so the
            // wheels near y = 16 sit in the lower part of the icon.
            var texture = new Texture2D(48, 48, TextureFormat.RGBA32, false);
            for (int y = 0; y < 48; y++)
                for (int x = 0; x < 48; x++)
                {
                    // The phone rectangle spans x 8–28, y 19–33, and the package box spans x
                    // 28–39, y 17–27, so they share column 28.
                    bool phone = y >= 19 && y <= 33 && x >= 8 && x <= 28;
                    bool package = x >= 28 && x <= 39 && y >= 17 && y <= 27;
                    // Two filled discs of radius 4 (squared distance at most 16), centred at
                    // (15, 16) and (34, 16).
                    bool wheel = (x - 15) * (x - 15) + (y - 16) * (y - 16) <= 16
                        || (x - 34) * (x - 34) + (y - 16) * (y - 16) <= 16;
                    // Pixels inside any of the shapes are white; every other pixel takes the
                    // Accent colour.
                    texture.SetPixel(x, y, phone || package || wheel ? Color.white : Accent);
                }
            // Apply uploads the pixels set above; the sprite is made from the whole texture with a
            // centre pivot and cached in _icon.
            texture.Apply();
            _icon = Sprite.Create(texture, new Rect(0, 0, 48, 48), new Vector2(.5f, .5f));
            return _icon;
        }
    }
}
