// Plays the engine's part for the game's scripts: builds the scene in code, as Unity's scene file would, and runs
// frames at 60 a second from commands typed one a line (see README.md). Art is blank placeholders.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// One frame of game time at 60 frames a second; the wait command multiplies seconds by 60 on
    /// its own, so the two must change together.
    /// </summary>
    const float FrameTime = 1f / 60;

    public static void Main(string[] args)
    {
        PlayerMovement player = Build(args.Length > 0 ? args[0] : ".");
        // One frame runs before the first screen line, so every active behaviour's Start has run;
        // GameManager.Start writes the seed and high score texts that this line shows.
        Engine.Frame(FrameTime);
        Console.WriteLine(Screen(player));
        string line;
        while((line = Console.ReadLine()) != null){
            try{
                Run(player, line);
            }
            catch(Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is OverflowException){
                Console.WriteLine("Can't read \"" + line + "\": " + e.Message);
                continue;
            }
            Console.WriteLine(Screen(player));
        }
    }

    public static PlayerMovement Build(string saveFolder)
    {
        // Empties the scene, coroutines, keys and clock, so a second Build, as the tests do for a
        // later launch, starts fresh; only the save folder carries over.
        Engine.Clear();
        // Must come before GameManager is added: AddComponent calls Awake at once, and
        // GameManager.Awake reads its save file from this folder.
        Application.persistentDataPath = saveFolder;

        GameObject manager = new GameObject("GameManager");
        GameManager gameManager = manager.AddComponent<GameManager>();
        // Filled after Awake has run; GameManager first reads them in Start, at the first frame.
        gameManager.theme = manager.AddComponent<AudioSource>();
        gameManager.birdsBackground = manager.AddComponent<AudioSource>();
        gameManager.seedText = new GameObject("SeedText").AddComponent<Text>();
        gameManager.highScoreText = new GameObject("HighScoreText").AddComponent<Text>();

        GameObject flower = new GameObject("Player");
        flower.AddComponent<Renderer>();
        Rigidbody body = flower.AddComponent<Rigidbody>();
        // The flower and its stem pieces start kinematic and without gravity; the game over test
        // expects both switched once the flower falls.
        body.useGravity = false;
        body.isKinematic = true;
        PlayerMovement player = flower.AddComponent<PlayerMovement>();
        // The steering test expects x to stop at this left bound, -3.
        player.leftBounds = Place(new GameObject("LeftBounds"), -3, 0).transform;
        player.rightBounds = Place(new GameObject("RightBounds"), 3, 0).transform;
        player.mainCamera = Place(new GameObject("Main Camera"), 0, 5);
        player.straightStem = new Mesh { bounds = new Bounds { size = new Vector3(1, 1, 1) } };
        player.curvedStem = new Mesh { bounds = player.straightStem.bounds };
        player.curvedStemReversed = new Mesh { bounds = player.straightStem.bounds };
        player.stem = Piece("Stem", player.straightStem);
        player.sunflowerTextures = Enumerable.Range(0, 3).Select(i => new Texture()).ToArray();
        player.birdTextures = Enumerable.Range(0, 7).Select(i => new Texture()).ToArray();
        player.text = new GameObject("ScoreText").AddComponent<Text>();
        player.text.text = "0";
        player.secondWindCostText = new GameObject("SecondWindCostText").AddComponent<Text>();
        player.startButton = new GameObject("StartButton");
        player.controlsPanel = new GameObject("Controls");
        player.secondWindPanel = new GameObject("SecondWindPanel");
        player.secondWindYesButton = Child(new GameObject("SecondWindYesButton"), player.secondWindPanel);
        player.secondWindAdButton = Child(new GameObject("SecondWindAdButton"), player.secondWindPanel);
        player.gameOverPanel = new GameObject("GameOverPanel");
        player.particles = new GameObject("Particles");
        // Each obstacle gets the tag the hit command looks it up by, at heights 30, 40 and 50;
        // only the beam is kept on the player.
        player.steelBeam = Place(new GameObject("SteelBeam") { tag = "SteelBeam" }, 0, 30);
        Place(new GameObject("UFO") { tag = "UFOs" }, 4, 40);
        Place(new GameObject("PottedPlant") { tag = "PottedPlant" }, -4, 50).AddComponent<PottedPlantBehavior>();

        player.stems = new GameObject("Stems").AddComponent<StemController>();
        player.stems.stems = Enumerable.Range(0, 60).Select(i => Piece("Stem " + i, player.straightStem)).ToArray();
        player.birds = new GameObject("Birds").AddComponent<BirdController>();
        // Eight inactive birds tagged Enemy; an inactive one counts as free in the pool, and enemy
        // starts as the first of them.
        player.birds.birds = Enumerable.Range(0, 8).Select(i => Bird("Bird " + i)).ToArray();
        player.enemy = player.birds.birds[0];

        player.tutorial = new GameObject("Tutorial").AddComponent<Tutorial>();
        player.tutorial.player = player;
        player.tutorial.directions = new[] { 0, -1, 0, 1 };
        player.tutorial.steps = player.tutorial.directions.Select(d => Child(new GameObject("Tutorial step " + d), player.tutorial.gameObject)).ToArray();
        // Hidden until TutorialBegin, so a click on Tutorial finds it only while a tutorial runs;
        // its steps are hidden children too.
        player.tutorial.gameObject.SetActive(false);
        player.analytics = new GameObject("Franticlytics").AddComponent<Franticlytics>();
        player.analytics.player = player;
        new GameObject("GooglePlayManager").AddComponent<GooglePlayManager>();
        return player;
    }

    static GameObject Place(GameObject gameObject, float x, float y)
    {
        gameObject.transform.position = new Vector3(x, y, 0);
        return gameObject;
    }

    /// <summary>
    /// Hidden under its parent; activeInHierarchy checks the parent chain, so it shows only once
    /// both it and the parent are active.
    /// </summary>
    static GameObject Child(GameObject gameObject, GameObject parent)
    {
        gameObject.transform.SetParent(parent.transform);
        gameObject.SetActive(false);
        return gameObject;
    }

    static GameObject Piece(string name, Mesh mesh)
    {
        GameObject piece = new GameObject(name);
        piece.AddComponent<MeshFilter>().sharedMesh = mesh;
        piece.AddComponent<Renderer>();
        Rigidbody body = piece.AddComponent<Rigidbody>();
        body.useGravity = false;
        body.isKinematic = true;
        piece.SetActive(false);
        return piece;
    }

    static GameObject Bird(string name)
    {
        GameObject bird = new GameObject(name) { tag = "Enemy" };
        bird.AddComponent<Renderer>();
        bird.AddComponent<Rigidbody>().useGravity = false;
        bird.AddComponent<EnemyMovement>();
        new GameObject(name + " wings").AddComponent<Renderer>().transform.SetParent(bird.transform);
        bird.SetActive(false);
        return bird;
    }

    /// <summary>
    /// Every command that succeeds ends with one frame, so a pressed key is seen by that frame's
    /// Update and then cleared.
    /// </summary>
    public static void Run(PlayerMovement player, string command)
    {
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch(words[0]){
            case "key":
                Input.Press(words[1]);
                break;
            case "click":
                // Find sees only active objects, so clicking a hidden button is reported as not
                // shown.
                GameObject target = GameObject.Find(words[1]) ?? throw new FormatException("no " + words[1] + " is shown");
                // An optional fourth word becomes an int argument, as in click Player ButtonMove
                // -1; without it the method gets null or takes none.
                target.SendMessage(words[2], words.Length > 3 ? int.Parse(words[3]) : null);
                break;
            case "hit":
                // The first active object with the tag, at any distance: there is no physics, so a
                // hit is only the OnCollisionEnter message naming it.
                GameObject other = GameObject.FindGameObjectsWithTag(words[1]).FirstOrDefault();
                if(other == null){
                    Console.WriteLine("No " + words[1] + " to hit");
                }
                else{
                    player.gameObject.SendMessage("OnCollisionEnter", new Collision(other));
                }
                break;
            case "wait":
                // Seconds times 60, rounded, less the one frame Run adds at its end: wait 0.5
                // gives 30 frames in all, 29 of them here; anything under 1.5 frames gives just
                // the final one. Invariant culture reads 0.5 the same in any locale.
                for(int frames = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) * 60); frames > 1; frames--){
                    Engine.Frame(FrameTime);
                }
                break;
            case "set":
                // Only public int fields of PlayerMovement, such as set score 99.
                FieldInfo field = typeof(PlayerMovement).GetField(words[1]);
                if(field == null || field.FieldType != typeof(int)){
                    throw new FormatException(words[1] + " is no whole-number field of PlayerMovement");
                }
                field.SetValue(player, int.Parse(words[2]));
                break;
            default:
                throw new FormatException("no such command");
        }
        Engine.Frame(FrameTime);
    }

    public static string Screen(PlayerMovement player)
    {
        GameManager gameManager = GameManager.instance;
        List<string> shown = new List<string>();
        if(player.startButton.activeSelf) shown.Add("start button");
        if(player.controlsPanel.activeSelf) shown.Add("controls");
        if(player.tutorial.gameObject.activeSelf) shown.Add("tutorial");
        // Names which of the second wind panel's two buttons is active: yes if its yes button is,
        // otherwise ad.
        if(player.secondWindPanel.activeSelf) shown.Add(player.secondWindYesButton.activeSelf ? "second wind (yes)" : "second wind (ad)");
        if(player.gameOverPanel.activeSelf) shown.Add("game over");
        // Texts appear as the scripts last set them, so a cost never set prints empty; music
        // follows the theme source alone.
        return "score " + player.text.text + " | seeds " + gameManager.seedText.text + " | high score " + gameManager.highScoreText.text
            + " | cost " + player.secondWindCostText.text + " | shown: " + string.Join(", ", shown)
            + " | music " + (gameManager.theme.isPlaying ? "on" : "off");
    }
}
