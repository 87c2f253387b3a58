/*
 * Builds a screen-space HUD entirely from code and keeps it in step with the GameManager
 * singleton. Awake creates the elements through the Make helpers, then hooks the manager's quest,
 * inventory, death, win and lose events, which OnDestroy unhooks again. Update polls the player's
 * Health each frame to size the bar and handles the R restart key. Other scripts reach
 * ShowDialogue through the static Instance, and a coroutine hides that box after four seconds.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the entire UI at runtime with UnityEngine.UI (Text, Image, Button) —
/// no prefab assets needed.
/// </summary>
public class HUD : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the last HUD to wake is the one other scripts reach.
    /// </summary>
    public static HUD Instance { get; private set; }

    // UI elements
    Text questTitle, questDesc, coinsText, livesText;
    Text dialogueName, dialogueText;
    Image healthFill;
    GameObject winPanel, losePanel, dialoguePanel;
    Button restartBtn;
    Text crosshair;

    /// <summary>
    /// Cached once in Awake; if GameManager.Instance was null then, no events are hooked and the
    /// polling in Update is skipped.
    /// </summary>
    GameManager gm;

    // ------------------------------------------------------------------ setup
    void Awake()
    {
        Instance = this;
        gm = GameManager.Instance;
        // The UI is built before subscribing because the updaters below write into the Text fields
        // it creates.
        BuildUI();

        if (gm)
        {
            gm.OnQuestChanged += UpdateQuest;
            gm.OnInventoryChanged += UpdateInventory;
            gm.OnPlayerDied += UpdateLives;
            gm.OnGameWon += ShowWin;
            gm.OnGameLost += ShowLose;
            // Run once by hand so the labels show the current state instead of staying empty until
            // the first event.
            UpdateQuest();
            UpdateInventory();
            UpdateLives();
        }
    }

    void OnDestroy()
    {
        // Unhooking keeps the manager's events from holding and calling into this destroyed HUD.
        if (gm)
        {
            gm.OnQuestChanged -= UpdateQuest;
            gm.OnInventoryChanged -= UpdateInventory;
            gm.OnPlayerDied -= UpdateLives;
            gm.OnGameWon -= ShowWin;
            gm.OnGameLost -= ShowLose;
        }
    }

    // ---------------------------------------------------------- font helper
    Font GetFont()
    {
        Font f = null;
        // Each lookup sits in its own try so a missing built-in name falls through to the next
        // candidate instead of ending the chain.
        try { f = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf"); } catch { }
        if (f == null)
        {
            try { f = Resources.GetBuiltinResource<Font>("Arial.ttf"); } catch { }
        }
        if (f == null)
        {
            try { f = Resources.GetBuiltinResource<Font>("Arial"); } catch { }
        }
        if (f == null)
        {
            // Last resort: ask the operating system for a font by name at size 16; the first that
            // loads is used, and null is returned if none do.
            string[] fallbacks = { "Arial", "DejaVu Sans", "Liberation Sans", "FreeSans", "sans-serif" };
            foreach (var name in fallbacks)
            {
                try
                {
                    f = Font.CreateDynamicFontFromOSFont(name, 16);
                    if (f != null) break;
                }
                catch { }
            }
        }
        return f;
    }

    void BuildUI()
    {
        // Canvas
        var canvasGO = new GameObject("HUD Canvas");
        canvasGO.transform.SetParent(transform, false);
        var canvas = canvasGO.AddComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        var scaler = canvasGO.AddComponent<CanvasScaler>();
        // Scaling against 1920x1080 lets the positions below act as reference pixels, e.g. coins
        // at (1890, 1010) stay 30 px from the right and 70 from the top on any screen.
        scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        scaler.referenceResolution = new Vector2(1920, 1080);
        // Needed for the restart button to receive pointer clicks.
        canvasGO.AddComponent<GraphicRaycaster>();

        GetFont();

        // Health bar
        var hpBG = MakePanel(canvasGO.transform, "HealthBG", new Vector3(30, 1010, 30), new Vector2(300, 34));
        hpBG.GetComponent<Image>().color = new Color(0, 0, 0, 0.5f);
        // The fill is parented into the background, so (5, 5) is an inset and its 290x24 full size
        // leaves a 5 px border inside the 300x34 frame.
        var hpFill = MakePanel(canvasGO.transform, "HealthBar", new Vector3(5, 5, 0), Vector2.zero);
        hpFill.transform.SetParent(hpBG.transform, false);
        healthFill = hpFill.GetComponent<Image>();
        healthFill.color = new Color(0.85f, 0.15f, 0.15f);
        var hpFillRT = hpFill.GetComponent<RectTransform>();
        hpFillRT.sizeDelta = new Vector2(290, 24);

        // Lives
        livesText = MakeText(canvasGO.transform, "Lives", new Vector3(30, 970, 30), 28, TextAnchor.UpperLeft);

        // Coins
        coinsText = MakeText(canvasGO.transform, "Coins", new Vector3(1890, 1010, 30), 30, TextAnchor.UpperRight);

        // Quest panel
        var qPanel = MakePanel(canvasGO.transform, "QuestBG", new Vector3(30, 90, 30), new Vector2(420, 110));
        qPanel.GetComponent<Image>().color = new Color(0, 0, 0, 0.45f);
        // The panel spans y 90 to 200; the upper-left texts hang down from 175 and 140 inside it.
        questTitle = MakeText(canvasGO.transform, "QuestTitle", new Vector3(50, 175, 30), 30, TextAnchor.UpperLeft);
        questTitle.color = new Color(1f, 0.85f, 0.4f);
        questDesc = MakeText(canvasGO.transform, "QuestDesc", new Vector3(50, 140, 30), 22, TextAnchor.UpperLeft);
        questDesc.supportRichText = true;

        // Dialogue panel (center bottom)
        dialoguePanel = new GameObject("Dialogue", typeof(RectTransform));
        dialoguePanel.transform.SetParent(canvasGO.transform, false);
        var dpRT = dialoguePanel.GetComponent<RectTransform>();
        // Anchored at the bottom centre, so children use centre-relative offsets: x -430 sits 20
        // px in from the 900-wide panel's left edge.
        dpRT.anchorMin = dpRT.anchorMax = new Vector2(0.5f, 0);
        dpRT.anchoredPosition = new Vector2(0, 130);
        dpRT.sizeDelta = new Vector2(900, 120);
        dialoguePanel.AddComponent<Image>().color = new Color(0.05f, 0.05f, 0.1f, 0.85f);
        dialogueName = MakeText(dialoguePanel.transform, "DName", new Vector3(-430, 30, 0), 26, TextAnchor.UpperLeft);
        dialogueName.color = new Color(0.5f, 0.85f, 1f);
        dialogueText = MakeText(dialoguePanel.transform, "DText", new Vector3(-430, -8, 0), 24, TextAnchor.UpperLeft);
        dialoguePanel.SetActive(false);

        // Win / Lose panels
        winPanel = MakeCenterPanel(canvasGO.transform, "WinPanel", "YOU WIN!", "The Lost Relic is yours.  [R] to restart");
        losePanel = MakeCenterPanel(canvasGO.transform, "LosePanel", "GAME OVER", "The village has fallen...  [R] to restart");
        winPanel.SetActive(false);
        losePanel.SetActive(false);

        // Win and lose share this one button; it stays hidden until ShowWin or ShowLose.
        restartBtn = MakeButton(canvasGO.transform, "RestartBtn", new Vector3(0, -140, 0), "Restart", () => { GameManager.Instance?.Restart(); });
        restartBtn.gameObject.SetActive(false);

        // Crosshair
        crosshair = MakeText(canvasGO.transform, "Crosshair", new Vector3(960, 540, 0), 34, TextAnchor.MiddleCenter);
        crosshair.text = "+";
        crosshair.color = new Color(1, 1, 1, 0.7f);

        // Controls hint
        var hint = MakeText(canvasGO.transform, "Hint", new Vector3(960, 40, 30), 20, TextAnchor.MiddleCenter);
        hint.color = new Color(1, 1, 1, 0.55f);
        hint.text = "WASD move  |  Mouse look  |  LMB attack  |  E talk / pick up  |  Shift sprint  |  R restart";
    }

    // ---------------------------------------------------------- element makers
    GameObject MakePanel(Transform parent, string name, Vector3 pos, Vector2 size)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        var rt = go.GetComponent<RectTransform>();
        // Placed by its bottom-left corner, from its parent's bottom-left.
        rt.anchorMin = rt.anchorMax = rt.pivot = Vector2.zero;
        rt.anchoredPosition = pos;
        rt.sizeDelta = size;
        go.AddComponent<Image>();
        return go;
    }

    Text MakeText(Transform parent, string name, Vector3 pos, int size, TextAnchor anchor)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        var rt = go.GetComponent<RectTransform>();
        // Texts on the canvas are placed from the screen's bottom-left, others from their parent's
        // centre. The pivot follows the alignment, so an upper-left text hangs from pos.
        if (parent.GetComponent<Canvas>()) rt.anchorMin = rt.anchorMax = Vector2.zero;
        // TextAnchor runs UpperLeft=0 to LowerRight=8 in rows of three, so the column gives pivot
        // x and the row pivot y: MiddleCenter (4) gives (0.5, 0.5), UpperRight (2) gives (1, 1).
        rt.pivot = new Vector2((int)anchor % 3 * 0.5f, 1f - (int)anchor / 3 * 0.5f);
        rt.anchoredPosition = pos;
        // Fixed 600x60 box; overflow is allowed below so longer or larger text spills past it
        // instead of wrapping or being cut.
        rt.sizeDelta = new Vector2(600, 60);
        var t = go.AddComponent<Text>();
        t.font = GetFont();
        t.fontSize = size;
        t.alignment = anchor;
        t.color = Color.white;
        t.horizontalOverflow = HorizontalWrapMode.Overflow;
        t.verticalOverflow = VerticalWrapMode.Overflow;
        return t;
    }

    GameObject MakeCenterPanel(Transform parent, string name, string title, string subtitle)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        var rt = go.GetComponent<RectTransform>();
        // Anchors and pivot keep their default centre, so the panel sits in the middle of the
        // canvas.
        rt.anchoredPosition = Vector3.zero;
        rt.sizeDelta = new Vector2(700, 220);
        go.AddComponent<Image>().color = new Color(0, 0, 0, 0.8f);
        var t1 = MakeText(go.transform, "Title", new Vector3(0, 40, 0), 54, TextAnchor.MiddleCenter);
        t1.text = title;
        t1.color = new Color(1f, 0.85f, 0.3f);
        var t2 = MakeText(go.transform, "Sub", new Vector3(0, -40, 0), 26, TextAnchor.MiddleCenter);
        t2.text = subtitle;
        return go;
    }

    Button MakeButton(Transform parent, string name, Vector3 pos, string label, Action onClick)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        var rt = go.GetComponent<RectTransform>();
        // Centre-anchored like the panels, so (0, -140) puts the button just below the win or lose
        // box.
        rt.anchoredPosition = pos;
        rt.sizeDelta = new Vector2(200, 60);
        go.AddComponent<Image>().color = new Color(0.2f, 0.4f, 0.8f);
        var btn = go.AddComponent<Button>();
        // Wrapped in a lambda because onClick takes a UnityAction, not a System.Action.
        btn.onClick.AddListener(() => { onClick(); });
        var lbl = MakeText(go.transform, "Label", Vector3.zero, 28, TextAnchor.MiddleCenter);
        lbl.text = label;
        return btn;
    }

    // ------------------------------------------------------------------ updates
    void Update()
    {
        // health bar
        if (gm && gm.player && healthFill)
        {
            // Looked up each frame, so a Health on the player or any of its parents is found
            // without caching.
            var hp = gm.player.GetComponentInParent<Health>();
            if (hp)
            {
                float frac = (float)hp.health / hp.maxHealth;
                // Width scales with the health fraction: 50 of 100 gives 0.5 and a 145 px bar; the
                // height stays 24.
                healthFill.GetComponent<RectTransform>().sizeDelta = new Vector2(290 * frac, 24);
            }
        }

        // restart key
        if (Input.GetKeyDown(KeyCode.R) && gm != null)
        {
            // R only restarts once the game is won or lost, matching the hint on those panels.
            if (gm.gameWon || gm.gameLost) gm.Restart();
        }
    }

    void UpdateQuest()
    {
        if (!gm) return;
        var q = gm.CurrentQuest;
        // A null quest is read as the quest line being finished.
        if (q != null)
        {
            questTitle.text = q.title;
            // Progress is appended as a count, e.g. "  (2/5)" after the description.
            questDesc.text = q.description + string.Format("  ({0}/{1})", q.currentCount, q.requiredCount);
        }
        else
        {
            questTitle.text = "Complete!";
            questDesc.text = "The relic is yours.";
        }
    }

    void UpdateInventory()
    {
        if (!gm) return;
        // Shows a check mark when the key is held, a dash otherwise.
        coinsText.text = string.Format("Coins: {0}   Key: {1}", gm.coins, gm.hasKey ? "✓" : "—");
    }

    void UpdateLives()
    {
        if (!gm) return;
        // Clamped because new string throws on a negative count; 3 lives gives three hearts, 0 or
        // fewer gives none.
        livesText.text = "Lives: " + new string('♥', Mathf.Max(0, gm.lives));
    }

    // -------------------------------------------------------------- dialogue
    public void ShowDialogue(string name, string text)
    {
        if (dialoguePanel == null) return;
        dialogueName.text = name;
        dialogueText.text = text;
        dialoguePanel.SetActive(true);
        // Cancels any pending hide timer so a new line gets its full four seconds; HideDialogue is
        // the only coroutine started here.
        StopAllCoroutines();
        StartCoroutine(HideDialogue());
    }

    System.Collections.IEnumerator HideDialogue()
    {
        yield return new WaitForSeconds(4f);
        if (dialoguePanel) dialoguePanel.SetActive(false);
    }

    void ShowWin()
    {
        // Nothing in this class hides the panel or button again after this.
        if (winPanel) winPanel.SetActive(true);
        if (restartBtn) restartBtn.gameObject.SetActive(true);
    }

    void ShowLose()
    {
        if (losePanel) losePanel.SetActive(true);
        if (restartBtn) restartBtn.gameObject.SetActive(true);
    }
}
