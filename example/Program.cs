// The start: does the engine's part for the scripts in src/, on the stand-in in stubs/UnityEngine.
// It builds the scene and its assets from the real classes, sets their serialized fields as the
// editor would, wakes the scene, then runs frames of 1/60 s while it reads typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

static class Program
{
    /// <summary>
    /// Layer numbers: walls go on Ricochet, which the aim path's layer list marks as ricochetable,
    /// and bodies and shootable props go on Target.
    /// </summary>
    const int Ricochet = 8;
    const int Target = 9;

    /// <summary>
    /// Show names the aim line's colours by comparing its gradient to these two instances by
    /// reference, so each must stay one shared object.
    /// </summary>
    static readonly Gradient ricochetColors = new Gradient();
    static readonly Gradient targetColors = new Gradient();
    /// <summary>
    /// Levels, the bullet and the tip are built under this object and handed to the Chapter, the
    /// bullet pool and TipsManager as originals.
    /// </summary>
    static readonly GameObject assets = new GameObject("Assets");

    static Rotator rotator;
    static InputManager input;
    static GameObject menu;
    static GameObject continueButton;
    static GameObject retryButton;
    static Text menuText;
    /// <summary>
    /// Last level number given by GameManager's EventOnStartLevel; it stays 0 until that event
    /// first fires after Main subscribes.
    /// </summary>
    static int shownLevel;

    /// <summary>
    /// An optional first argument sets GameManager's debugCurrentLevel.
    /// </summary>
    static void Main(string[] args)
    {
        // Prefabs live under an inactive object, so they are never woken, updated or found.
        assets.SetActive(false);
        var scene = new GameObject("Scene");
        // Kept inactive while BuildScene runs, so no Awake runs while Add is still writing fields;
        // SetActive(true) then wakes everything with its fields in place.
        scene.SetActive(false);
        // With no argument -1 is passed; an argument that is not an integer makes int.Parse throw
        // before anything runs.
        BuildScene(scene.transform, args.Length > 0 ? int.Parse(args[0]) : -1);
        scene.SetActive(true);
        // Subscribed once the scene is active, so every behaviour in it has already had Awake.
        GameManager.Instance.EventOnStartLevel += level => shownLevel = level;

        Console.WriteLine("Commands: drag DX, tap, key R, key S, continue, retry, wait SECONDS");
        Frame();
        Show();
        // Reads until end of input, where ReadLine gives null and the program ends.
        for (string line; (line = Console.ReadLine()) != null;)
        {
            // Only a recognized command advances time and redraws. Run may already have run frames
            // of its own, and this Frame comes on top of them.
            if (Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)))
            {
                Frame();
                Show();
            }
            else
                Console.WriteLine($"not a command here: {line}");
        }
    }

    static bool Run(string[] words)
    {
        // Needs a starting value because the && chain can skip TryParse, which would leave it
        // unassigned for the compiler.
        float number = 0;
        bool single = words.Length == 1;
        // Exactly two words with a finite number: "wait 1.5" passes; "NaN", "Infinity" or 1e40
        // (too large, so it parses to infinity) fail IsFinite; "1,5" fails because parsing is
        // culture-invariant.
        bool withNumber = words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out number) && float.IsFinite(number);
        // An empty line gives null here, which matches no case.
        switch (words.FirstOrDefault())
        {
            case "drag" when withNumber:
                Pointer(number);
                return true;
            case "tap" when single:
                Pointer(null);
                return true;
            // The letter check keeps out input that Enum.TryParse would also accept, such as "5"
            // or "R,S"; case is ignored, so "key r" works.
            case "key" when words.Length == 2 && words[1].All(char.IsLetter) && Enum.TryParse(words[1], true, out KeyCode key):
                // The press gets this frame and another from Main after Run returns.
                Engine.Press(key);
                Frame();
                return true;
            // Accepted only while the button is active in the hierarchy, which also needs the menu
            // content above it to be shown.
            case "continue" when single && continueButton.activeInHierarchy:
                input.ContinueButtonHandler();
                Frame();
                return true;
            case "retry" when single && retryButton.activeInHierarchy:
                input.ResetButtonHandler();
                Frame();
                return true;
            case "wait" when withNumber && number >= 0:
                // Counting from 1 means that, with Main's frame after Run, a positive number gives
                // number × targetFrameRate frames rounded up: "wait 1" runs targetFrameRate − 1
                // here plus one, and "wait 0" runs only Main's frame.
                for (int i = 1; i < number * Application.targetFrameRate; i++)
                    Frame();
                return true;
        }
        return false;
    }

    /// <summary>
    /// Pointer down, one drag event when there is a move, and pointer up a frame later, through the
    /// Rotator's handlers as the event system calls them.
    /// </summary>
    static void Pointer(float? dx)
    {
        // A tap carries a zero delta; the same data object goes to every handler.
        var data = new PointerEventData { delta = new Vector2(dx ?? 0, 0) };
        ((IPointerDownHandler)rotator).OnPointerDown(data);
        if (dx.HasValue)
            ((IDragHandler)rotator).OnDrag(data);
        // One frame passes with the pointer held, so the Rotator sees it down for an update before
        // release; Main runs another frame after release.
        Frame();
        ((IPointerUpHandler)rotator).OnPointerUp(data);
    }

    static void Frame() => Engine.Frame(1f / Application.targetFrameRate);

    /// <summary>
    /// What the screen shows, a line for each part that shows anything.
    /// </summary>
    static void Show()
    {
        // Only a Level active in the hierarchy is found, so never one of the originals under
        // assets; with no active Level this line throws.
        Console.WriteLine($"[level {shownLevel}] {Object.FindObjectOfType<Level>().gameObject.name}");
        Line("humans", Object.FindObjectsOfType<Human>().Select(h =>
            $"{h.gameObject.name} {State(h)} {MathF.Round(h.transform.eulerAngles.y) % 360}°"));
        foreach (var path in Object.FindObjectsOfType<Path>())
        {
            var line = path.gameObject.GetComponent<LineRenderer>();
            var points = Enumerable.Range(0, line.positionCount).Select(i => line.GetPosition(i).ToString());
            var end = path.Target ? Helper.TryGet<Shotable>(path.Target.gameObject).gameObject.name : "nothing";
            // Any other gradient, null included, is reported as ricochet colours.
            var colors = line.colorGradient == targetColors ? "target colours" : "ricochet colours";
            Console.WriteLine($"  aim: {string.Join(" > ", points)} on {end}, {colors}");
        }
        Line("bullets", Object.FindObjectsOfType<Bullet>().Select(b => b.transform.position.ToString()));
        Line("effects", Object.FindObjectsOfType<ParticleSystem>().Where(p => p.isPlaying).Select(p => p.gameObject.name));
        // Non-human Shotables and GameColliders together, Distinct so an object carrying both is
        // listed once; each property pattern is false when its component is absent.
        Line("props", Object.FindObjectsOfType<Shotable>().Where(s => !(s is Human)).Select(s => s.gameObject)
            .Concat(Object.FindObjectsOfType<GameCollider>().Select(g => g.gameObject)).Distinct().Select(g => g.name
                + (g.GetComponent<Rigidbody>() is { isKinematic: false } ? " falling" : "")
                + (g.GetComponent<Shotable>() is { enabled: false } ? " spent" : "")));
        if (menu.activeInHierarchy)
            Console.WriteLine($"  menu: {menuText.text} [{(continueButton.activeSelf ? "Continue" : "Retry")}]");
        Line("tip", Object.FindObjectsOfType<Tip>().Select(t => t.gameObject.GetComponent<Text>().text));
    }

    /// <summary>
    /// Down while its ragdoll is physical, frozen once the ragdoll stops.
    /// </summary>
    static string State(Human human)
    {
        // An enabled Animator means standing, before the ragdoll is checked.
        if (human.gameObject.GetComponent<Animator>().enabled)
            return "standing";
        return human.gameObject.GetComponent<Ragdoll>().Active ? "down" : "frozen";
    }

    static void Line(string label, IEnumerable<string> items)
    {
        // Sections with nothing to show print no line; the sequence is enumerated twice, by Any
        // and again by Join.
        if (items.Any())
            Console.WriteLine($"  {label}: {string.Join(", ", items)}");
    }

    static void BuildScene(Transform scene, int debugCurrentLevel)
    {
        var chapter = Set(new Chapter(), "levels", new[] { LevelOne(), LevelTwo(), LevelThree() });
        Add<GameManager>(Make("game", scene, Vector3.zero), "chapter", chapter, "debugCurrentLevel", debugCurrentLevel);
        rotator = Add<Rotator>(Make("rotator", scene, Vector3.zero), "sensivity", 5f, "tapLimit", 15f);
        // The same Rotator is given as both rotator and activeInput.
        input = Add<InputManager>(Make("input", scene, Vector3.zero), "rotator", rotator, "activeInput", rotator, "canShot", true);

        var bullet = Make("bullet", assets.transform, Vector3.zero);
        // Arguments run before Add, so the TrailRenderer is on the bullet before the Bullet
        // component that holds it; that original becomes the pool's prefab.
        var pool = Set(new BulletsManager.BulletPool(), "prefab", Add<Bullet>(bullet, "trail", bullet.AddComponent<TrailRenderer>()));
        Add<BulletsManager>(Make("bullets", scene, Vector3.zero), "pool", pool);

        var finalMenu = Make("final menu", scene, Vector3.zero);
        menu = Make("content", finalMenu.transform, Vector3.zero);
        // Hidden at the start; continue and retry are accepted only once it shows.
        menu.SetActive(false);
        menuText = menu.AddComponent<Text>();
        continueButton = Make("continue", menu.transform, Vector3.zero);
        retryButton = Make("retry", menu.transform, Vector3.zero);
        Add<FinalMenu>(finalMenu, "levelResultTxt", menuText, "content", menu, "animation", finalMenu.AddComponent<Animation>(),
            "continueBtn", continueButton, "resetBtn", retryButton);

        var tip = Make("tip", assets.transform, Vector3.zero);
        Add<Text>(tip, "text", "Drag to turn, tap to shoot");
        Add<TipsManager>(Make("tips", scene, Vector3.zero), "tips", new[] { Add<Tip>(tip, "level", 1) });

        // Centred at y -0.5 with height 1, so the top face is at y 0, where people stand; layer 0
        // is neither Ricochet nor Target.
        Box("ground", scene, new Vector3(0, -0.5f, 0), new Vector3(100, 1, 100), 0);
    }

    /// <summary>
    /// Enemy A straight ahead; enemy B behind a pillar, reached at 25° off the side wall; a shot at
    /// the wall behind the player comes back into the player.
    /// </summary>
    static Level LevelOne()
    {
        var level = Make("Level 1", assets.transform, Vector3.zero);
        var player = Player(level.transform);
        var a = Person<Human>("enemy A", level.transform, Ahead(6, 0));
        var b = Person<Human>("enemy B", level.transform, new Vector3(0, 0, 8 / MathF.Tan(25 * MathF.PI / 180)));
        Box("pillar", level.transform, new Vector3(0, 1.5f, 9.5f), new Vector3(2, 3, 1), Ricochet);
        Box("side wall", level.transform, new Vector3(4.5f, 1.5f, 5), new Vector3(1, 3, 30), Ricochet);
        // Its front face is at z -4; a shot straight back meets it head-on and the reflection runs
        // back along the same line into the player's body.
        Box("back wall", level.transform, new Vector3(0, 1.5f, -4.5f), new Vector3(10, 3, 1), Ricochet);
        return Add<Level>(level, "enemys", new List<Human> { a, b }, "players", new List<Human> { player });
    }

    /// <summary>
    /// A barrel straight ahead with enemy C beside it; a hydrant at -30° with enemy D in its spray.
    /// </summary>
    static Level LevelTwo()
    {
        var level = Make("Level 2", assets.transform, Vector3.zero);
        var player = Player(level.transform);
        var c = Person<Human>("enemy C", level.transform, Ahead(8, 0) + new Vector3(1.5f, 0, 0.5f));
        var d = Person<Human>("enemy D", level.transform, Ahead(8, -30) + new Vector3(-2, 0, 0));

        var barrel = Box("barrel", level.transform, Ahead(8, 0) + new Vector3(0, 1, 0), new Vector3(1, 2, 1), Target);
        Add<Rigidbody>(barrel, "isKinematic", true);
        var explosion = Make("explosion", barrel.transform, Vector3.zero);
        var particles = new ParticleTransform { particles = explosion.AddComponent<ParticleSystem>(), transform = explosion.transform };
        // The mask holds only the Target bit, 1 << 9 = 512.
        Add<Barrel>(barrel, "expolosionParticles", particles, "mask", 1 << Target);

        var hydrant = Box("hydrant", level.transform, Ahead(8, -30) + new Vector3(0, 0.75f, 0), new Vector3(0.6f, 1.5f, 0.6f), Target);
        // The hydrant has no rotation, so the jet spans x from about -6.7 to -4.3 and covers enemy
        // D at x ≈ -6; it starts inactive.
        var jet = Box("water jet", hydrant.transform, new Vector3(-1.5f, 0.25f, 0), new Vector3(2.4f, 1, 1), 0);
        jet.GetComponent<BoxCollider>().isTrigger = true;
        jet.SetActive(false);
        // Looping, so the water stays playing until stopped.
        var water = Add<ParticleSystem>(Make("water", hydrant.transform, Vector3.zero), "loop", true);
        Add<Hydrant>(hydrant, "colliders", new[] { Add<AnimableCollider>(jet, "animation", jet.AddComponent<Animation>()) },
            "particles", new[] { water });
        return Add<Level>(level, "enemys", new List<Human> { c, d }, "players", new List<Human> { player });
    }

    /// <summary>
    /// Enemy E ahead holds a crate over enemy F at 20°; a lamp at -25° hangs over enemy G. F and G
    /// lie under the aim line.
    /// </summary>
    static Level LevelThree()
    {
        var level = Make("Level 3", assets.transform, Vector3.zero);
        var player = Player(level.transform);
        var e = Person<Human>("enemy E", level.transform, Ahead(6, 0));
        // Low bodies (centre 0.4, radius 0.35) top out at y 0.75, below the weapon height of 1.
        var f = Person<Human>("enemy F", level.transform, Ahead(8, 20), true);
        var g = Person<Human>("enemy G", level.transform, Ahead(7, -25), true);

        // Bottom at y 2 above enemy F, held still by a kinematic body.
        var crate = Box("crate", level.transform, Ahead(8, 20) + new Vector3(0, 2.5f, 0), Vector3.one, 0);
        var crateBody = Add<Rigidbody>(crate, "isKinematic", true);
        Add<GameCollider>(crate, "rbody", crateBody, "deactivateOnGroundCollision", true);
        var drop = Set<object>(new ObjectDropper.DropObject(), "rbody", crateBody, "force", new Vector3(0, 2, 0));
        Add<ObjectDropper>(e.gameObject, "objects", new[] { (ObjectDropper.DropObject)drop }, "human", e);

        // The lamp spans y 0.9 to 1.7, so a level shot at weapon height 1 hits it, while G below
        // tops out at 0.75.
        var lamp = Box("lamp", level.transform, Ahead(7, -25) + new Vector3(0, 1.3f, 0), new Vector3(0.8f, 0.8f, 0.8f), Target);
        var lampBody = Add<Rigidbody>(lamp, "isKinematic", true);
        Add<ShotableRagdoll>(lamp, "ragdoll", Add<Ragdoll>(lamp, "parts", new[] { lampBody }), "changedLayerOnShot", true);
        Add<GameCollider>(lamp, "rbody", lampBody);
        return Add<Level>(level, "enemys", new List<Human> { e, f, g }, "players", new List<Human> { player });
    }

    /// <summary>
    /// The player at the centre, facing +z, with a weapon at the height of its body's centre.
    /// </summary>
    static WeaponHuman Player(Transform level)
    {
        var player = Person<WeaponHuman>("player", level, Vector3.zero);
        // At y 1, the centre of a standing body, so a level shot passes through standing bodies.
        var weapon = Make("weapon", player.transform, new Vector3(0, 1, 0));
        var aim = Make("aim", weapon.transform, Vector3.zero);
        var layers = new[]
        {
            new Path.LayerGradient { layer = Ricochet, gradient = ricochetColors, isRecochetable = true },
            new Path.LayerGradient { layer = Target, gradient = targetColors },
        };
        var path = Add<Path>(aim, "lineRenderer", aim.AddComponent<LineRenderer>(), "layers", layers);
        var flash = Make("muzzle flash", weapon.transform, Vector3.zero).AddComponent<ParticleSystem>();
        var body = Add<Rigidbody>(weapon, "isKinematic", true);
        // WeaponHuman's weapons field is set after Person has already added the component and
        // filled its other fields.
        return Set(player, "weapons", new[] { Add<Weapon>(weapon, "path", path, "onShot", flash, "rbody", body, "bulletSpeed", 20f) });
    }

    /// <summary>
    /// A human whose body is a sphere on the target layer, on a kinematic body under a Ragdoll; a
    /// low body lies under the aim line.
    /// </summary>
    static T Person<T>(string name, Transform level, Vector3 position, bool low = false) where T : Human, new()
    {
        var human = Make(name, level, position);
        var body = Make("body", human.transform, new Vector3(0, low ? 0.4f : 1, 0), Target);
        Add<SphereCollider>(body, "radius", low ? 0.35f : 0.5f);
        var ragdoll = Add<Ragdoll>(human, "parts", new[] { Add<Rigidbody>(body, "isKinematic", true) });
        return Add<T>(human, "ragdoll", ragdoll, "animator", human.AddComponent<Animator>());
    }

    /// <summary>
    /// Turns forward about y; positive degrees turn right, so Ahead(8, 20) ≈ (2.74, 0, 7.52) and
    /// Ahead(8, -30) ≈ (-4, 0, 6.93).
    /// </summary>
    static Vector3 Ahead(float distance, float degrees) => Quaternion.Euler(new Vector3(0, degrees, 0)) * new Vector3(0, 0, distance);

    static GameObject Box(string name, Transform parent, Vector3 position, Vector3 size, int layer)
    {
        var box = Make(name, parent, position, layer);
        Add<BoxCollider>(box, "size", size);
        return box;
    }

    static GameObject Make(string name, Transform parent, Vector3 position, int layer = 0)
    {
        var gameObject = new GameObject(name) { layer = layer };
        // The parent setter keeps the world position, so the local position is written afterwards
        // to place the object relative to its parent.
        gameObject.transform.parent = parent;
        gameObject.transform.localPosition = position;
        return gameObject;
    }

    static T Add<T>(GameObject gameObject, params object[] fields) where T : Component, new()
    {
        // AddComponent runs Awake at once when the object is active in the hierarchy, before Set
        // writes any field; hence everything is built under inactive roots.
        return Set(gameObject.AddComponent<T>(), fields);
    }

    /// <summary>
    /// Sets fields by name, as the inspector does, looking in base classes too.
    /// </summary>
    static T Set<T>(T target, params object[] fields)
    {
        // Arguments come in name-then-value pairs; an odd count throws when the last name has no
        // value.
        for (int i = 0; i < fields.Length; i += 2)
        {
            FieldInfo field = null;
            // Walks up base classes until a field of that name turns up; a name no class declares
            // runs the walk to a null type and throws.
            for (var type = target.GetType(); field == null; type = type.BaseType)
                field = type.GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // A value of the wrong type makes SetValue throw; for a struct passed as its own type,
            // each write goes to a boxed copy and is lost.
            field.SetValue(target, fields[i + 1]);
        }
        return target;
    }
}
