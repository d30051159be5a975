/*
 * Runs the level loop: it picks a level prefab from the chapter by the saved level number,
 * instantiates it and reacts to the static Level events. A player death fails the level at once.
 * Clearing all enemies passes it, but only after every bullet in flight has stopped. isPlaying
 * keeps the first outcome until ResetGame rebuilds the level, and a pass advances the saved level
 * so the next reset loads the next prefab.
 */
using UnityEngine;

public class GameManager : Singleton<GameManager>
{
    [SerializeField] private int debugCurrentChapter = -1;
    /// <summary>
    /// Any value other than -1 replaces the saved level number, and writes then go to this field
    /// instead of PlayerPrefs.
    /// </summary>
    [SerializeField] private int debugCurrentLevel = -1;

    private const string LevelStr = "Level";
    private const string ChapterStr = "Chapter";

    [SerializeField] private Chapter chapter;

    private Level level;
    private Level levelPrefab;
    /// <summary>
    /// Zero-based index into chapter.Levels of the prefab that InstantiateLevel will use.
    /// </summary>
    private int nextLevel;
    private bool wasPlayerKilled;

    private bool isPlaying = true;

    /// <summary>
    /// One-based level number; it is 1 when nothing has been saved.
    /// </summary>
    public int CurrentLevel
    {
        get
        {
            if (debugCurrentLevel != -1)
                return debugCurrentLevel;

            return PlayerPrefs.GetInt(LevelStr, 1);
        }

        set
        {
            if (debugCurrentLevel == -1)
                PlayerPrefs.SetInt(LevelStr, value);
            else
                debugCurrentLevel = value;
        }
    }

    private int CurrentChapter
    {
        get { return PlayerPrefs.GetInt(ChapterStr, 0); }
        set { PlayerPrefs.SetInt(ChapterStr, value); }
    }

    public event System.Action EventOnLevelPassed;
    public event System.Action EventOnLevelFailed;

    public event System.Action<int> EventOnStartLevel;

    protected override void Awake()
    {
        base.Awake();

        Application.targetFrameRate = 60;

        // The static Level events are subscribed once here and never removed, so each new Level
        // instance reports to this manager.
        InputManager.Instance.EventOnResetGame += ResetGame;
        Level.EventOnAllEnemiesKilled += OnAllEnemiesKilled;
        Level.EventOnPlayerKilled += OnPlayerKilled;
    }

    private void Start()
    {
        nextLevel = GetNextLevel();
        InstantiateLevel();
    }

    private void InstantiateLevel()
    {
        levelPrefab = chapter.Levels[nextLevel];
        level = Instantiate(levelPrefab);
        // Announces the one-based level number, not the prefab index; the two stop matching once
        // levels are picked at random.
        EventOnStartLevel?.Invoke(CurrentLevel);
    }

    private void OnPlayerKilled()
    {
        if (isPlaying)
        {
            // Drops a pass queued by OnAllEnemiesKilled, so a player killed by a late bullet turns
            // the outcome into a failure.
            BulletsManager.Instance.EventOnLastBulletStop -= OnLevelPassed;
            isPlaying = false;

            Debug.Log("Game over");

            EventOnLevelFailed?.Invoke();
        }
    }

    private void OnAllEnemiesKilled()
    {
        if (isPlaying)
        {
            // While bullets are still flying, the pass waits for the last one to stop, because a
            // late bullet can still kill a player and fail the level.
            if (BulletsManager.Instance.LiveBullets > 0)
                BulletsManager.Instance.EventOnLastBulletStop += OnLevelPassed;
            else
                OnLevelPassed();
        }
    }

    private void OnLevelPassed()
    {
        if (isPlaying)
        {
            // Unsubscribing stops a queued pass from firing again on a later level's last bullet.
            BulletsManager.Instance.EventOnLastBulletStop -= OnLevelPassed;
            isPlaying = false;

            // The level number goes up before GetNextLevel, so nextLevel already points at the
            // following level when the reset loads it.
            CurrentLevel++;
            nextLevel = GetNextLevel();

            Debug.Log("Level passed");

            EventOnLevelPassed?.Invoke();
        }
    }

    private int GetNextLevel()
    {
        // Example with 5 levels: level 5 gives index 4, and level 6 or higher picks a random index
        // from 0 to 4, since the integer Random.Range excludes the upper bound.
        if (CurrentLevel - 1 >= chapter.Levels.Length)
        {
            return Random.Range(0, chapter.Levels.Length);
        }
        else
        {
            return CurrentLevel - 1;
        }
    }

    private void Update()
    {
        // Pressing S copies each child transform's position and rotation from the live level back
        // onto the prefab, pairing them by their order in GetComponentsInChildren.
        if (Input.GetKeyDown(KeyCode.S))
        {
            var oldLvl = levelPrefab.GetComponentsInChildren<Transform>();
            var currLvl = level.GetComponentsInChildren<Transform>();

            for (int i = 0; i < currLvl.Length; i++)
            {
                oldLvl[i].position = currLvl[i].position;
                oldLvl[i].rotation = currLvl[i].rotation;
            }
        }
    }

    private void ResetGame()
    {
        // The rebuilt level comes from nextLevel, which is the same prefab after a failure and the
        // next one after a pass.
        Destroy(level.gameObject);
        InstantiateLevel();
        isPlaying = true;
    }
}
