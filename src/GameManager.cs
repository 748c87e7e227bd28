/*
 * Holds the player's lasting progress and settings, loads them from a JSON save file when created,
 * writes them back on Save, and shows the seed count and high score in two Text fields. Awake sets
 * the static instance and copies each of thirteen PlayerData fields in, and Save copies the same
 * thirteen out, so a field added to one list must be added to the other. Start refreshes both
 * texts, so the Text fields must be assigned before the first frame.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// The GameManager that awoke last; each new launch replaces it.
    /// </summary>
    public static GameManager instance;

    public AudioSource theme;
    public AudioSource birdsBackground;
    public Text seedText;
    public Text highScoreText;
    public float difficulty = 100f;

    public int highScore;
    public int seedScore;
    public bool showTutorial = true;
    public float timePlayed;
    public float averageTime;
    public float averageScore;
    public int deaths;
    public int deathsByBirds;
    public int deathsByUfos;
    public int deathsByBeams;
    public int deathsByPottedPlants;
    public int birdsKilled;
    public bool playMusic = true;

    /// <summary>
    /// Worked out on each use, so it follows whatever persistentDataPath holds when Awake or Save
    /// runs.
    /// </summary>
    string SavePath => Path.Combine(Application.persistentDataPath, "playerInfo.json");

    void Awake()
    {
        instance = this;
        // With no file, the field defaults stand: tutorial on, music on, every count zero.
        if(File.Exists(SavePath)){
            PlayerData data = JsonUtility.FromJson<PlayerData>(File.ReadAllText(SavePath));
            highScore = data.highScore;
            seedScore = data.seedScore;
            showTutorial = data.showTutorial;
            timePlayed = data.timePlayed;
            averageTime = data.averageTime;
            averageScore = data.averageScore;
            deaths = data.deaths;
            deathsByBirds = data.deathsByBirds;
            deathsByUfos = data.deathsByUfos;
            deathsByBeams = data.deathsByBeams;
            deathsByPottedPlants = data.deathsByPottedPlants;
            birdsKilled = data.birdsKilled;
            playMusic = data.playMusic;
            Debug.Log("Loaded save");
        }
    }

    void Start()
    {
        UpdateSeedScore();
        UpdateHighScore();
    }

    public void UpdateSeedScore()
    {
        seedText.text = seedScore.ToString();
    }

    public void UpdateHighScore()
    {
        highScoreText.text = highScore.ToString();
    }

    public void Save()
    {
        PlayerData data = new PlayerData();
        data.highScore = highScore;
        data.seedScore = seedScore;
        data.showTutorial = showTutorial;
        data.timePlayed = timePlayed;
        data.averageTime = averageTime;
        data.averageScore = averageScore;
        data.deaths = deaths;
        data.deathsByBirds = deathsByBirds;
        data.deathsByUfos = deathsByUfos;
        data.deathsByBeams = deathsByBeams;
        data.deathsByPottedPlants = deathsByPottedPlants;
        data.birdsKilled = birdsKilled;
        data.playMusic = playMusic;
        File.WriteAllText(SavePath, JsonUtility.ToJson(data));
        Debug.Log("Saved");
    }
}
