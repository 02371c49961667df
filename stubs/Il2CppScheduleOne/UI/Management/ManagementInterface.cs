// Stand-in for the management clipboard: it builds its own panel prefabs (a handler panel and a
// cleaner panel), and its Select flow opens the panel for a selection in PanelContainer, binds the
// selection's configurations and fills the selected-unit card.
using System.Collections.Generic;
using System.Linq;
using Il2CppScheduleOne.Management;
using Il2CppScheduleOne.Management.UI;
using Il2CppTMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Il2CppScheduleOne.UI.Management
{
    public partial class ManagementInterface
    {
        private static readonly Vector2 PanelSize = new(400f, 500f);
        private const float RowHeight = 40f;
        private const float RowGap = 10f;

        public RectTransform PanelContainer;
        public SelectionInfoUI SelectionInfo;

        // Panel prefabs by configurable type, kept under an inactive holder outside the scene's view.
        public Dictionary<EConfigurableType, ConfigPanel> ConfigPanelPrefabs = new();

        // The panel open for the current selection, or null.
        public ConfigPanel CurrentPanel;

        protected internal override void Awake()
        {
            base.Awake();
            var origin = transform.position;
            PanelContainer = NewRect("PanelContainer", transform, Centered(PanelSize), origin, PanelSize, out _, out _);
            var card = NewRect("SelectionInfo", transform, Anchors(new(0.5f, 0.5f), new(0.5f, 0.5f), new(-200f, 260f), new(200f, 300f)), origin, PanelSize, out var cardCenter, out var cardSize);
            SelectionInfo = card.gameObject.AddComponent<SelectionInfoUI>();
            SelectionInfo.Title = Text("Title", card, Anchors(Vector2.zero, Vector2.one, Vector2.zero, Vector2.zero), cardCenter, cardSize, "", 22f);
            var holder = new GameObject("PanelPrefabs");
            holder.transform.SetParent(transform);
            holder.SetActive(false);
            ConfigPanelPrefabs[EConfigurableType.Packager] = BuildPackagerPanel(holder.transform, origin);
            ConfigPanelPrefabs[EConfigurableType.Cleaner] = BuildCleanerPanel(holder.transform, origin);
        }

        public ConfigPanel GetConfigPanelPrefab(EConfigurableType type) =>
            ConfigPanelPrefabs.TryGetValue(type, out var prefab) && prefab != null ? prefab : null;

        // The clipboard flow: opens the panel for a selection of one type and binds it.
        public void Select(Il2CppSystem.Collections.Generic.List<IConfigurable> selection)
        {
            SelectionInfo.Set(selection);
            var type = selection?.Count > 0 ? selection[0].ConfigurableType : default;
            var prefab = selection?.Count > 0 && selection.All(configurable => configurable.ConfigurableType == type) ? GetConfigPanelPrefab(type) : null;
            // The open panel of the same type is bound again; another type gets a new panel.
            var panel = CurrentPanel != null && prefab != null && CurrentPanel.GetType() == prefab.GetType() ? CurrentPanel : null;
            if (panel == null)
            {
                ClosePanel();
                if (prefab == null) return;
                panel = Object.Instantiate(prefab, PanelContainer);
                panel.gameObject.SetActive(true);
            }
            var configurations = new Il2CppSystem.Collections.Generic.List<EntityConfiguration>();
            foreach (var configurable in selection) configurations.Add(configurable.Configuration);
            CurrentPanel = panel;
            panel.BindInternal(configurations);
        }

        public void ClosePanel()
        {
            if (CurrentPanel != null)
            {
                CurrentPanel.gameObject.SetActive(false);
                Object.Destroy(CurrentPanel.gameObject);
            }
            CurrentPanel = null;
        }

        private static PackagerConfigPanel BuildPackagerPanel(Transform holder, Vector3 origin)
        {
            var root = NewRect("PackagerConfigPanel", holder, Centered(PanelSize), origin, PanelSize, out var center, out var size);
            var panel = root.gameObject.AddComponent<PackagerConfigPanel>();
            var bed = Field<ObjectFieldUI>("BedField", "Bed", root, 0, center, size, out var bedLabel, out var bedButton);
            bed.FieldLabel = bedLabel; bed.Button = bedButton;
            panel.BedUI = bed;
            panel.StationsUI = Field<ObjectListFieldUI>("StationsField", "Stations", root, 1, center, size, out _, out var stations);
            panel.StationsUI.Button = stations;
            panel.RoutesUI = Field<RouteListFieldUI>("RoutesField", "Routes", root, 2, center, size, out _, out var routes);
            panel.RoutesUI.Button = routes;
            return panel;
        }

        private static CleanerConfigPanel BuildCleanerPanel(Transform holder, Vector3 origin)
        {
            var root = NewRect("CleanerConfigPanel", holder, Centered(PanelSize), origin, PanelSize, out var center, out var size);
            var panel = root.gameObject.AddComponent<CleanerConfigPanel>();
            var bed = Field<ObjectFieldUI>("BedField", "Bed", root, 0, center, size, out var bedLabel, out var bedButton);
            bed.FieldLabel = bedLabel; bed.Button = bedButton;
            panel.BedUI = bed;
            panel.BinsUI = Field<ObjectListFieldUI>("BinsField", "Bins", root, 1, center, size, out _, out var bins);
            panel.BinsUI.Button = bins;
            return panel;
        }

        // A field row across the top of the panel: its caption on the left, its button on the right.
        private static T Field<T>(string name, string caption, RectTransform panel, int row, Vector3 panelCenter, Vector2 panelSize,
            out TextMeshProUGUI label, out Button button) where T : MonoBehaviour
        {
            var top = -RowGap - row * (RowHeight + RowGap);
            var rect = NewRect(name, panel, Anchors(new(0f, 1f), new(1f, 1f), new(RowGap, top - RowHeight), new(-RowGap, top)), panelCenter, panelSize, out var center, out var size);
            var field = rect.gameObject.AddComponent<T>();
            label = Text("Label", rect, Anchors(Vector2.zero, new(0.4f, 1f), Vector2.zero, Vector2.zero), center, size, caption, 20f);
            var buttonRect = NewRect("Button", rect, Anchors(new(0.42f, 0f), Vector2.one, Vector2.zero, Vector2.zero), center, size, out var buttonCenter, out var buttonSize);
            var image = buttonRect.gameObject.AddComponent<Image>();
            image.color = new Color(0.24f, 0.26f, 0.3f, 1f);
            button = buttonRect.gameObject.AddComponent<Button>();
            button.targetGraphic = image;
            Text("Text", buttonRect, Anchors(Vector2.zero, Vector2.one, new(8f, 2f), new(-8f, -2f)), buttonCenter, buttonSize, "None", 18f);
            return field;
        }

        private static TextMeshProUGUI Text(string name, RectTransform parent, (Vector2, Vector2, Vector2, Vector2) anchors, Vector3 parentCenter, Vector2 parentSize, string value, float fontSize)
        {
            var text = NewRect(name, parent, anchors, parentCenter, parentSize, out _, out _).gameObject.AddComponent<TextMeshProUGUI>();
            text.text = value;
            text.fontSize = fontSize;
            text.color = new Color(0.92f, 0.92f, 0.92f, 1f);
            return text;
        }

        private static (Vector2, Vector2, Vector2, Vector2) Centered(Vector2 size) =>
            Anchors(new(0.5f, 0.5f), new(0.5f, 0.5f), size * -0.5f, size * 0.5f);

        private static (Vector2, Vector2, Vector2, Vector2) Anchors(Vector2 anchorMin, Vector2 anchorMax, Vector2 offsetMin, Vector2 offsetMax) =>
            (anchorMin, anchorMax, offsetMin, offsetMax);

        // A centred-pivot rect laid out in its parent; its world position is placed where the layout
        // puts its centre, since positions here are world-space.
        private static RectTransform NewRect(string name, Transform parent, (Vector2 Min, Vector2 Max, Vector2 OffsetMin, Vector2 OffsetMax) anchors,
            Vector3 parentCenter, Vector2 parentSize, out Vector3 center, out Vector2 size)
        {
            var rect = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
            rect.SetParent(parent, false);
            rect.pivot = new Vector2(0.5f, 0.5f);
            rect.anchorMin = anchors.Min;
            rect.anchorMax = anchors.Max;
            rect.offsetMin = anchors.OffsetMin;
            rect.offsetMax = anchors.OffsetMax;
            size = new Vector2((anchors.Max.x - anchors.Min.x) * parentSize.x + anchors.OffsetMax.x - anchors.OffsetMin.x,
                (anchors.Max.y - anchors.Min.y) * parentSize.y + anchors.OffsetMax.y - anchors.OffsetMin.y);
            center = parentCenter + new Vector3(((anchors.Min.x + anchors.Max.x) * 0.5f - 0.5f) * parentSize.x + (anchors.OffsetMin.x + anchors.OffsetMax.x) * 0.5f,
                ((anchors.Min.y + anchors.Max.y) * 0.5f - 0.5f) * parentSize.y + (anchors.OffsetMin.y + anchors.OffsetMax.y) * 0.5f, 0f);
            rect.position = center;
            return rect;
        }
    }
}
