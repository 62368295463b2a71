// Does the engine's part for the scripts in src/: builds scene 0 and scene 1 in code, as the editor would,
// and plays frames from lines typed on standard input, "KEYS [FRAMES]": "Space", "- 50", "Space+Alpha6 3".
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// Registers the scene builder, loads scene 0, then plays each line typed on standard input and
// prints one summary of the state that line leaves. Scenes.Build fills a scene with objects and
// sets the script fields an editor would, building the menu for index 0 and the level for any
// other index. Step parses keys and a frame count, runs Engine.Frame that many times, then reads
// the scene back through the static fields that Build last set. The builder must be assigned
// before LoadLevel, because LoadLevel calls it, and LoadLevel calls it again on every level load
// the scripts ask for.
Engine.sceneBuilder = Scenes.Build;
Engine.LoadLevel(0);
string line;
while ((line = Console.ReadLine()) != null)
{
    try
    {
        Console.WriteLine(Scenes.Step(line));
    }
    catch (Exception e) when (e is ArgumentException || e is FormatException)
    {
        Console.WriteLine("KEYS [FRAMES]: KEYS is - or Space, Alpha6, Alpha7 joined by +");
    }
}

public static class Scenes
{
    /// <summary>
    /// Build(0) sets only menu, so in the menu scene the level fields still point at objects of an
    /// earlier level; Step does not read them there.
    /// </summary>
    public static Menu menu;
    public static GameManager gameManager;
    public static CharacterBehaviour hero;
    public static Music music;
    public static GameObject princess, outro, canvas, mesh;

    public static void Build(int scene)
    {
        if (scene == 0)
        {
            menu = new GameObject("Menu").AddComponent<Menu>();
            menu.images.AddRange(new[] { "intro1", "intro2", "intro3" }.Select(Named<Sprite>));
            menu.background = new GameObject("Background");
            menu.background.AddComponent<Image>();
            menu.texta = new GameObject("Text").AddComponent<Text>();
            return;
        }

        gameManager = Tagged("GameManager", "GameManager").AddComponent<GameManager>();
        music = Tagged("Music", "Music").AddComponent<Music>();
        music.gameObject.AddComponent<AudioSource>();
        music.sadMusic = Named<AudioClip>("sad");
        music.happyMusic = Named<AudioClip>("happy");
        music.angryMusic = Named<AudioClip>("angry");
        music.victoryMusic = Named<AudioClip>("victory");

        var body = new GameObject("Hero");
        // A capsule of height 2 centred at y 1 puts the hero's bottom at y 0, exactly on the
        // ground's top (-0.5 + 0.5), so it rests there from the first physics step.
        body.transform.position = new Vector2(0, 1);
        body.AddComponent<CapsuleCollider2D>().size = new Vector2(1, 2);
        body.AddComponent<Rigidbody2D>();
        body.AddComponent<Animator>();
        hero = body.AddComponent<CharacterBehaviour>();
        hero.movementSpeed = 5;
        hero.jumpHeightAngry = 12;
        hero.jumpHeightHappy = 8;
        hero.jumpHeightSad = 6;
        hero.timeToMaxJump = 1;
        hero.minimumJumpVar = 0.2f;
        hero.featherEffectHappy = 0.1f;
        canvas = new GameObject("Canvas");
        hero.jumpIndicator = new GameObject("JumpIndicator");
        hero.jumpIndicator.AddComponent<Image>();
        hero.healthBar = new GameObject("HealthBar");
        hero.healthMeter = new GameObject("HealthMeter");
        hero.healthMeter.AddComponent<RectTransform>().localPosition = new Vector2(0, 8);

        // Solid ground centred at x 50 and 120 wide spans x -10 to 110, well past the princess at
        // 50.
        Box("Ground", 50, -0.5f, 120, 1, false);
        gameManager.characterBehaviour = hero;
        gameManager.minTime = 3;
        gameManager.maxTime = 6;
        gameManager.meter0 = Named<Sprite>("meter0");
        gameManager.meter1 = Named<Sprite>("meter1");
        gameManager.meter2 = Named<Sprite>("meter2");
        gameManager.meter3 = Named<Sprite>("meter3");
        // Each mood gets two tagged objects, sky and trees. Step lists a mood under art while any
        // active object carries its tag.
        foreach (string mood in new[] { "Angry", "Happy", "Sad" })
        {
            Tagged(mood + "Sky", mood);
            Tagged(mood + "Trees", mood);
        }

        // These trigger boxes sit on the ground line at x 30, 40 and 50. Their y ranges overlap
        // the hero's 0 to 2, so a hero passing them raises trigger messages.
        Box("DamageTile", 30, 0.5f, 1, 1, true).AddComponent<DamageTile>();
        Box("Flower", 40, 0.5f, 1, 1, true).AddComponent<FlowerBehaviour>().gameObject.tag = "Flower";
        princess = Box("Princess", 50, 1, 1, 2, true);
        princess.AddComponent<AudioSource>();
        var ending = princess.AddComponent<PrincessCollision>();
        ending.outrolike = outro = new GameObject("Outro");
        outro.SetActive(false);
        ending.canvas = canvas;

        new GameObject("RemoveMeshes").AddComponent<RemoveMeshes>();
        mesh = Tagged("Hidden", "DisableMesh");
        mesh.AddComponent<SpriteRenderer>();
        mesh.transform.position = new Vector2(20, 3);
    }

    /// <summary>
    /// For example, "Space+Alpha6 3" holds both keys for three frames, and "-" or a blank line
    /// holds none. A missing count means one frame; a count of zero or less plays no frame but
    /// still reports.
    /// </summary>
    public static string Step(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var keys = words.Length == 0 || words[0] == "-" ? new KeyCode[0] : words[0].Split('+').Select(k => Enum.Parse<KeyCode>(k, true)).ToArray();
        for (int i = words.Length > 1 ? int.Parse(words[1]) : 1; i > 0; i--)
            Engine.Frame(keys);
        if (Engine.scene == 0)
            return $"scene=0 t={Time.time:F2} background={menu.background.GetComponent<Image>().sprite?.name ?? "none"} shown={menu.imageCounter}/{menu.images.Count}";

        Vector2 at = hero.transform.position;
        var source = music.GetComponent<AudioSource>();
        // Gives the first of happy, sad and angry whose animator bool is true, or none.
        string anim = new[] { "happy", "sad", "angry" }.FirstOrDefault(hero.GetComponent<Animator>().GetBool) ?? "none";
        string art = string.Join("+", new[] { "Angry", "Happy", "Sad" }.Where(t => GameObject.FindGameObjectsWithTag(t).Length > 0));
        return $"scene=1 t={Time.time:F2} x={at.x:F2} y={at.y:F2} vy={hero.GetComponent<Rigidbody2D>().velocity.y:F2} grounded={hero.grounded}"
            + $" mood={hero.playerEmotion} anim={anim} art={art} health={hero.health} meter={hero.healthMeter.transform.localPosition.x:F1}"
            + $" jump={hero.jumpIndicator.GetComponent<Image>().sprite?.name} music={source.clip?.name} playing={source.isPlaying}"
            + $" flower={(GameObject.FindGameObjectWithTag("Flower") == null ? "gone" : "there")} outro={outro.activeSelf} canvas={canvas.activeSelf}"
            + $" mesh={mesh.GetComponent<SpriteRenderer>().color.a}";
    }

    /// <summary>
    /// Makes an asset object that carries only a name, which is all Step prints of sprites and
    /// clips.
    /// </summary>
    static T Named<T>(string name) where T : UnityEngine.Object, new() => new T { name = name };

    static GameObject Tagged(string name, string tag) => new GameObject(name) { tag = tag };

    static GameObject Box(string name, float x, float y, float width, float height, bool trigger)
    {
        var box = new GameObject(name);
        box.transform.position = new Vector2(x, y);
        var collider = box.AddComponent<BoxCollider2D>();
        collider.size = new Vector2(width, height);
        collider.isTrigger = trigger;
        return box;
    }
}
