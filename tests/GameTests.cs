using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

// The engine stand-in's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests : IDisposable
{
    /// <summary>
    /// A new temporary folder per test object, so one test's save file never reaches another.
    /// </summary>
    readonly string saveFolder = Directory.CreateTempSubdirectory().FullName;
    readonly StringWriter log = new StringWriter();
    readonly TextWriter console = Console.Out;
    PlayerMovement player;

    public GameTests()
    {
        Console.SetOut(log);
        // A fixed seed, so bird spawns and other random choices repeat from run to run.
        UnityEngine.Random.InitState(7);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        // The platform is static and outlives each test; clearing refuseSignIn keeps a refused
        // sign-in from leaking into later tests, and the null check covers tests that never
        // launch.
        if(PlayGamesPlatform.Instance != null){
            PlayGamesPlatform.Instance.refuseSignIn = false;
        }
        Directory.Delete(saveFolder, true);
    }

    void Launch(bool refuseSignIn = false)
    {
        player = Program.Build(saveFolder);
        // Set after Build, which must already have activated the platform, and before the first
        // frame runs Start.
        PlayGamesPlatform.Instance.refuseSignIn = refuseSignIn;
        Engine.Frame(1f / 60);
    }

    // A later launch: no tutorial, the game starts at once.
    void StartGame()
    {
        Launch();
        // Set after Awake has loaded it and before the start click, which runs the tutorial while
        // it is true.
        GameManager.instance.showTutorial = false;
        Do("click Player StartPlayer");
    }

    void Do(params string[] commands)
    {
        foreach(string command in commands){
            Program.Run(player, command);
        }
    }

    /// <summary>
    /// Counts literal occurrences in the whole log, earlier launches in the same test included.
    /// </summary>
    int Count(string text) => Regex.Matches(log.ToString(), Regex.Escape(text)).Count;

    GameObject BirdInFlight() => player.birds.birds.FirstOrDefault(b => b.activeInHierarchy);

    IAchievement[] Achievements()
    {
        IAchievement[] loaded = null;
        Social.LoadAchievements(a => loaded = a);
        return loaded;
    }

    [Fact]
    public void StartPrintsAScreenLineACommandAndReportsWhatItCannotRead()
    {
        // Three lines: a start click, an unknown command, and a hit while every bird is still
        // inactive.
        Console.SetIn(new StringReader("click Player StartPlayer\nfly away\nhit Enemy\n"));
        Program.Main(new[] { saveFolder });
        string[] lines = log.ToString().Split('\n');
        Assert.Contains("score 0 | seeds 0 | high score 0 | cost  | shown: start button, controls | music off", lines);
        // After the start click on a first launch: six seeds given, the tutorial up and the music
        // on; cost stays blank until a death sets it.
        Assert.Contains("score 0 | seeds 6 | high score 0 | cost  | shown: controls, tutorial | music on", lines);
        Assert.Contains("Can't read \"fly away\": no such command", lines);
        Assert.Contains("No Enemy to hit", lines);
    }

    [Fact]
    public void FirstLaunchGivesSeedsAndRunsTheTutorialBeforeTheGameGrows()
    {
        Launch();
        Do("click Player StartPlayer");
        Assert.True(GameManager.instance.theme.isPlaying && GameManager.instance.birdsBackground.isPlaying);
        // The start button hides and showTutorial clears, but the game waits for the tutorial, so
        // the score stays 0 through a second's wait.
        Assert.False(player.startButton.activeSelf || player.started || GameManager.instance.showTutorial);
        Assert.Equal("6", GameManager.instance.seedText.text);
        Do("wait 1");
        Assert.Equal("0", player.text.text);

        Do("click Tutorial NextStep", "click Tutorial NextStep", "click Tutorial NextStep", "wait 0.5");
        // Directions 0, -1, 0 from the origin: up twice and left once gives (-1, 2, 0).
        Assert.Equal(new Vector3(-1, 2, 0), player.transform.position);
        Assert.False(player.started);
        // The fourth step, right, brings x back to 0, closes the tutorial and starts the game.
        Do("click Tutorial NextStep", "wait 0.5");
        Assert.False(player.tutorial.gameObject.activeSelf);
        Assert.True(player.started);
        Assert.Equal(0f, player.transform.position.x);
        Assert.Equal("3", player.text.text);
    }

    [Fact]
    public void ProgressIsSavedAndComesBackOnTheNextLaunch()
    {
        Launch();
        // A whole first game that a UFO ends; the two-second wait lets the delayed save land.
        Do("click Player StartPlayer", "click Tutorial NextStep", "click Tutorial NextStep", "click Tutorial NextStep",
           "click Tutorial NextStep", "wait 1", "hit UFOs", "click Player FinishDeath", "wait 2");

        // A second launch over the same folder reads it all back; the start click then goes
        // straight into the game and gives no more seeds.
        Launch();
        GameManager saved = GameManager.instance;
        Assert.True(saved.highScore > 0);
        Assert.Equal(saved.highScore.ToString(), saved.highScoreText.text);
        Assert.Equal("6", saved.seedText.text);
        Assert.Equal((1, 1), (saved.deaths, saved.deathsByUfos));
        Assert.False(saved.showTutorial);
        Assert.True(saved.playMusic);
        Do("click Player StartPlayer");
        Assert.True(player.started);
        Assert.Equal(6, saved.seedScore);
    }

    [Fact]
    public void FlowerGrowsOnTheTickerAndOnWAndSteersWithinTheBounds()
    {
        StartGame();
        Do("wait 0.1");
        // Score 1 after a tenth of a second; a w press adds another step and a second stem piece.
        Assert.Equal("1", player.text.text);
        Assert.Equal(6f, player.mainCamera.transform.position.y);
        Do("key w", "wait 0.2");
        Assert.Equal("2", player.text.text);
        Assert.Equal(2, player.stems.stems.Count(s => s.activeSelf));

        Do("click Player ButtonMove -1", "click Player ButtonMove 1", "wait 0.2");
        Assert.Equal(-1f, player.transform.position.x);
        // Four left presses from -1 stop at the left bound, -3.
        for(int i = 0; i < 4; i++){
            Do("key a", "wait 0.1");
        }
        Assert.Equal(-3f, player.transform.position.x);
        Do("wait 0.7", "key d", "wait 0.1", "key d", "wait 0.1", "key a", "wait 0.1");
        Assert.Equal(-1f, player.transform.position.x);
    }

    [Fact]
    public void BirdsSpawnAboveTheFlowerFlyOffTheScreenAndComeBackToThePool()
    {
        StartGame();
        GameManager.instance.difficulty = 1;
        Dictionary<GameObject, float> lastX = new Dictionary<GameObject, float>();
        Dictionary<GameObject, int> heading = new Dictionary<GameObject, int>();
        int spawned = 0;
        // One minute of frames at difficulty 1; each active bird is compared with where it was the
        // frame before.
        for(int frame = 0; frame < 60 * 60; frame++){
            float height = player.transform.position.y;
            Engine.Frame(1f / 60);
            foreach(GameObject bird in player.birds.birds.Where(b => b.activeSelf)){
                float x = bird.transform.position.x;
                if(lastX.ContainsKey(bird)){
                    Assert.Equal(heading[bird], Math.Sign(x - lastX[bird]));
                }
                else{
                    spawned++;
                    // A bird not active in the last frame counts as newly spawned, even a recycled
                    // one, and must appear 24 above the flower's height from before that frame.
                    Assert.Equal(height + 24, bird.transform.position.y);
                    // Its heading follows its side: one spawned left of -1.5 must move right, any
                    // other left.
                    heading[bird] = x < -1.5f ? 1 : -1;
                }
                // EnemyMovement hides a bird that passes 12 either way, so an active one stays
                // within.
                Assert.InRange(x, -12f, 12f);
            }
            lastX = player.birds.birds.Where(b => b.activeSelf).ToDictionary(b => b, b => b.transform.position.x);
        }
        // More spawns than three times the eight birds shows birds going back to the pool and
        // coming out again.
        Assert.True(spawned > 3 * player.birds.birds.Length);

        // None at the steel beam's height (30): the flower stepping up from 6.
        foreach(GameObject b in player.birds.birds){
            b.SetActive(false);
        }
        for(int i = 0; i < 20; i++){
            // Reset to 6 before each step, so every spawn is tested at 6 + 24 = 30, the beam's
            // height.
            player.transform.position = new Vector3(0, 6, 0);
            Do("key w", "wait 0.1");
        }
        Assert.All(player.birds.birds.Where(b => b.activeSelf), b => Assert.NotEqual(30f, b.transform.position.y));
    }

    [Fact]
    public void EachObstacleKillsOnceAndTheSecondWindIsOfferedForSeedsOrAnAd()
    {
        StartGame();
        Do("hit SteelBeam");
        // The beam kills and names itself; with no seeds for the cost of 30, only the ad button
        // shows.
        Assert.False(player.alive);
        Assert.Equal("steel beam", player.killedBy);
        Assert.True(player.secondWindPanel.activeSelf && player.secondWindAdButton.activeSelf);
        Assert.False(player.secondWindYesButton.activeSelf);
        Assert.Equal("x30", player.secondWindCostText.text);
        // A UFO hit on the dead flower adds no second death; watching the ad swaps in the yes
        // button.
        Do("hit UFOs", "click Player Ad");
        Assert.Equal(1, GameManager.instance.deaths);
        Assert.True(player.secondWindYesButton.activeSelf);
        Assert.False(player.secondWindAdButton.activeSelf);

        StartGame();
        // With exactly 30 seeds the yes button shows at once, and a second plant hit adds no death
        // and no game over.
        GameManager.instance.seedScore = 30;
        Do("hit PottedPlant", "hit PottedPlant");
        Assert.True(player.secondWindYesButton.activeSelf);
        Assert.Equal((1, 1), (GameManager.instance.deaths, GameManager.instance.deathsByPottedPlants));
        Assert.False(player.gameOverPanel.activeSelf);
    }

    [Fact]
    public void SecondWindSpendsSeedsRevivesBlinkingAndTheNextDeathEndsTheGame()
    {
        StartGame();
        // 31 seeds less the cost of 30 leaves 1, which the save file must already hold.
        GameManager.instance.seedScore = 31;
        GameManager.instance.difficulty = 1;
        // Steps up until the pool sends out a bird, then hits it, which stops that bird.
        while(BirdInFlight() == null){
            Do("key w", "wait 0.1");
        }
        GameObject bird = BirdInFlight();
        Do("hit Enemy");
        Assert.False(bird.GetComponent<EnemyMovement>().moving);
        Assert.Equal((1, "bird"), (GameManager.instance.deathsByBirds, player.killedBy));

        Do("click Player SecondWind");
        Assert.Equal("1", GameManager.instance.seedText.text);
        Assert.Contains("\"seedScore\":1", File.ReadAllText(Directory.GetFiles(saveFolder).Single()));
        Assert.True(player.alive && player.started && player.invincible);
        Assert.False(bird.activeSelf || player.secondWindPanel.activeSelf);
        // Just after the revival a UFO hit doesn't kill, and the renderer flips from one frame to
        // the next.
        Do("hit UFOs", "wait 0.1");
        Assert.True(player.alive);
        bool shown = player.GetComponent<Renderer>().enabled;
        Engine.Frame(1f / 60);
        Assert.NotEqual(shown, player.GetComponent<Renderer>().enabled);
        // The stopped bird comes back within ten seconds and flies again.
        for(int i = 0; i < 100 && !bird.activeSelf; i++){
            Do("wait 0.1");
        }
        Assert.True(bird.GetComponent<EnemyMovement>().moving);

        // Later a hit kills for good: no second offer, the flower shown and falling, two deaths.
        Do("wait 1.5", "hit UFOs");
        Assert.False(player.alive || player.secondWindPanel.activeSelf);
        Assert.True(player.GetComponent<Renderer>().enabled && player.GetComponent<Rigidbody>().useGravity);
        Assert.Equal(2, GameManager.instance.deaths);
    }

    [Fact]
    public void GameOverDropsTheFlowerSendsAnalyticsAndSavesTheHighScoreTwoSecondsLater()
    {
        StartGame();
        // Two w presses, then a UFO: the analytics event, sent once, shows score 3.
        Do("key w", "wait 0.2", "key w", "wait 0.2", "hit UFOs", "click Player FinishDeath");
        Rigidbody body = player.GetComponent<Rigidbody>();
        Assert.True(body.useGravity && !body.isKinematic);
        Assert.All(player.stems.stems.Where(s => s.activeSelf), s => Assert.False(s.GetComponent<Rigidbody>().isKinematic));
        Assert.Equal(1, Count("Analytics event gameOver: score=3, killedBy=UFO, birdsKilledPerSession=0, secondWindHeight=0"));
        // The game over panel is still hidden 1.8 seconds on and shown at 2, with the high score
        // saved.
        Do("wait 1.8");
        Assert.False(player.gameOverPanel.activeSelf);
        Do("wait 0.2");
        Assert.True(player.gameOverPanel.activeSelf);
        Assert.False(player.controlsPanel.activeSelf);
        Assert.Equal("3", GameManager.instance.highScoreText.text);
        Assert.Contains("\"highScore\":3", File.ReadAllText(Directory.GetFiles(saveFolder).Single()));
        Assert.Equal(1, Count("score submission successful"));
        Do("click GooglePlayManager ShowLeaderboards");
        Assert.Matches("LEADERBOARD_ID_HIGH_SCORE [3-9]", log.ToString());
    }

    [Fact]
    public void LaunchSignsInAndReportsTheFirstAchievementAndALaterLaunchLoadsIt()
    {
        Launch();
        // One sign-in and the first achievement, at 100%, on launch; the platform persists, so the
        // next launch loads it back.
        Assert.Equal(1, Count("authenticated"));
        Assert.Equal(1, Count("Successfully reported achievement progress"));
        Assert.Contains(Achievements(), a => a.id == "Achievement01" && a.percentCompleted == 100);
        Launch();
        Assert.Matches("Got [1-9][0-9]* achievements", log.ToString());
    }

    [Fact]
    public void RefusedSignInReportsNothing()
    {
        Launch(refuseSignIn: true);
        // With sign-in refused nothing is reported at launch; after five seeds and a death, two
        // achievement reports and the score submission fail.
        Assert.Equal(0, Count("authenticated") + Count("achievement"));
        Do("set seedsCollected 5", "hit UFOs", "click Player FinishDeath", "wait 2");
        Assert.Equal(2, Count("Failed to report achievement"));
        Assert.Equal(1, Count("score submission failed"));
    }

    [Fact]
    public void AchievementsAreReportedOnceWhenTheirCountsAreReached()
    {
        StartGame();
        // Each count one under a goal: only the 3 seeds goal is met.
        Do("set seedsCollected 4", "set score 99", "set birdsKilled 19", "set shotsFired 24", "wait 0.1");
        Assert.Equal(1, Count("Successfully reported 3 seeds collected"));
        Assert.Equal(0, Count("5 seeds") + Count("height of 100") + Count("20 birds") + Count("without using second wind"));
        // Past every goal: each message appears exactly once, so none is repeated on later frames
        // or from the first round.
        Do("set seedsCollected 5", "set score 400", "set birdsKilled 200", "set shotsFired 50", "wait 0.5");
        foreach(string line in new[] { "3 seeds collected", "5 seeds collected", "height of 50", "height of 400", "10 birds killed",
                                       "200 birds killed", "25 shots fired", "50 shots fired", "300 without using second wind" }){
            Assert.Equal(1, Count("Successfully reported " + line));
        }
        // The reports reached the platform under their ids.
        IAchievement[] achievements = Achievements();
        Assert.Contains(achievements, a => a.id == "ACHIEVEMENT_ID_SEEDS_5");
        Assert.Contains(achievements, a => a.id == "ACHIEVEMENT_ID_NO_SECOND_WIND_300");
    }
}
