// Prints what the screen shows: the UI state and mode, the visible panels (and the developer
// tools) with their buttons and texts, and the table by slot with card codes (covered cards
// marked *, selected ones +, ones off their slot ~), the stock, the drawn pile, the discard
// pile, the hint arrows and a camera shake.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CardGameFramework;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds a plain-text picture of the running scene for the host to print after each command: Print
/// gives the full screen, Where gives one object's position, and FindCard and Clickables look up
/// cards and clickable UI. Everything is read from live objects on each call, so nothing is cached
/// between calls.
/// </summary>
public static class Printer
{
    /// <summary>
    /// Returns the first CardGamelogic that FindObjectOfType finds, or null when none is found, so
    /// every caller checks for null before reading the table.
    /// </summary>
    public static CardGamelogic ActiveLogic() { return UnityEngine.Object.FindObjectOfType<CardGamelogic>(); }

    /// <summary>
    /// The order is the table, then the stock, the drawn cards and the pile, with nulls dropped.
    /// Where takes the first card whose code matches, so if two cards share a code, a card on the
    /// table wins over a card in the stock.
    /// </summary>
    public static IEnumerable<CardBehaviour> AllCards(CardGamelogic logic)
    {
        return logic.CardsOnTable.Concat(logic.CardsOnDeck).Concat(logic.DrawnCards).Concat(logic.CardsOnPile).Where(c => c != null);
    }

    /// <summary>
    /// The value comes first, then the suit letter. The suit's number indexes "SHDC", so 0 gives S
    /// and 3 gives C. For example, value 12 with suit 1 gives "QH", and value 10 with suit 3 gives
    /// "10C". A behaviour with no Card gives "??".
    /// </summary>
    public static string Code(CardBehaviour card)
    {
        Card c = card.GetCard();
        if (c == null) return "??";
        int v = c.GetCardIntValue();
        string value = v == 1 ? "A" : v == 11 ? "J" : v == 12 ? "Q" : v == 13 ? "K" : v.ToString();
        return value + "SHDC"[(int)c.GetCardSuit()];
    }

    /// <summary>
    /// Only the table and the drawn cards are searched; the stock and the pile are not. The drawn
    /// list is reversed, so among drawn cards the last one drawn matches first, while any table
    /// card matches before all of them. The comparison ignores case, so "qh" finds "QH".
    /// </summary>
    public static CardBehaviour FindCard(CardGamelogic logic, string code)
    {
        return logic.CardsOnTable.Concat(logic.DrawnCards.AsEnumerable().Reverse())
            .FirstOrDefault(c => c != null && string.Equals(Code(c), code, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Canvas roots are the active objects in Engine.SceneObjects that carry a UIManager, a
    /// UIPromptController or a DebugUIAnimation, which takes in the developer tools as well as the
    /// UI canvases.
    /// </summary>
    static IEnumerable<Transform> Canvases()
    {
        return Engine.SceneObjects.Where(g => g.activeInHierarchy && (g.GetComponent<UIManager>() != null || g.GetComponent<UIPromptController>() != null || g.GetComponent<DebugUIAnimation>() != null)).Select(g => g.transform);
    }

    public static IEnumerable<GameObject> Clickables()
    {
        // GetComponentsInChildren includes the root itself. An object is left out when its nearest
        // CanvasGroup, which may be on the object itself, has blocksRaycasts off.
        return Canvases().SelectMany(c => c.gameObject.GetComponentsInChildren<Transform>()).Select(t => t.gameObject)
            .Where(g => g.activeInHierarchy && g.GetComponents<IPointerClickHandler>().Length > 0
                && (g.GetComponentInParent<CanvasGroup>() == null || g.GetComponentInParent<CanvasGroup>().blocksRaycasts));
    }

    public static string Print()
    {
        StringBuilder sb = new StringBuilder();
        // Before the game scene is built there is no UIManager, so only the scene number is
        // reported.
        if (UIManager.Instance == null)
        {
            sb.AppendLine("scene " + Engine.ActiveScene + ": splash");
            return sb.ToString().TrimEnd();
        }
        sb.AppendLine("state: " + UIManager.Instance.currentState + "  mode: " + GameModeManager.currentGameMode);
        TransitionScreenManager transition = UnityEngine.Object.FindObjectOfType<TransitionScreenManager>();
        // The transition line shows the name of the sprite currently on the transition image, and
        // appears only when that image has a sprite.
        if (transition != null && transition.GetComponent<Image>().sprite != null) sb.AppendLine("transition: " + transition.GetComponent<Image>().sprite.name);
        foreach (Transform canvas in Canvases())
        {
            UIManager manager = canvas.GetComponent<UIManager>();
            // A manager other than the main UIManager is listed only when its state is not NONE,
            // so idle secondary canvases add no line.
            if (manager != null && manager != UIManager.Instance && manager.currentState != UIState.NONE)
                sb.AppendLine(manager.GetType().Name + ": " + manager.currentState);
            // Only the direct children of each canvas count as panels; PrintPanel then walks
            // deeper through Collect.
            foreach (Transform panel in canvas.children())
                if (panel.gameObject.activeInHierarchy) PrintPanel(sb, panel);
        }
        CardGamelogic logic = ActiveLogic();
        if (logic != null) PrintTable(sb, logic);
        if (ParticleSystem.Played.Count > 0)
            sb.AppendLine("particles: " + string.Join(", ", ParticleSystem.Played.GroupBy(n => n.Replace("(Clone)", "")).Select(g => g.Key + (g.Count() > 1 ? " x" + g.Count() : ""))));
        // The list is cleared on every Print, including when it was empty, so each print lists
        // only the particles played since the previous one.
        ParticleSystem.Played.Clear();
        if (GameHost.CameraShook) sb.AppendLine("camera: shook" + (Camera.main.transform.position == GameHost.CameraRest ? ", back in place" : ", left off its place"));
        return sb.ToString().TrimEnd();
    }

    /// <summary>Where a card (with the sideways offsets of its face parts), the deck, drawn or
    /// pile holder or the hint arrows are on the screen, in pixels; or a UI object's scale and
    /// last animator state.</summary>
    public static string Where(string name)
    {
        CardGamelogic logic = ActiveLogic();
        // Three holder names are recognised: "deck", "drawn" and "pile", where "pile" means top
        // pile 0. Any other name falls through to the arrows, then to card codes, and finally to a
        // UI object.
        if (logic != null && name != null)
        {
            CardGameLayout layout = logic.cardGameLayout;
            Transform holder = name == "deck" ? layout.DeckHolder : name == "drawn" ? layout.DrawnCardHolder : name == "pile" ? layout.GetTopPileTransform(0) : null;
            if (holder != null) return name + ": " + Pixel(holder.position);
            // The "arrows" answer is returned even when no arrow is active; in that case it is
            // just "arrows: ".
            if (name == "arrows") return "arrows: " + string.Join(" ", logic.TutorialArrows.Where(a => a.activeInHierarchy).Select(a => Pixel(a.transform.position)));
            CardBehaviour card = AllCards(logic).FirstOrDefault(c => string.Equals(Code(c), name, StringComparison.OrdinalIgnoreCase));
            if (card != null)
                return Code(card) + ": " + Pixel(card.transform.position) + " parts " + string.Join(" ", card.GetComponentsInChildren<CardParallax>()
                    .Select(p => p.name + " " + p.transform.localPosition.x.ToString("0.0000", System.Globalization.CultureInfo.InvariantCulture)));
        }
        // UI lookup takes the first active object with exactly this name under any canvas root.
        // When there is none, the result is null.
        GameObject ui = Canvases().SelectMany(c => c.gameObject.GetComponentsInChildren<Transform>()).Select(t => t.gameObject).FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        if (ui == null) return null;
        Animator animator = ui.GetComponent<Animator>();
        return name + ": at " + Math.Round(ui.transform.position.x) + "," + Math.Round(ui.transform.position.y) + " scale " + ui.transform.localScale.x.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + (animator != null && animator.LastStateName != null ? " last " + animator.LastStateName : "");
    }

    static string Pixel(Vector3 world)
    {
        // The world point is projected through the main camera and each axis is rounded; depth is
        // dropped.
        Vector3 s = Camera.main.WorldToScreenPoint(world);
        return Math.Round(s.x) + "," + Math.Round(s.y);
    }

    /// <summary>
    /// Lets LINQ walk a Transform's direct children, since enumerating a Transform yields its
    /// children.
    /// </summary>
    static IEnumerable<Transform> children(this Transform t) { return t.Cast<Transform>(); }

    static void PrintPanel(StringBuilder sb, Transform panel)
    {
        Animator animator = panel.GetComponent<Animator>();
        string state = animator != null && animator.CurrentStateName != null ? " (" + animator.CurrentStateName + ")" : "";
        CanvasGroup group = panel.GetComponent<CanvasGroup>();
        // A panel whose own CanvasGroup does not block raycasts is skipped entirely, header
        // included.
        if (group != null && !group.blocksRaycasts) return;
        sb.AppendLine("[" + panel.name + "]" + state);
        List<string> buttons = new List<string>(), texts = new List<string>();
        Collect(panel, buttons, texts);
        if (buttons.Count > 0) sb.AppendLine("  buttons: " + string.Join(", ", buttons));
        foreach (string t in texts) sb.AppendLine("  " + t);
    }

    /// <summary>
    /// Walks the children depth-first; the panel itself is not collected. Only activeSelf is
    /// checked because every ancestor was already found active. A child can add both a button entry
    /// and text entries, and a skipped CanvasGroup hides its whole subtree.
    /// </summary>
    static void Collect(Transform t, List<string> buttons, List<string> texts)
    {
        foreach (Transform child in t.children())
        {
            if (!child.gameObject.activeSelf) continue;
            CanvasGroup group = child.GetComponent<CanvasGroup>();
            if (group != null && !group.blocksRaycasts) continue;
            Toggle toggle = child.GetComponent<Toggle>();
            Selectable selectable = child.GetComponent<Selectable>();
            // A Toggle shows its state as [on] or [off]. Another Selectable, or anything with a
            // click handler, counts as a button, and non-interactable Selectables are marked
            // "(disabled)".
            if (toggle != null) buttons.Add(child.name + (toggle.isOn ? " [on]" : " [off]"));
            else if (selectable != null || child.GetComponents<IPointerClickHandler>().Length > 0)
                buttons.Add(child.name + (selectable != null && !selectable.interactable ? " (disabled)" : ""));
            TextMeshProUGUI tmp = child.GetComponent<TextMeshProUGUI>();
            Text text = child.GetComponent<Text>();
            // TextMeshProUGUI text takes precedence over legacy Text; an empty or null text adds
            // nothing.
            string value = tmp != null ? tmp.text : text != null ? text.text : null;
            if (!string.IsNullOrEmpty(value)) texts.Add(child.name + ": " + value);
            Image image = child.GetComponent<Image>();
            // A downloaded image has no name: its size shows instead.
            if (image != null && image.sprite != null) texts.Add(child.name + ": image " + (image.sprite.texture != null ? image.sprite.texture.width + "x" + image.sprite.texture.height : image.sprite.name));
            MeshRenderer mesh = child.GetComponent<MeshRenderer>();
            if (mesh != null && mesh.material != null) texts.Add(child.name + ": material " + mesh.material.name);
            Collect(child, buttons, texts);
        }
    }

    static void PrintTable(StringBuilder sb, CardGamelogic logic)
    {
        // Klondike has its own table shape; every other logic is printed as a pyramid.
        if (logic is ClassicSolitaireLogic) { PrintKlondike(sb, (ClassicSolitaireLogic)logic); return; }
        sb.AppendLine("table:");
        List<CardBehaviour> table = logic.CardsOnTable.Where(c => c != null).OrderBy(c => c.CardSlot).ToList();
        // Row r, counting from 0, holds slots first through first+r, and first grows by the new
        // row number each pass. Tracing it: row 0 is slot 0, row 1 is slots 1–2, row 2 is slots
        // 3–5, and row 6 is slots 21–27.
        for (int row = 0, first = 0; row < 7; first += ++row)
        {
            int last = first + row;
            List<CardBehaviour> cards = table.Where(c => c.CardSlot >= first && c.CardSlot <= last).ToList();
            sb.AppendLine(string.Format("  row {0}: {1}", row + 1, string.Join(" ", cards.Select(c => Slot(c)))));
        }
        // Slots from 28 up are grouped in threes as columns: slots 28–30 form column 1 and 31–33
        // form column 2, up to eight columns. None are printed when no such slot exists.
        List<CardBehaviour> below = table.Where(c => c.CardSlot >= 28).ToList();
        for (int column = 0; column < 8 && below.Count > 0; column++)
        {
            List<CardBehaviour> cards = below.Where(c => (c.CardSlot - 28) / 3 == column).ToList();
            sb.AppendLine(string.Format("  column {0}: {1}", column + 1, string.Join(" ", cards.Select(c => Slot(c)))));
        }
        CardBehaviour top = logic.DrawnCards.LastOrDefault();
        sb.AppendLine(string.Format("stock: {0}  drawn: {1} ({2})  pile: {3}", logic.CardsOnDeck.Count,
            top == null ? "-" : Code(top), logic.DrawnCards.Count, logic.CardsOnPile.Count));
        // Each active arrow is named by whatever it is nearest to, through PointedAt.
        List<string> arrows = logic.TutorialArrows == null ? new List<string>() : logic.TutorialArrows.Where(a => a != null && a.activeInHierarchy).Select(a => PointedAt(logic, a.transform.position)).ToList();
        if (arrows.Count > 0) sb.AppendLine("arrows: " + string.Join(", ", arrows));
    }

    /// <summary>The Klondike table: seven columns top to bottom (face-down cards marked *), the
    /// top card of each foundation, the stock and the top drawn card.</summary>
    static void PrintKlondike(StringBuilder sb, ClassicSolitaireLogic logic)
    {
        sb.AppendLine("table:");
        List<CardBehaviour> table = logic.CardsOnTable.Where(c => c != null).OrderBy(c => c.CardSlot).ToList();
        for (int column = 0; column < 7; column++)
            sb.AppendLine(string.Format("  column {0}: {1}", column + 1, string.Join(" ", table.Where(c => c.CardSlot % 7 == column).Select(c => Slot(c)))));
        // Each foundation shows only its last card, or "-" when it is empty.
        sb.AppendLine("foundations: " + string.Join(" ", logic.Foundations.Select(f => f.CardsOnFoundation.Count == 0 ? "-" : Code(f.CardsOnFoundation.Last()))));
        CardBehaviour top = logic.DrawnCards.LastOrDefault();
        sb.AppendLine(string.Format("stock: {0}  drawn: {1} ({2})", logic.CardsOnDeck.Count, top == null ? "-" : Code(top), logic.DrawnCards.Count));
        List<string> arrows = logic.TutorialArrows.Where(a => a != null && a.activeInHierarchy).Select(a => PointedAt(logic, a.transform.position)).ToList();
        if (arrows.Count > 0) sb.AppendLine("arrows: " + string.Join(", ", arrows));
    }

    static string Slot(CardBehaviour c)
    {
        PyramidCardBehaviour p = c as PyramidCardBehaviour;
        // Only pyramid cards are checked for being off their slot, and only x and y are compared,
        // so a card lifted in depth while still over its slot is not marked.
        bool offSlot = p != null && (Vector2)c.transform.position != (Vector2)c.gameLogic.GetSlotPosition(c.CardSlot);
        // For example, "12:7H*+" is slot 12 holding a covered 7 of hearts whose glow is showing.
        return c.CardSlot + ":" + Code(c) + (c.numberOfBlockerCards > 0 ? "*" : "") + (p != null && p.GlowObject.activeSelf ? "+" : "") + (offSlot ? "~" : "");
    }

    /// <summary>The card or holder nearest to an arrow, which sits just below what it points at.</summary>
    static string PointedAt(CardGamelogic logic, Vector3 arrow)
    {
        // Candidates are the table cards by code, the deck, the drawn holder labelled with its top
        // card, and for Klondike each foundation as f1–f4 plus each empty king slot as c followed
        // by slot+1.
        List<KeyValuePair<string, Vector3>> places = logic.CardsOnTable.Where(c => c != null)
            .Select(c => new KeyValuePair<string, Vector3>(Code(c), c.transform.position)).ToList();
        places.Add(new KeyValuePair<string, Vector3>("deck", logic.cardGameLayout.DeckHolder.position));
        if (logic.DrawnCards.Count > 0) places.Add(new KeyValuePair<string, Vector3>("drawn " + Code(logic.DrawnCards.Last()), logic.cardGameLayout.DrawnCardHolder.position));
        ClassicSolitaireLogic klondike = logic as ClassicSolitaireLogic;
        if (klondike != null)
        {
            places.AddRange(klondike.Foundations.Select((f, i) => new KeyValuePair<string, Vector3>("f" + (i + 1), f.FoundationTransform.position)));
            places.AddRange(klondike.EmptySlotForKing.Select(s => new KeyValuePair<string, Vector3>("c" + (s + 1), logic.cardGameLayout.CardSlots[s])));
        }
        // Distance is measured in the x-y plane only. OrderBy is stable, so on a tie the earlier
        // candidate wins. The deck is always a candidate, so First never runs on an empty list.
        return places.OrderBy(p => Vector3.Distance(new Vector3(p.Value.x, p.Value.y, 0), new Vector3(arrow.x, arrow.y, 0))).First().Key;
    }
}
