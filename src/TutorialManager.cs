/*
 * Walks a first-time player through the opening waves: timed intro texts, then for each of the
 * first numOfEnemies waves a 3-2-1-press countdown on the beats before the wave's start beat,
 * after which the game pauses with an arrow for the right button. PlayerController asks
 * IsCorrectButton before scoring a press and calls ResumeTutorial during a beat, which unpauses
 * and moves to the next wave. After the last wave, or when PlayerPrefs already marks it done,
 * completion is stored and the beat handlers and the new-game handler are removed.
 */
using UnityEngine;
using Outfit7.Sdk;

public class TutorialManager : MonoBehaviour
{
    /// <summary>
    /// Stored value: -1 when unset, 0 once a tutorial has begun, 1 when complete.
    /// </summary>
    public static readonly string KEY = "DiscoAntTutorialComplete";

    public static TutorialManager instance;
    [SerializeField]
    private AudioManager AudioManager;
    [SerializeField]
    private GameObject Count3;
    private Animation anim3;
    [SerializeField]
    private GameObject Count2;
    private Animation anim2;
    [SerializeField]
    private GameObject Count1;
    private Animation anim1;
    [SerializeField]
    private GameObject CountPress;
    private Animation animPress;
    [SerializeField]
    private GameObject LeftArrow;
    [SerializeField]
    private GameObject RightArrow;

    [SerializeField]
    private GameObject StartText_1;
    [SerializeField]
    private float StartText_1_Duration = 3.0f;
    [SerializeField]
    private GameObject StartText_2;
    [SerializeField]
    private float StartText_2_Duration = 3.0f;
    [SerializeField]
    private GameObject FinalText;

    /// <summary>
    /// A value of -1 means the intro text timer is off.
    /// </summary>
    private float TextTimer;

    [SerializeField]
    private int numOfEnemies = 2;

    private int[] StartingBeats;
    private Enemy[] Enemies;

    private int CurrentIndex;

    private GameObject CurrentCount;
    private Animation CurrentAnim;

    private int BeatCount;

    private bool WaitingForClick;

    [HideInInspector]
    public bool GamePaused;
    [HideInInspector]
    public bool IsBeat;

    private bool ShowFinalText;



    void Awake()
    {
        NativeInterface.SplashScreen.SetProgress(30);

        if (instance == null)
        {
            instance = this;
        }
        ButtonOnClick.OnPlayNewGame += LoadTutorial;
        ButtonOnClick.OnReset += OnReset;

        TextTimer = -1.0f;

        ShowFinalText = false;
    }

    void LoadTutorial()
    {
        // Marks a first run as started but not complete.
        if (PlayerPrefs.GetInt(KEY, -1) == -1)
        {
            PlayerPrefs.SetInt(KEY, 0);
        }

        if (PlayerPrefs.GetInt(KEY) == 1)
        {
            // Also drops LoadTutorial from the new-game event, so later games skip the tutorial
            // without rechecking.
            CompleteTutorial();
            return;
        }

        this.AudioManager.OnStartMainBeatRange += OnStartBeat;
        this.AudioManager.OnMainBeat += OnBeat;
        this.AudioManager.OnEndMainBeatRange += OnEndBeat;

        anim3 = Count3.GetComponent<Animation>();
        anim2 = Count2.GetComponent<Animation>();
        anim1 = Count1.GetComponent<Animation>();
        animPress = CountPress.GetComponent<Animation>();

        TextTimer = 0.0f;

        StartText_1.SetActive(true);
        StartText_2.SetActive(false);
        FinalText.SetActive(false);


        LeftArrow.SetActive(false);
        RightArrow.SetActive(false);

        IsBeat = false;
        GamePaused = false;

        BeatCount = 0;

        ParseData();
    }

    void OnReset()
    {
        this.AudioManager.OnStartMainBeatRange -= OnStartBeat;
        this.AudioManager.OnMainBeat -= OnBeat;
        this.AudioManager.OnEndMainBeatRange -= OnEndBeat;

        StartText_1.SetActive(false);
        StartText_2.SetActive(false);
        FinalText.SetActive(false);
        TextTimer = -1.0f;

        // Hides any countdown left showing when the game is reset.
        OnEndBeat();
    }

    void ParseData()
    {
        WaveStruct[] waves = GameManager.instance.GetLevelData();

        StartingBeats = new int[numOfEnemies];
        Enemies = new Enemy[numOfEnemies];

        // Takes the start beat and the first enemy's prefab of each of the first numOfEnemies
        // waves; the level must have at least that many waves, each with an enemy entry.
        for (int i = 0; i < numOfEnemies; ++i)
        {
            StartingBeats[i] = waves[i].startBeat;
            Enemies[i] = GameManager.instance.EnemyPrefabs[waves[i].enemies[0]].GetComponent<Enemy>();
        }

        CurrentIndex = 0;
    }

    void OnStartBeat()
    {
        ++BeatCount;

        IsBeat = true;

        if (CurrentIndex >= StartingBeats.Length)
        {
            return;
        }

        // Example: for start beat 20, beats 16, 17 and 18 show 3, 2 and 1, and beat 19 shows the
        // press prompt and arms WaitingForClick for OnBeat.
        if (BeatCount == StartingBeats[CurrentIndex] - 4)
        {
            Count3.SetActive(true);
            anim3.Play();
            CurrentCount = Count3;
            CurrentAnim = anim3;
        }
        else if (BeatCount == StartingBeats[CurrentIndex] - 3)
        {
            Count2.SetActive(true);
            anim2.Play();
            CurrentCount = Count2;
            CurrentAnim = anim2;
        }
        else if (BeatCount == StartingBeats[CurrentIndex] - 2)
        {
            Count1.SetActive(true);
            anim1.Play();
            CurrentCount = Count1;
            CurrentAnim = anim1;
        }
        else if (BeatCount == StartingBeats[CurrentIndex] - 1)
        {
            WaitingForClick = true;

            CountPress.SetActive(true);
            animPress.Play();
            CurrentCount = CountPress;
            CurrentAnim = animPress;
        }
    }

    void OnBeat()
    {
        if (WaitingForClick)
        {
            // Pausing on the beat after the prompt holds the game until the player presses; orange
            // enemies show the left arrow, blue ones the right.
            GameManager.instance.PauseGame();
            if (Enemies[CurrentIndex].GetAttackType() == AttackType.orange)
            {
                LeftArrow.SetActive(true);
            }
            else if (Enemies[CurrentIndex].GetAttackType() == AttackType.blue)
            {
                RightArrow.SetActive(true);
            }

            WaitingForClick = false;
            GamePaused = true;
        }
    }

    void OnEndBeat()
    {
        IsBeat = false;
        if (CurrentCount != null)
        {
            CurrentCount.SetActive(false);
        }
        if (CurrentAnim != null)
        {
            CurrentAnim.Stop();
        }
    }

    public void ResumeTutorial()
    {
        // Only undoes a pause set by OnBeat, so a press in an unpaused beat still advances without
        // resuming the game.
        if (GamePaused)
        {
            GamePaused = false;
            GameManager.instance.ResumeGame();
        }
        LeftArrow.SetActive(false);
        RightArrow.SetActive(false);
        WaitingForClick = false;
        ++CurrentIndex;

        if (CurrentIndex == StartingBeats.Length)
        {
            ShowFinalText = true;
            // Completion stores 1, which IsCorrectButton checks before indexing Enemies, so it
            // does not read past the last entry once CurrentIndex reaches the end.
            CompleteTutorial();
        }
    }

    public bool IsCorrectButton(AttackType attackType)
    {
        if (PlayerPrefs.GetInt(KEY) == 1)
        {
            return true;
        }

        return attackType == Enemies[CurrentIndex].GetAttackType();
    }

    void CompleteTutorial()
    {
        PlayerPrefs.SetInt(KEY, 1);

        this.AudioManager.OnStartMainBeatRange -= OnStartBeat;
        this.AudioManager.OnMainBeat -= OnBeat;
        this.AudioManager.OnEndMainBeatRange -= OnEndBeat;
        ButtonOnClick.OnPlayNewGame -= LoadTutorial;
    }

    void Update()
    {
        // With default durations the first text hides at 3 s, the second shows at 3.5 s and hides
        // at 6.5 s, then the timer stops; the else-if chain makes at most one change per frame.
        if (TextTimer != -1.0f)
        {
            TextTimer += Time.deltaTime;
            if (TextTimer >= StartText_1_Duration && StartText_1.activeSelf)
            {
                StartText_1.SetActive(false);
            }
            else if (TextTimer >= StartText_1_Duration + 0.5f && !StartText_2.activeSelf)
            {
                StartText_2.SetActive(true);
            }
            else if (TextTimer >= StartText_1_Duration + 0.5f + StartText_2_Duration)
            {
                StartText_2.SetActive(false);
                TextTimer = -1.0f;
            }
        }
        // Set by ResumeTutorial and applied in the next Update.
        if (ShowFinalText)
        {
            ShowFinalText = false;
            FinalText.SetActive(true);
        }
    }
    
}
