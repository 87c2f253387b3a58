/*
 * Builds an overlay dialogue panel entirely in code and drives it from DialogueSystem's start and
 * end events. OnStart fills in the speaker name, the line and up to three choice buttons. A click
 * or a number key then sends the chosen option id back through ChooseOption, which either raises
 * the start event again or ends the talk. The start event carries only the speaker's display name,
 * so the character id is recovered by searching ContentManager's characters by name.
 * DialogueSystem must already exist when this Awake subscribes.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// In-game GUI for NPC dialogue: speaker name, line, and choice buttons.
/// </summary>
public class DialogueUI : MonoBehaviour
{
    public static DialogueUI Instance { get; private set; }
    GameObject panel;
    Text nameText, lineText;
    /// <summary>
    /// Only three slots exist, so a fourth or later choice gets neither a button nor a number key.
    /// </summary>
    Button[] choiceButtons = new Button[3];
    Text[] choiceLabels = new Text[3];
    DialogueChoice[] currentChoices;
    string currentCharId;

    void Awake()
    {
        Instance = this;
        BuildUI();
        var ds = DialogueSystem.Instance;
        // Subscribing happens only here. If DialogueSystem.Instance is still null at this moment,
        // the panel never opens.
        if (ds) { ds.OnDialogueStart += OnStart; ds.OnDialogueEnd += OnEnd; }
    }

    void OnDestroy()
    {
        var ds = DialogueSystem.Instance;
        if (ds) { ds.OnDialogueStart -= OnStart; ds.OnDialogueEnd -= OnEnd; }
    }

    void BuildUI()
    {
        var canvas = new GameObject("Dialogue Canvas"); canvas.transform.SetParent(transform, false);
        var c = canvas.AddComponent<Canvas>(); c.renderMode = RenderMode.ScreenSpaceOverlay;
        // Positions and sizes below are in this 1920x1080 reference space and scale with the
        // screen.
        var s = canvas.AddComponent<CanvasScaler>(); s.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize; s.referenceResolution = new Vector2(1920, 1080);
        canvas.AddComponent<GraphicRaycaster>();

        panel = new GameObject("DialoguePanel", typeof(RectTransform));
        panel.transform.SetParent(canvas.transform, false);
        // With the default centre anchors, y -380 and height 220 put the panel between -490 and
        // -270 from centre, near the bottom edge of the 1080-high reference.
        var rt = panel.GetComponent<RectTransform>(); rt.anchoredPosition = new Vector3(0, -380, 0); rt.sizeDelta = new Vector2(1100, 220);
        panel.AddComponent<Image>().color = new Color(0.05f, 0.05f, 0.1f, 0.9f);

        var font = FontHelper.GetFont();
        nameText = MakeText(panel.transform, "DName", new Vector3(-520, 70, 0), 28, TextAnchor.UpperLeft, font); nameText.color = new Color(0.5f, 0.85f, 1f);
        lineText = MakeText(panel.transform, "DLine", new Vector3(-520, 20, 0), 24, TextAnchor.UpperLeft, font);

        for (int i = 0; i < choiceButtons.Length; i++)
        {
            // The buttons are 340 wide, centred at x -520, -160 and 200 along the bottom of the
            // panel.
            var btn = MakeButton(panel.transform, "Choice" + i, new Vector3(-520 + i * 360, -70, 0), font);
            choiceButtons[i] = btn; choiceLabels[i] = btn.GetComponentInChildren<Text>();
            // Copying i gives each listener its own index. The loop variable itself is shared, and
            // would read 3 once the loop finishes.
            int idx = i;
            btn.onClick.AddListener(() => OnChoice(idx));
        }
        // Stays hidden until the first OnStart.
        panel.SetActive(false);
    }

    void OnStart(string name, string line, DialogueChoice[] choices)
    {
        // Reset first, so a name that matches no character leaves the id null. Choices and the E
        // key then do nothing.
        currentCharId = null;
        var cm = ContentManager.Instance;
        if (cm)
        {
            // If two characters share a display name, the first one's id is used.
            var def = cm.Characters.Find(x => x.name == name);
            if (def != null) currentCharId = def.id;
        }
        currentChoices = choices;
        nameText.text = name;
        lineText.text = line;
        for (int i = 0; i < choiceButtons.Length; i++)
        {
            // Labels are numbered to match the keys, e.g. "1. Greet". Unused slots are blanked and
            // disabled.
            if (i < choices.Length) { choiceLabels[i].text = $"{i + 1}. {choices[i].label}"; choiceButtons[i].interactable = true; }
            else { choiceLabels[i].text = ""; choiceButtons[i].interactable = false; }
        }
        panel.SetActive(true);
    }

    void OnEnd() { if (panel) panel.SetActive(false); }

    void OnChoice(int idx)
    {
        if (currentChoices == null || idx >= currentChoices.Length) return;
        var ds = DialogueSystem.Instance;
        if (ds && currentCharId != null) ds.ChooseOption(currentCharId, currentChoices[idx].id);
    }

    void Update()
    {
        if (panel != null && panel.activeSelf)
        {
            for (int i = 0; i < choiceButtons.Length; i++)
                if (Input.GetKeyDown(KeyCode.Alpha1 + i) && currentChoices != null && i < currentChoices.Length) OnChoice(i); // 1-3
            // E asks DialogueSystem to end the talk, and the end event then hides the panel
            // through OnEnd.
            if (Input.GetKeyDown(KeyCode.E))
            {
                var ds = DialogueSystem.Instance; if (ds && currentCharId != null) ds.EndDialogue();
            }
        }
    }

    Text MakeText(Transform parent, string name, Vector3 pos, int size, TextAnchor anchor, Font font)
    {
        var go = new GameObject(name, typeof(RectTransform)); go.transform.SetParent(parent, false);
        go.GetComponent<RectTransform>().anchoredPosition = pos;
        go.GetComponent<RectTransform>().sizeDelta = new Vector2(1000, 60);
        var t = go.AddComponent<Text>(); t.font = font; t.fontSize = size; t.alignment = anchor; t.color = Color.white;
        // Overflow modes stop text from wrapping or clipping at the 1000x60 box.
        t.horizontalOverflow = HorizontalWrapMode.Overflow; t.verticalOverflow = VerticalWrapMode.Overflow;
        return t;
    }
    Button MakeButton(Transform parent, string name, Vector3 pos, Font font)
    {
        var go = new GameObject(name, typeof(RectTransform)); go.transform.SetParent(parent, false);
        go.GetComponent<RectTransform>().anchoredPosition = pos;
        go.GetComponent<RectTransform>().sizeDelta = new Vector2(340, 50);
        go.AddComponent<Image>().color = new Color(0.2f, 0.35f, 0.6f);
        var b = go.AddComponent<Button>();
        MakeText(go.transform, "Label", Vector3.zero, 20, TextAnchor.MiddleCenter, font);
        return b;
    }
}

/// <summary>
/// Tries the built-in fonts first, then several OS font names. Each attempt's exception is
/// swallowed so the next one still runs, and the result is null if all of them fail.
/// </summary>
public static class FontHelper {
    public static Font GetFont() {
        Font f = null;
        try { f = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf"); } catch { }
        if (f == null) { try { f = Resources.GetBuiltinResource<Font>("Arial.ttf"); } catch { } }
        if (f == null)
        {
            foreach (var osFont in new[] { "Arial", "DejaVu Sans", "Liberation Sans", "FreeSans", "sans-serif" })
            {
                try { f = Font.CreateDynamicFontFromOSFont(osFont, 16); if (f != null) break; } catch { }
            }
        }
        return f;
    }
}
