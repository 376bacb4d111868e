// The host: plays Unity's part. It loads MainScene with GameLauncher, builds each scene's roots as
// Unity would load them, and runs frames on the commands read one a line from standard input.
using System;
using Object = UnityEngine.Object;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    /// <summary>The card's layer, the one the brush's mask hits.</summary>
    public const int CardLayer = 8;
    /// <summary>
    /// Set only by Quit; once true, Main stops reading input and a running frames command stops
    /// short of its count.
    /// </summary>
    public static bool quit;

    public static void Main()
    {
        Start();
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            Run(line);
        }
    }

    /// <summary>
    /// Engine.Reset comes first so every call starts a fresh session; each handler is removed
    /// before being added, because Reset leaves these events alone, so repeated calls still leave
    /// one subscription.
    /// </summary>
    public static void Start()
    {
        Engine.Reset();
        quit = false;
        SceneManager.sceneLoaded -= BuildRoots;
        SceneManager.sceneLoaded += BuildRoots;
        Application.quitting -= Quit;
        Application.quitting += Quit;
        SceneManager.LoadScene("MainScene");
        new GameObject("GameLauncher").AddComponent<GameLauncher>();
    }

    static void Quit()
    {
        quit = true;
        Console.WriteLine("Application.Quit");
    }

    /// <summary>
    /// Runs for every loaded scene, MainScene included: each gets a camera tagged MainCamera, which
    /// Camera.main finds, 1000 units up; only GameScene also gets the card.
    /// </summary>
    static void BuildRoots(Scene scene, LoadSceneMode mode)
    {
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.transform.position = new Vector3(0, 1000, 0);
        camera.AddComponent<Camera>();
        if (scene.name == "GameScene")
        {
            var card = new GameObject("Card") { tag = "Drawer", layer = CardLayer };
            card.transform.position = new Vector3(0, -200, 0);
            // 3840 by 2160 on X and Z is ten world units per cell of ScratchyCardEffect's default
            // 384 by 216 mask, so its 60-unit brush becomes (int)(60 / 3840 * 384) = 6 cells of
            // radius.
            card.AddComponent<BoxCollider>().size = new Vector3(3840, 1, 2160);
            card.AddComponent<MeshRenderer>();
            // ScratchyCardEffect's Awake looks up the Collider and the Renderer's material, so
            // both are added before it.
            card.AddComponent<ScratchyCardEffect>();
        }
    }

    public static void Run(string line)
    {
        // Empty words are dropped, so a blank line yields no words, FirstOrDefault gives null, and
        // the null case ignores it.
        var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // With the invariant culture, "12.5" parses the same on any machine locale.
        float F(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
        switch (w.FirstOrDefault())
        {
            case "frames":
                // The loop also ends once quit turns true, so the frame that raises
                // Application.quitting is the last one run.
                for (int i = 0; i < int.Parse(w[1]) && !quit; i++) Engine.Frame();
                break;
            case "key":
                // w[1] must be a KeyCode member name; any third word other than "down" releases
                // the key.
                Input.SetKey(Enum.Parse<KeyCode>(w[1]), w[2] == "down");
                break;
            case "mouse":
                Input.mousePosition = new Vector3(F(1), F(2), 0);
                break;
            case "button":
                Input.SetMouseButton(0, w[1] == "down");
                break;
            case "click":
                // Only the first interactable button with that name is clicked, and its onClick is
                // invoked directly, with no pointer events.
                var button = Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == w[1] && b.interactable);
                if (button == null) Console.WriteLine($"no active button {w[1]}");
                else button.onClick.Invoke();
                break;
            case "hover":
                // Every matching handler gets its own fresh PointerEventData; when no name
                // matches, nothing is printed.
                foreach (var h in Object.FindObjectsOfType<IPointerEnterHandler>().Where(h => ((Component)h).name == w[1]))
                    h.OnPointerEnter(new PointerEventData());
                break;
            case "leave":
                foreach (var h in Object.FindObjectsOfType<IPointerExitHandler>().Where(h => ((Component)h).name == w[1]))
                    h.OnPointerExit(new PointerEventData());
                break;
            case "show":
                Console.Write(Show());
                break;
            case null:
                break;
            default:
                Console.WriteLine($"unknown command: {line}");
                break;
        }
    }

    /// <summary>What a player would see and hear: the active objects, their positions, texts and
    /// sprites, and the clips playing.</summary>
    public static string Show()
    {
        var text = "";
        // Depth-first: an inactive object, or one holding an AudioSource, is skipped together with
        // all its children; sound goes on the playing line instead.
        void Add(Transform t, string indent)
        {
            var go = t.gameObject;
            if (!go.activeInHierarchy || go.GetComponent<AudioSource>() != null) return;
            var line = indent + go.name;
            if (go.GetComponent<Collider>() != null || go.GetComponent<Renderer>() != null) line += " at " + t.position;
            line += string.Concat(go.GetComponents<Text>().Select(x => $" \"{x.text}\""));
            line += string.Concat(go.GetComponents<TextMeshProUGUI>().Select(x => $" \"{x.text}\""));
            line += string.Concat(go.GetComponents<Image>().Where(x => x.sprite != null).Select(x => $" [{x.sprite.name}]"));
            foreach (var r in go.GetComponents<SpriteRenderer>())
                line += (r.sprite != null ? $" [{r.sprite.name}]" : "") + (r.color.g < 1 ? $" tint {r.color}" : "");
            foreach (var p in go.GetComponents<PlayerController>())
                line += (p.isLeft ? " facing left" : " facing right") + (p.GetComponent<Animator>().GetBool("isMove") ? ", moving" : "");
            var mask = go.GetComponent<Renderer>()?.material.GetTexture("_MaskTex");
            if (mask != null)
            {
                // Counts fully transparent mask cells; one 6-cell brush dab away from the edges
                // clears 113 of 384 × 216 = 82944 cells, printed as 0.14%.
                int cleared = 0;
                for (int y = 0; y < mask.height; y++)
                    for (int x = 0; x < mask.width; x++)
                        if (mask.GetPixel(x, y).a == 0) cleared++;
                line += $" scratched {100.0 * cleared / (mask.width * mask.height):0.##}%";
            }
            text += line + "\n";
            for (int i = 0; i < t.childCount; i++) Add(t.GetChild(i), indent + "  ");
        }
        foreach (var root in Object.FindObjectsOfType<Transform>().Where(t => t.parent == null)) Add(root, "");
        // A source at volume 0 counts as silent; the volume is printed only when it is below 1.
        var playing = Object.FindObjectsOfType<AudioSource>().Where(a => a.isPlaying && a.volume > 0)
            .Select(a => a.clip.name + (a.loop ? " (loop)" : "") + (a.volume < 1 ? $" at volume {a.volume:0.##}" : ""));
        return text + "playing: " + string.Join(", ", playing) + "\n";
    }
}
