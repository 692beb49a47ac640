using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Gameplay.Player;
using Lean.Touch;
using UI.Skins;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Does Unity's and the phone's part: loads a scene, then turns typed commands into frames, touches,
/// collisions and button taps.
/// </summary>
public static class Host
{
    /// <summary>The speed of the ball when it meets the ground, in units a second.</summary>
    const float LandingSpeed = 10;

    public static void Start(int scene = 0, string cohort = null)
    {
        Engine.Reset();
        VoodooSauce.Cohort = cohort;
        Engine.AddScene("Preload", Scenes.Preload);
        Engine.AddScene("Game", Scenes.Game);
        SceneManager.LoadScene(scene);
        Engine.Frame();
    }

    public static void Do(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float a = 0, b = 0;
        bool Numbers(int count) => words.Length == count + 1
            && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out a)
            && (count == 1 || float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out b));

        if (words.Length == 0) return;
        if (words[0] == "wait" && Numbers(1))
            for (var i = 0; i < Math.Round(a / Engine.FrameTime); i++) Engine.Frame();
        else if (words[0] == "touch" && (words.Length == 1 || words.Length == 2 && words[1] == "ui"))
            LeanTouch.Press(words.Length == 2);
        else if (line.Trim() == "release")
            LeanTouch.Release();
        else if (words[0] == "land" && Numbers(2))
            Land(a, b);
        else if (words[0] == "click" && words.Length == 2 && Scenes.Buttons.ContainsKey(words[1]))
            Click(words[1]);
        else if (words[0] == "item" && Numbers(1))
            Item((int) a);
        else if (words[0] == "drag" && Numbers(2))
            Drag(a, b);
        else if (line.Trim() == "show")
            Console.Write(Show());
        else
            Console.WriteLine("Unknown or malformed command: " + line);
    }

    /// <summary>
    /// A collision on flat ground: the ball comes in at the angle (degrees) and leaves along the ground
    /// having lost the given share of its speed.
    /// </summary>
    static void Land(float angle, float speedLoss)
    {
        var body = Object.FindObjectOfType<PlayerController>()?.GetComponent<Rigidbody2D>();
        if (body == null || !body.simulated)
        {
            Console.WriteLine("The ball is not in play.");
            return;
        }
        var radians = angle * Math.PI / 180;
        body.velocity = new Vector2(LandingSpeed * (1 - speedLoss), 0);
        body.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(
            new Vector2((float) (LandingSpeed * Math.Cos(radians)), (float) (LandingSpeed * Math.Sin(radians))), new Vector2(0, 1)));
    }

    static void Click(string command)
    {
        var (_, call) = Scenes.Buttons[command].FirstOrDefault(b => b.button != null && b.button.gameObject.activeInHierarchy && b.button.interactable);
        if (call == null) Console.WriteLine("No " + command + " button can be tapped.");
        else call();
    }

    static void Item(int index)
    {
        var items = Object.FindObjectOfType<SkinSelector>()?.gameObject.GetComponentsInChildren<SkinSelectorItemRenderer>();
        if (items == null || index < 0 || index >= items.Length) Console.WriteLine("No skin item " + index + ".");
        else items[index].OnButtonTriggered();
    }

    static void Drag(float deltaX, float velocityX)
    {
        var selector = Object.FindObjectOfType<SkinSelector>();
        if (selector == null)
        {
            Console.WriteLine("The skin selector is not on screen.");
            return;
        }
        var scrollRect = selector.GetComponent<ScrollRect>();
        selector.OnBeginDrag(new PointerEventData());
        scrollRect.content.localPosition += new Vector3(deltaX, 0);
        scrollRect.velocity = new Vector2(velocityX, 0);
        selector.OnEndDrag(new PointerEventData());
    }

    /// <summary>The screen as text: each active object with its position and what it shows.</summary>
    public static string Show()
    {
        var text = new StringBuilder();
        foreach (var gameObject in Engine.Objects.Where(g => !g.name.StartsWith("[")))
        {
            var position = gameObject.transform.position;
            text.Append(FormattableString.Invariant($"{gameObject.name} ({position.x:0.##}, {position.y:0.##})"));
            foreach (var component in gameObject.GetComponents<Component>())
                text.Append(component switch
                {
                    Text t => FormattableString.Invariant($" text=\"{t.text.Replace("\n", "\\n")}\" alpha={t.color.a:0.##}") + (t.enabled ? "" : " hidden"),
                    Graphic g => FormattableString.Invariant($" alpha={g.color.a:0.##}"),
                    SpriteRenderer s => FormattableString.Invariant($" alpha={s.color.a:0.##}"),
                    CanvasGroup c => FormattableString.Invariant($" group alpha={c.alpha:0.##}"),
                    Slider s => FormattableString.Invariant($" value={s.value:0.##}"),
                    Button button => button.interactable ? " button" : " button (not interactable)",
                    Animator animator when animator.lastTrigger != null => " trigger=" + animator.lastTrigger,
                    Camera camera => FormattableString.Invariant($" size={camera.orthographicSize:0.##}"),
                    _ => ""
                });
            text.AppendLine();
        }
        return text.ToString();
    }
}
