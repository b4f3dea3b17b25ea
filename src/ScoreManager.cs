/*
 * Tracks the run score, a per-wave hit accuracy and a capped score multiplier, and keeps the best
 * score in PlayerPrefs. Only the first instance stays; later ones remove their component. Each new
 * game subscribes to hit, skip and wave-end events and resets the counters, reset removes those
 * handlers, and UI code listens on the static events for changes.
 */
using UnityEngine;
using Outfit7.Sdk;

public class ScoreManager : MonoBehaviour
{
    public static ScoreManager instance;

    public static System.Action OnUpdateUIHighscore;
    public static System.Action OnUpdateUIScore;
    public static System.Action<float> OnUpdateUIScoreCaption;
    public static System.Action<int> OnScoreMultiplierChange;
    public static System.Action OnEnterFeverMode;
    public static System.Action OnExitFeverMode;

    private int CurrentScore;
    private int Highscore;

    private int CurrWaveHitCount;
    private int CurrWaveMissedCount;
    private float CurrWaveSumOfAccuracies;

    private int ScoreMultiplier;
    private int MaxMultiplier;
    private bool successfulClear;



    void Awake ()
    {
        NativeInterface.SplashScreen.SetProgress(37);

        if (instance != null) 
        {
            Destroy(this);
            return;
        }
        instance = this;

        ButtonOnClick.OnPlayNewGame += OnLoad;
        ButtonOnClick.OnReset += OnReset;

        GameManager.instance.OnGameOver += OnGameOver; 

        // A missing key reads as 0, so a first run starts with no highscore.
        Highscore = PlayerPrefs.GetInt("DiscoAntHighscore", 0);
    }

    public void EnemyHitHandler (Enemy enemy, float hitAccuracy)
    {
        // Example: base score 100, multiplier 3 and accuracy 0.85 give RoundToInt(255) = 255
        // points.
        int basePointsAfterMulti = Mathf.RoundToInt(enemy.BaseScore * ScoreMultiplier * hitAccuracy);

        ++CurrWaveHitCount;
        CurrWaveSumOfAccuracies += hitAccuracy;

        AddScore(basePointsAfterMulti);
    }

    void EnemySkipPoints (GameObject go)
    {
        // Empty slots of a wave are skipped without counting as misses.
        if (go != Wave.EMPTY_ENEMY)
        {
            ++CurrWaveMissedCount;
            successfulClear = false;
        }
        
    }

    void OnWaveEnd ()
    {
        if(successfulClear)
        {
            // Any counted miss also clears successfulClear, so here the missed count is zero and
            // this is the mean accuracy of the wave's hits: 0.8 and 1.0 give 0.9.
            float waveAccuracy = CurrWaveSumOfAccuracies / (CurrWaveHitCount + CurrWaveMissedCount);

            if (OnUpdateUIScoreCaption != null)
            {
                OnUpdateUIScoreCaption(waveAccuracy);
            }
            
            // Grows by one per cleared wave up to MaxMultiplier: 4 becomes 5, and 5 stays 5.
            ScoreMultiplier = ScoreMultiplier + 1 > MaxMultiplier ? ScoreMultiplier : ScoreMultiplier + 1;
            if (OnScoreMultiplierChange != null)
            {
                OnScoreMultiplierChange(ScoreMultiplier);
            }


            if (OnEnterFeverMode != null)
            {
                OnEnterFeverMode();
            }
        } 
        else
        {
            ScoreMultiplier = 1;
            OnScoreMultiplierChange(ScoreMultiplier);


            if (OnExitFeverMode != null)
            {
                OnExitFeverMode();
            }
        }

        // Each wave starts counted as clear until a miss arrives.
        CurrWaveHitCount = 0;
        CurrWaveMissedCount = 0;
        CurrWaveSumOfAccuracies = 0.0f;
        successfulClear = true;

    }

    public void AddScore (int newScore)
    {
        
        CurrentScore += newScore;
        if(OnUpdateUIScore != null)
        {
            OnUpdateUIScore();
        }

    }

    public int GetScore ()
    {
        return CurrentScore;
    }

    public int GetHighscore ()
    {
        return Highscore;
    }

    public void SetHighscore (int newHighscore)
    {
        // Only a lower score is refused; an equal one is saved again and still raises the UI
        // update.
        if (newHighscore < Highscore)
        {
            return;
        }

        Highscore = newHighscore;
        PlayerPrefs.SetInt("DiscoAntHighscore", newHighscore);

        if (OnUpdateUIHighscore != null)
        {
            OnUpdateUIHighscore();
        }
    }

    void OnGameOver ()
    {
        SetHighscore(CurrentScore);
    }

    void OnLoad()
    {
        GameManager.instance.OnWaveEnd += OnWaveEnd;
        GameManager.instance.OnEnemyHit += EnemyHitHandler;
        GameManager.instance.OnEnemySkipPoints += EnemySkipPoints;

        CurrentScore = 0;
        
        CurrWaveHitCount = 0;
        CurrWaveMissedCount = 0;
        CurrWaveSumOfAccuracies = 0.0f;
        successfulClear = true;

        // The multiplier starts at 1 and is capped at 5 for this run.
        ScoreMultiplier = 1;
        MaxMultiplier = 5;
    }

    void OnReset()
    {
        GameManager.instance.OnWaveEnd -= OnWaveEnd;
        GameManager.instance.OnEnemyHit -= EnemyHitHandler;
        GameManager.instance.OnEnemySkipPoints -= EnemySkipPoints;
    }



}
