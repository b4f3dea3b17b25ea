/*
 * Drives a round from beat events. A new game picks the easy or hard level data, turns it into a
 * queue of waves, and subscribes to the AudioManager beat-range events and the ScoreManager fever
 * events. A beat countdown (pauseTimer) runs between waves; once it ends, attacks open at each
 * beat-range start, and a window still open at the range end counts as a miss. Each hit or miss
 * moves to the wave's next enemy, and an enemy with a mid attack type needs a second hit in the
 * mid-beat window. When a wave ends with no waves left, GameOver runs two beats later; OnReset
 * unsubscribes, clears state and destroys enemies.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using Outfit7.Sdk;

public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    [Header("Managers")]
    public AudioManager AudioManager;
    public ScoreManager ScoreManager;
    public static NativeInterface O7VesselInterface { get; private set; }

    public GameObject[] EnemyPrefabs;
    public WaveStruct[] EasyMode;
    public WaveStruct[] HardMode;
    WaveStruct[] LevelData;

    public int pauseTimer;
    public int EndOfEnemiesTimer;

    public Action<Enemy, float> OnEnemyHit;
    public Action OnWaveStart;
    public Action OnEnemyMissed;
    public Action<GameObject> OnEnemySkipPoints;
    public Action OnWaveEnd;
    public Action OnGameOver;
    public static Action OnPauseGame;
    public static Action OnResumeGame;

    GameObject currentEnemy;
    Enemy currentEnemyBehavior;
    Queue<Wave> waves;
    Wave currentWave;

    bool canAttack, canAttackMidBeat, resetting, gameOverCalled;

    bool isInFeverMode;

    [Header("Level data")]
    [HideInInspector]
    public bool EasyModeON = true;
    public float distance = 1.28f;

    void Awake()
    {
        NativeInterface.SplashScreen.SetProgress(34);
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // Destroy(this) removes only this component, and the return skips the subscriptions so
            // a duplicate does not bind the button events twice.
            Destroy(this);
            return;
        }
        resetting = false;

        // Subscribe
        ButtonOnClick.OnExitGame += ExitGame;
        ButtonOnClick.OnPauseGame += PauseGame;
        ButtonOnClick.OnResumeGame += ResumeGame;
        ButtonOnClick.OnPlayNewGame += PlayNewGame;
        ButtonOnClick.OnReset += OnReset;

        // A missing key reads as 0, which is easy mode.
        EasyModeON = PlayerPrefs.GetInt("DiscoAntDifficulty", 0) == 0;
        O7VesselInterface = NativeInterface.Create();
    }

    #region Public methods
    void LoadNewGame()
    {
        // Restart waves
        if (EasyModeON) LevelData = EasyMode;
        else LevelData = HardMode;
        gameOverCalled = false;

        // Set up audio
        AudioManager.OnStartMainBeatRange += OnStartBeat;
        // These handlers are added on every new game and removed in OnReset; a second LoadNewGame
        // without OnReset in between would run each handler twice per beat.
        AudioManager.OnMainBeat += OnBeat;
        AudioManager.OnEndMainBeatRange += OnDelayedBeat;
        AudioManager.OnStartMidBeatRange += OnStartMidBeat;
        AudioManager.OnEndMidBeatRange += OnDelayedMidBeat;

        //FeverModeEvents
        ScoreManager.OnEnterFeverMode += EnterFeverMode;
        ScoreManager.OnExitFeverMode += ExitFeverMode;

        // Schedule waves
        waves = new Queue<Wave>(LevelData.Length);
        FillArrayOfWaves();
        // Peek requires at least one wave. For example, a first startingBeat of 5 gives pauseTimer
        // 4; OnStartBeat decrements it to 3, 2, 1 and 0, and on that fourth call it opens attacks
        // and dequeues the wave.
        pauseTimer = waves.Peek().startingBeat - 1;

        // Things set up
        resetting = false;
        isInFeverMode = false;
    }

    //Duplicate code like this is terrible, but since it doesn't presist for every other object in the scene this had to be done.
    public WaveStruct[] GetLevelData()
    {
        if (EasyModeON)
            return EasyMode;
        return HardMode;
    }

    public bool getIsInFeverMode()
    {
        return isInFeverMode;
    }

    void OnReset()
    {
        // Resets timeScale because a reset can come from the pause menu, where PauseGame set it to
        // 0.
        Time.timeScale = 1;
        // Every beat handler returns early while this is set, until LoadNewGame clears it.
        resetting = true;

        // Wipe what we've got
        currentWave = null;
        currentEnemy = null;
        currentEnemyBehavior = null;
        waves.Clear();

        // Unsubsribe
        AudioManager.OnStartMainBeatRange -= OnStartBeat;
        AudioManager.OnMainBeat -= OnBeat;
        AudioManager.OnEndMainBeatRange -= OnDelayedBeat;
        AudioManager.OnStartMidBeatRange -= OnStartMidBeat;
        AudioManager.OnEndMidBeatRange -= OnDelayedMidBeat;

        ScoreManager.OnEnterFeverMode -= EnterFeverMode;
        ScoreManager.OnExitFeverMode -= ExitFeverMode;

        // Queue up all the enemies for destruction
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
        foreach (GameObject enemy in enemies) Destroy(enemy);
    }

    void EnterFeverMode()
    {
        isInFeverMode = true;
    }

    void ExitFeverMode()
    {
        isInFeverMode = false;
    }

    void PlayNewGame()
    {
        LoadNewGame();
        canAttack = false;
    }

    void ExitGame()
    {
        Application.Quit();
    }

    public void PauseGame()
    {
        Time.timeScale = 0;
        OnPauseGame?.Invoke();
    }

    public void ResumeGame()
    {
        // While the tutorial holds its own pause, time stays frozen and OnResumeGame is not
        // raised.
        if (TutorialManager.instance.GamePaused)
            return;
        Time.timeScale = 1;
        OnResumeGame?.Invoke();
    }

    public Enemy GetCurrentEnemy()
    {
        return currentEnemyBehavior;
    }

    public bool HitEnemy(AttackType attack, int timeSamplesOnButtonPress)
    {
        // Cannot hit enemy
        if (!canAttack || currentEnemy == null) return false;

        AttackType type;
        // The open window decides which of the enemy's two attack types the press must match.
        if (canAttackMidBeat)
            type = currentEnemyBehavior.GetMidAttackType();
        else
            type = currentEnemyBehavior.GetAttackType();

        // if hit wrong part of enemy then we missed it
        if (attack != type)
        {
            MissEnemy();
            return false;
        }

        // calculate the accuracy of the hit on the enemy
        float accuracy;
        if (!canAttackMidBeat)
            accuracy = AudioManager.instance.BeatHitAccuracy(timeSamplesOnButtonPress);
        else
            accuracy = AudioManager.instance.MidBeatHitAccuracy(timeSamplesOnButtonPress);
        OnEnemyHit?.Invoke(currentEnemyBehavior, accuracy);
        
        // hit enemy
        if (canAttackMidBeat || currentEnemyBehavior.GetMidAttackType() != AttackType.none)
        {
            // For an enemy with a mid attack type, the first correct hit only switches to the
            // mid-beat window and returns without advancing. canAttack stays false until
            // OnStartMidBeat reopens it, and the second hit kills the enemy. OnEnemyHit fires for
            // both hits.
            if (!canAttackMidBeat)
            {
                canAttackMidBeat = true;
                canAttack = false;
                return true;
            }
            else
            {
                currentEnemyBehavior.KillEnemy(accuracy);
            }
        }
        else
            currentEnemyBehavior.KillEnemy(accuracy);

        // After a kill the next enemy is drawn at once, so the next window targets it.
        if (currentWave != null)
            PopNewEnemy();

        canAttack = false;
        return true;
    }
    #endregion

    #region Action handlers
    void OnStartMidBeat()
    {
        if (resetting)
            return;

        if (canAttackMidBeat) canAttack = true;
    }

    void OnDelayedMidBeat()
    {
        if (resetting)
            return;

        // An open window at the end of the mid-beat range means the second hit never came, so it
        // counts as a miss. Clearing the flag sends the next press back to main-beat rules.
        if (canAttack) MissEnemy();
        canAttackMidBeat = false;
    }
    #endregion
    
    #region Private methods
    void FillArrayOfWaves()
    {
        for (int i = 0; i < LevelData.Length; i++)
        {
            WaveStruct s = LevelData[i];

            // init and populate the list
            List<GameObject> list = new List<GameObject>(LevelData[i].enemies.Length);
            foreach (int id in LevelData[i].enemies)
            {
                // -1 marks an empty slot; Wave.EMPTY_ENEMY takes its place so the slot stays in
                // the wave's sequence.
                if (id == -1)
                    list.Add(Wave.EMPTY_ENEMY);
                else
                    list.Add(EnemyPrefabs[id]);
            }

            // get delay between waves
            int delay;
            // Delay is the gap in beats between this wave's last slot and the next wave's start.
            // For example, startBeat 10 with 6 enemies ends at 16, and a next start of 20 gives 4.
            // The last wave gets 0.
            if (i >= LevelData.Length - 1)
                delay = 0;
            else
            {
                int endBeat = s.startBeat + s.enemies.Length;
                int nextStartBeat = LevelData[i + 1].startBeat;
                delay = nextStartBeat - endBeat;
            }


            // create the wave
            waves.Enqueue(new Wave(s.startBeat, list.ToArray(), delay));
        }
    }

    void OnStartBeat()
    {
        if (resetting)
            return;

        // If enemy positions have not updated yet since that previous enemy was spawned, end the wave
        // This is better than checking for a null enemy since then the player needs a bit more time to attack after an enemy spawns
        // If even at max speed the player won't have enough time to react, something may be wrong
        if (CurrentlyIsWave() && currentEnemy == null)
        {
            EndWave();
            return;
        }

        // decrement pause timer and if we still are paused (null), return
        pauseTimer--;
        if (pauseTimer > 0)
            return;

        // Attacks open on every beat-range start once the countdown has run out, inside a wave
        // too; a new wave is dequeued only if none is active.
        canAttack = true;

        if (currentWave != null)
            return;

        // start new wave
        StartNewWave(waves.Dequeue());
    }

    void OnBeat()
    {
        if (resetting)
            return;

        EndOfEnemiesTimer--;
        // OnWaveEnd fires only when this public counter lands exactly on 0; it keeps decreasing
        // past it.
        if (EndOfEnemiesTimer == 0)
        {
            OnWaveEnd?.Invoke();
        }
    }

    void OnDelayedBeat()
    {
        if (resetting)
            return;

        if (canAttack)
            MissEnemy();
    }

    void MissEnemy()
    {
        // Listeners get the enemy object being skipped before PopNewEnemy replaces it.
        OnEnemySkipPoints?.Invoke(currentEnemy);
        OnEnemyMissed?.Invoke();

        canAttack = false;
        PopNewEnemy();
    }

    void EndWave()
    {
        OnWaveEnd?.Invoke();
        // Each later start beat still sees currentEnemy null and calls EndWave again, so
        // gameOverCalled keeps GameOver from being scheduled more than once. Invoke by name runs
        // it after two beat lengths.
        if (waves.Count == 0) // GAME OVER
        {
            if (!gameOverCalled)
            {
                gameOverCalled = true;
                Invoke("GameOver", AudioManager.GetBeatLengthTime() * 2);
            }
            return;
        }

        // stop music and pause wave for wave pause time
        canAttack = false;
        // The finished wave's pause becomes the countdown, after which OnStartBeat dequeues the
        // next wave.
        pauseTimer = currentWave.GetWavePause();

        // destroy variable refs
        currentEnemyBehavior = null;
        currentWave = null;
    }

    void GameOver()
    {
        // Stops the beat handlers from acting until the next LoadNewGame.
        resetting = true;
        isInFeverMode = false;
        OnGameOver?.Invoke();
    }

    void StartNewWave(Wave newWave)
    {
        currentWave = newWave;
        OnWaveStart?.Invoke();

        PopNewEnemy();
    }

    void PopNewEnemy()
    {
        // A null currentEnemy here is what the next OnStartBeat reads as the end of the wave.
        if (!currentWave.HasNext())
        {
            currentEnemy = null;
            currentEnemyBehavior = null;
            return;
        }

        currentEnemy = currentWave.Next();
        currentEnemyBehavior = currentEnemy.GetComponent<Enemy>();
    }

    public bool CurrentlyIsWave()
    {
        return pauseTimer <= 0;
    }
    #endregion
}
