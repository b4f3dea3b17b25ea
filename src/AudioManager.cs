/*
 * Keeps the game's music, drum layers and sound effects in step with a sample-based beat clock,
 * and turns that clock into gameplay timing. A single instance schedules six recurring beat events
 * from the main track's playback position plus a stored latency. It fires them from FixedUpdate
 * and scores button presses by their distance from the main beat or the half-beat. Static button,
 * score, player and UI events drive it: a new game rebuilds the schedule and restarts the tracks,
 * fever mode and pausing swap drum layers chosen by the last score multiplier, and reset empties
 * the schedule. A calibration pass records taps against a separate track and saves the derived
 * latency in PlayerPrefs.
 */
using System.Collections.Generic;
using static Outfit7.Sdk.NativeInterface;
using UnityEngine;
using UnityEngine.UI;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; later copies remove themselves, so other scripts reach this
    /// component through this field.
    /// </summary>
    public static AudioManager instance;

    /// <summary>
    /// PlayerPrefs key under which MusicLatency is saved and read back in Awake.
    /// </summary>
    private static readonly string KEY = "DiscoAntLatencyOffset";

    /// <summary>
    /// Beat events are read by value when InitAudio builds the schedule, so handlers must be added
    /// before then to be called by that schedule.
    /// </summary>
    public System.Action OnStartMainBeatRange;
    public System.Action OnMainBeat;
    public System.Action OnEndMainBeatRange;
    public System.Action OnStartMidBeatRange;
    public System.Action OnMidBeat;
    public System.Action OnEndMidBeatRange;

    /// <summary>
    /// Tempo that sets beatLength; at 120 BPM one beat is 0.5 s, or 22050 samples at 44100 per
    /// second.
    /// </summary>
    public float BPM = 120;

    [Header("Calibration elements")]
    [SerializeField]
    Text CurLatency;
    [SerializeField]
    GameObject EndCalibrationHomeButton;
    [SerializeField]
    GameObject EndCalibrationRetryButton;


    /// <summary>
    /// Correction in samples added to the main track position; negative values make beat events and
    /// hit timing fall later in the track. It is shown in ms by dividing by 44.1, since 44100
    /// samples make 1000 ms.
    /// </summary>
    public int MusicLatency = 0;

    /// <summary>
    /// Calibration state: the number of taps asked for, the track position of each tap, and how
    /// many taps have been taken so far.
    /// </summary>
    public int numOfCalibrateSamples;
    public int[] CalibrateOffsets;
    public int CurrentCalibrateIndex;

    [Header("Music")]
    [Range(0f, 0.5f)]
    public float BeatOffsetFactor = 0.1f;

    public AudioSource MainTrackAS;
    /// <summary>
    /// Drum layers are started from the main track's position so they stay in time with it; which
    /// of them play depends on ScoreMultiplier.
    /// </summary>
    public AudioSource DrumsMainAndMultiplier2and3AS;
    public AudioSource DrumsFeverMultiplier2AS;
    public AudioSource DrumsFeverMultiplier3AS;
    public AudioSource DrumsFeverMultiplier4and5AS;    
    public AudioSource GameOverPartAS;
    public AudioSource CalibrationTrackAS;

    public AudioSource SFXsource;

    public AudioClip ButtonClickBackAC;
    public AudioClip ButtonClickForwardAC;
    public AudioClip EnemyAttackHighAC;
    public AudioClip EnemyAttackLowAC;
    public AudioClip EnterFeverModeAC;
    public AudioClip ExitFeverModeAC;

    public AudioSource ScoreCaptionAS;
    public AudioClip[] ScoreCaptionClipsGroovy;
    public AudioClip[] ScoreCaptionClipsPerfect;
    public AudioClip[] ScoreCaptionClipsTotally;
    public AudioClip[] ScoreCaptionClipsSweet;

    /// <summary>
    /// Length of one beat in samples at 44100 per second; it is set in InitAudio and is zero until
    /// then.
    /// </summary>
    private float beatLength;
    private float beatOffsetTime;

    private bool loaded;

    private System.Random rnd;

    /// <summary>
    /// Pending beat events; each holds its next trigger position in samples and moves on one beat
    /// after firing.
    /// </summary>
    List<AudioEvent> audioEvents;

    /// <summary>
    /// Last multiplier reported by ScoreManager; it picks the drum layers on entering fever mode
    /// and on unpause.
    /// </summary>
    int ScoreMultiplier;

    /// <summary>
    /// One scheduled callback, and the main-track sample position, latency included, at which it
    /// next fires.
    /// </summary>
    internal class AudioEvent
    {
        public System.Action OnEvent;
        public float nextTimesamples;
    }

    /// <summary>
    /// Latency as a fraction of one beat, e.g. 2205 / 22050 = 0.1; this is float division because
    /// beatLength is a float.
    /// </summary>
    public float GetMusicLatencyFactor()
    {
        return MusicLatency / beatLength;
    }

    void Awake()
    {
        // Only one instance is kept; Destroy(this) removes just the duplicate component, not its
        // GameObject.
        if (instance != null)
        {
            Destroy(this);
            return;
        }
        instance = this;

        audioEvents = new List<AudioEvent>();

        loaded = false;
        // Requests each clip's data up front; every source clip and clip field must be assigned
        // for this to succeed.
        PreloadAudioClips();
        MusicLatency = PlayerPrefs.GetInt(KEY, 0);
        // Samples to ms: 2205 / 44.1 = 50, shown as "+50ms"; the format puts a plus on positive
        // values and on zero, and a minus on negatives.
        CurLatency.text = (System.Math.Round(MusicLatency / 44.1f)).ToString("+0;-#") + ("ms");
        ScoreMultiplier = 1;
    }

    // Start is called before the first frame update
    void Start()
    {
        SplashScreen.SetProgress(74);

        // InitAudio is added before PlayMainTrack, so on a new game the schedule is rebuilt before
        // the tracks restart.
        ButtonOnClick.OnPlayNewGame += InitAudio;
        ButtonOnClick.OnSetCalibrate += Calibrate;
        ButtonOnClick.OnResetCalibration += ResetLatency;        
        ButtonOnClick.OnReset += OnReset;
        
        ScoreManager.OnEnterFeverMode += EnterFeverMode;
        GameManager.instance.OnEnemyMissed += ExitFeverMode;
        PlayerController.OnHighAttack += PlayHighAttackSFX;
        PlayerController.OnLowAttack += PlayLowAttackSFX;
        UIManager.OnCaptionSweet += PlayCaptionSFXSweet;
        UIManager.OnCaptionTotally += PlayCaptionSFXTotally;
        UIManager.OnCaptionGroovy += PlayCaptionSFXGroovy;
        UIManager.OnCaptionPerfect += PlayCaptionSFXPerfect;
        GameManager.OnPauseGame += PauseMusic;
        GameManager.OnResumeGame += UnpauseMusic;

        GameManager.instance.OnGameOver += GameOver;

        ButtonOnClick.OnPlayNewGame += PlayMainTrack;
        ButtonOnClick.OnClickForward += PlayButtonClickForward;
        ButtonOnClick.OnClickBack += PlayButtonClickBack;

        ScoreManager.OnScoreMultiplierChange += ScoreMultiplierChange;

        // Builds the first schedule right away; only OnReset empties the list, so each later
        // InitAudio without a reset in between appends another six events.
        InitAudio();
    }

    /// <summary>
    /// Playback position that all beat timing uses: raw track samples plus MusicLatency, e.g. 22050
    /// + (-1000) = 21050.
    /// </summary>
    public int GetMainTrackTimeSamples()
    {
        return MainTrackAS.timeSamples + MusicLatency;
    }

    /// <summary>
    /// Clearing loaded first stops FixedUpdate from firing events; the list and tracks are then
    /// cleared, and the multiplier goes back to 1.
    /// </summary>
    void OnReset()
    {
        loaded = false;
        audioEvents.Clear();

        MainTrackAS.Stop();
        StopAllMainTracks();
        StopAllFeverTracks();
        GameOverPartAS.Stop();

        CalibrationTrackAS.Stop();

        ScoreMultiplier = 1;
    }

    void InitAudio()
    {
        // Samples per beat: 60 / 120 * 44100 = 22050.
        beatLength = ((60f / BPM) * 44100f);
        // In seconds, e.g. 0.5 s times 0.1 = 0.05.
        beatOffsetTime = ((beatLength / 44100f) * BeatOffsetFactor);

        // The schedule starts from beat 1: at 120 BPM and factor 0.1 the main window opens at
        // 19845, hits at 22050 and closes at 24255 samples.
        audioEvents.Add(new AudioEvent() { OnEvent = OnStartMainBeatRange, nextTimesamples = ((1f - BeatOffsetFactor) * beatLength) });
        audioEvents.Add(new AudioEvent() { OnEvent = OnMainBeat, nextTimesamples = (1f * beatLength) });
        audioEvents.Add(new AudioEvent() { OnEvent = OnEndMainBeatRange, nextTimesamples = ((1f + BeatOffsetFactor) * beatLength) });

        // Half-beat events sit at 1.5 beats: 30870, 33075 and 35280 samples.
        audioEvents.Add(new AudioEvent() { OnEvent = OnStartMidBeatRange, nextTimesamples = ((1.5f - BeatOffsetFactor) * beatLength) });
        audioEvents.Add(new AudioEvent() { OnEvent = OnMidBeat, nextTimesamples = (1.5f * beatLength) });
        audioEvents.Add(new AudioEvent() { OnEvent = OnEndMidBeatRange, nextTimesamples = ((1.5f + BeatOffsetFactor) * beatLength) });
        
        // Enables the event loop in FixedUpdate.
        loaded = true;
    }

    public float GetBeatOffset()
    {
        return beatOffsetTime;
    }


    /// <summary>
    /// Folds the press position to its distance from the nearest whole beat and scales it by the
    /// window half-width; 1 is dead on, 0 is the window edge, and negative values fall outside the
    /// window.
    /// </summary>
    public float BeatHitAccuracy(int timeSamplesOnButtonPress)
    {
        float beatHitOffset = (timeSamplesOnButtonPress % beatLength);
        // Past the half-beat the press is nearer the next beat, so the distance is measured
        // backwards: 21600 % 22050 = 21600 becomes 450.
        if (beatHitOffset > (beatLength / 2))
        {
            beatHitOffset = beatLength - beatHitOffset;
        }

        // For example, 450 samples off gives 1 - 450 / 2205 ≈ 0.80.
        float accuracy = 1f - (beatHitOffset / (beatLength * BeatOffsetFactor));
        return accuracy;
    }

    /// <summary>
    /// Uses the same scale as BeatHitAccuracy, but measures from the half-beat point.
    /// </summary>
    public float MidBeatHitAccuracy(int timeSamplesOnButtonPress)
    {
        float beatHitOffset = (timeSamplesOnButtonPress % beatLength);
        
        // For example, 33500 % 22050 = 11450 and |11450 - 11025| = 425, giving 1 - 425 / 2205 ≈
        // 0.81.
        beatHitOffset = Mathf.Abs(beatHitOffset - (beatLength / 2f));
        
        float accuracy = 1f - (beatHitOffset / (beatLength * BeatOffsetFactor));
        
        return accuracy;
        
    }

    /// <summary>
    /// Runs on the fixed timestep, so an event fires on the first step after the track passes its
    /// position.
    /// </summary>
    void FixedUpdate()
    {        
        if (loaded == false)
        {
            return;
        }

        for(int i = 0; i < audioEvents.Count; i++)
        {            
            // Each event fires at most once per step and then moves one beat ahead; if playback
            // jumped several beats, it catches up one beat per step.
            if(audioEvents[i].nextTimesamples < GetMainTrackTimeSamples())
            {
                if(audioEvents[i].OnEvent != null)
                {
                    // The delegate was copied when InitAudio ran; it is null if no handler existed
                    // at that time.
                    audioEvents[i].OnEvent();
                }
                audioEvents[i].nextTimesamples += beatLength;
            }
        }
    }

    /// <summary>
    /// Starts the calibration track and counts taps through AddCalibrateValue. StopCalibrate,
    /// called after the last tap or on a return to the menu, unsubscribes both handlers.
    /// </summary>
    void Calibrate()
    {
        CalibrationTrackAS.Play();
        ButtonOnClick.calibratePressed = false;
        ButtonOnClick.OnCalibrate += AddCalibrateValue;
        ButtonOnClick.OnReturnToMainMenu += StopCalibrate;
        // A fresh array each time, so taps from an earlier run are dropped.
        CalibrateOffsets = new int[numOfCalibrateSamples];
        CurrentCalibrateIndex = 0;
        UIManager.instance.SetCalibrateText("Tap the button to the beat \n" + numOfCalibrateSamples + ((numOfCalibrateSamples == 1) ? " time." : " times."));
    }

    void AddCalibrateValue()
    {
        // Records the raw calibration track position; latency is not applied here.
        CalibrateOffsets[CurrentCalibrateIndex] = CalibrationTrackAS.timeSamples;
        CurrentCalibrateIndex++;
        UIManager.instance.SetCalibrateText("Tap the button to the beat \n" + (numOfCalibrateSamples - CurrentCalibrateIndex) + (((numOfCalibrateSamples - CurrentCalibrateIndex) == 1) ? " time." : " times."));
        // After the last tap StopCalibrate unsubscribes, so further taps are not recorded.
        if (CurrentCalibrateIndex >= CalibrateOffsets.Length)
        {
            StopCalibrate();
            return;
        }
    }

    void StopCalibrate()
    {
        CalibrationTrackAS.Stop();

        ButtonOnClick.OnCalibrate -= AddCalibrateValue;
        ButtonOnClick.OnReturnToMainMenu -= StopCalibrate;

        // Leaving early keeps the previously saved latency unchanged.
        if (CurrentCalibrateIndex < CalibrateOffsets.Length) //if not finished, return
        {
            return;
        }

        float avg = 0;
        // Each tap is expected one beat after the previous one; the whole beat of the first tap is
        // the base.
        int floorMainBeat = (int)(CalibrateOffsets[0] / beatLength);
        for (int i = 0; i < CalibrateOffsets.Length; i++)
        {
            // Offset from the expected beat: taps at 23000, 45100 and 67200 with 22050 per beat
            // give floor 1 and offsets 950, 1000 and 1050.
            CalibrateOffsets[i] = (int)(CalibrateOffsets[i] - ((floorMainBeat * beatLength) + (i * beatLength)));

            // Consecutive offsets more than half a beat apart are treated as a failed run; the
            // latency is reset to 0 and saved, and only the retry button is shown.
            if((i > 0) && Mathf.Abs(CalibrateOffsets[i] - CalibrateOffsets[i-1]) > (beatLength / 2))
            {
                UIManager.instance.ShowCalibrationDoneCanvas("There was an error during calibration. Try again!");
                EndCalibrationHomeButton.SetActive(false);
                EndCalibrationRetryButton.SetActive(true);
                MusicLatency = 0;
                PlayerPrefs.SetInt(KEY, MusicLatency);
                // This text has no sign format, so it shows "0ms".
                CurLatency.text = (System.Math.Round(MusicLatency / 44.1f)) + ("ms");
                return;
            }
            avg += CalibrateOffsets[i];
        }
        avg /= CalibrateOffsets.Length;
        // Latency is one beat minus the average offset: 22050 - 1000 = 21050.
        MusicLatency = Mathf.RoundToInt(beatLength - avg);

        // One wrap by a beat brings most results into the range 0 to beatLength.
        if(MusicLatency > beatLength)
        {
            MusicLatency -= (int)beatLength;
        }
        else if(MusicLatency < 0)
        {
            MusicLatency += (int)beatLength;
        }

        // A result still outside 0 to beatLength after one wrap is treated as a failed
        // calibration.
        if (MusicLatency > beatLength || MusicLatency < 0)
        {
            UIManager.instance.ShowCalibrationDoneCanvas("There was an error during calibration. Try again!");
            MusicLatency = 0;
            EndCalibrationHomeButton.SetActive(false);
            EndCalibrationRetryButton.SetActive(true);
        }
        else
        {
            UIManager.instance.ShowCalibrationDoneCanvas("Calibration complete!");
            EndCalibrationHomeButton.SetActive(true);
            EndCalibrationRetryButton.SetActive(false);
        }

        // Values above 5000 samples (about 113 ms) are shifted down one beat, so 21050 becomes
        // -1000, a negative correction.
        if (MusicLatency > 5000)
            MusicLatency -= (int)beatLength;

        PlayerPrefs.SetInt(KEY, MusicLatency);
        // -1000 / 44.1 rounds to -23, shown as "-23ms".
        CurLatency.text = (System.Math.Round(MusicLatency / 44.1f)).ToString ("+0;-#") + ("ms");
    }

    /// <summary>
    /// Clears the correction, saves it, and shows "+0ms".
    /// </summary>
    public void ResetLatency()
    {
        MusicLatency = 0;
        PlayerPrefs.SetInt(KEY, MusicLatency);
        CurLatency.text = (System.Math.Round(MusicLatency / 44.1f)).ToString("+0;-#") + ("ms");
    }

    /// <summary>
    /// Restarts the drum layers for the current multiplier from the main track's position. A
    /// multiplier of 1 gives the base drums; 2 and 3 also add their own layer at half volume. 4 and
    /// 5 use only the shared top layer, and any other value leaves no drums playing.
    /// </summary>
    void EnterFeverMode()
    {
        StopAllMainTracks();
        StopAllFeverTracks();
        switch (ScoreMultiplier) // at 2 or 3, play more drums too
        {
            case 1:
                if (DrumsMainAndMultiplier2and3AS.isPlaying == false)
                {
                    DrumsMainAndMultiplier2and3AS.timeSamples = MainTrackAS.timeSamples;
                    DrumsMainAndMultiplier2and3AS.Play();
                }
                break;
            case 2:


                if (DrumsMainAndMultiplier2and3AS.isPlaying == false)
                {
                    DrumsMainAndMultiplier2and3AS.timeSamples = MainTrackAS.timeSamples;
                    DrumsMainAndMultiplier2and3AS.Play();
                }

                if (DrumsFeverMultiplier2AS.isPlaying == false)
                {
                    DrumsFeverMultiplier2AS.volume = 0.5f;
                    DrumsFeverMultiplier2AS.timeSamples = MainTrackAS.timeSamples;
                    DrumsFeverMultiplier2AS.Play();
                }
                
                break;
            case 3:
                if (DrumsMainAndMultiplier2and3AS.isPlaying == false)
                {
                    DrumsMainAndMultiplier2and3AS.timeSamples = MainTrackAS.timeSamples;
                    DrumsMainAndMultiplier2and3AS.Play();
                }

                if (DrumsFeverMultiplier3AS.isPlaying == false)
                {
                    DrumsFeverMultiplier3AS.volume = 0.5f;
                    DrumsFeverMultiplier3AS.timeSamples = MainTrackAS.timeSamples;
                    DrumsFeverMultiplier3AS.Play();
                }
                break;
            case 4:
                if (DrumsFeverMultiplier4and5AS.isPlaying == false)
                {
                    DrumsFeverMultiplier4and5AS.timeSamples = MainTrackAS.timeSamples;
                    DrumsFeverMultiplier4and5AS.Play();
                }
                break;
            case 5:
                if (DrumsFeverMultiplier4and5AS.isPlaying == false)
                {
                    DrumsFeverMultiplier4and5AS.timeSamples = MainTrackAS.timeSamples;
                    DrumsFeverMultiplier4and5AS.Play();
                }
                break;
        }

        // Plays only when the app's sound-effects setting is on; SFXsource is shared, so each
        // sound sets its own volume first.
        if (GameManager.O7VesselInterface.Application.GetSfxEnabled() == true)
        {
            SFXsource.volume = 0.5f;
            SFXsource.PlayOneShot(EnterFeverModeAC);
        }
    }

    /// <summary>
    /// Drops every fever layer and returns to the base drums, synced to the main track.
    /// </summary>
    void ExitFeverMode()
    {
        StopAllMainTracks();
        StopAllFeverTracks();
        DrumsMainAndMultiplier2and3AS.timeSamples = MainTrackAS.timeSamples;
        DrumsMainAndMultiplier2and3AS.Play();

        if (GameManager.O7VesselInterface.Application.GetSfxEnabled() == true)
        {
            SFXsource.volume = 1f;
            SFXsource.PlayOneShot(ExitFeverModeAC);
        }
        
    }

    /// <summary>
    /// Beat length in seconds: 22050 / 44100 = 0.5.
    /// </summary>
    public float GetBeatLengthTime()
    {
        return beatLength / (44100f);
    }

    /// <summary>
    /// Position within a two-beat cycle, from 0 to 1, using the raw track position without latency:
    /// 33075 % 44100 / 44100 = 0.75.
    /// </summary>
    public float GetNormalizedPlayerAnimationTime()
    {
        return (MainTrackAS.timeSamples % (beatLength * 2)) / (beatLength * 2);
    }

    void PlayHighAttackSFX()
    {
        if (GameManager.O7VesselInterface.Application.GetSfxEnabled() == true)
        {
            SFXsource.volume = 1f;
            SFXsource.PlayOneShot(EnemyAttackHighAC);
        }
    }
    void PlayLowAttackSFX()
    {
        if (GameManager.O7VesselInterface.Application.GetSfxEnabled() == true)
        {
            SFXsource.volume = 1f;
            SFXsource.PlayOneShot(EnemyAttackLowAC);
        }
    }

    void PlayCaptionSFXSweet()
    {
        // Random.Range with int bounds excludes the maximum, so any clip in the array can be
        // picked.
        int randomIndex = Random.Range(0, ScoreCaptionClipsSweet.Length);
        if (GameManager.O7VesselInterface.Application.GetSfxEnabled() == true)
        {
            ScoreCaptionAS.PlayOneShot(ScoreCaptionClipsSweet[randomIndex]);
        }
    }

    void PlayCaptionSFXTotally()
    {
        int randomIndex = Random.Range(0, ScoreCaptionClipsTotally.Length);
        if (GameManager.O7VesselInterface.Application.GetSfxEnabled() == true)
        {
            ScoreCaptionAS.PlayOneShot(ScoreCaptionClipsTotally[randomIndex]);
        }
    }

    void PlayCaptionSFXGroovy()
    {
        int randomIndex = Random.Range(0, ScoreCaptionClipsGroovy.Length);
        if (GameManager.O7VesselInterface.Application.GetSfxEnabled() == true)
        {
            ScoreCaptionAS.PlayOneShot(ScoreCaptionClipsGroovy[randomIndex]);
        }
    }

    void PlayCaptionSFXPerfect()
    {
        int randomIndex = Random.Range(0, ScoreCaptionClipsPerfect.Length);
        if (GameManager.O7VesselInterface.Application.GetSfxEnabled() == true)
        {
            ScoreCaptionAS.PlayOneShot(ScoreCaptionClipsPerfect[randomIndex]);
        }
    }

    /// <summary>
    /// Stops the earlier drum layers and the game-over part, then starts the main track and aligns
    /// the base drums to it.
    /// </summary>
    void PlayMainTrack()
    {
        StopAllMainTracks();
        StopAllFeverTracks();
        GameOverPartAS.Stop();
        MainTrackAS.Play();
        DrumsMainAndMultiplier2and3AS.timeSamples = MainTrackAS.timeSamples;
        DrumsMainAndMultiplier2and3AS.Play();
    }

    /// <summary>
    /// Only the main track is paused; the drum layers are stopped and rebuilt from its position on
    /// resume.
    /// </summary>
    void PauseMusic()
    {
        MainTrackAS.Pause();
        StopAllMainTracks();
        StopAllFeverTracks();
    }

    void UnpauseMusic()
    {
        MainTrackAS.UnPause();
        // Uses the same layer choice as EnterFeverMode, but starts each layer without checking
        // isPlaying and also sets the 4-and-5 layer to half volume.
        switch(ScoreMultiplier)
        {
            case 1:

                DrumsMainAndMultiplier2and3AS.timeSamples = MainTrackAS.timeSamples;
                DrumsMainAndMultiplier2and3AS.Play();
                
                break;
            case 2:

                DrumsMainAndMultiplier2and3AS.timeSamples = MainTrackAS.timeSamples;
                DrumsMainAndMultiplier2and3AS.Play();
                

                DrumsFeverMultiplier2AS.volume = 0.5f;
                DrumsFeverMultiplier2AS.timeSamples = MainTrackAS.timeSamples;
                DrumsFeverMultiplier2AS.Play();
                
                break;
            case 3:

                DrumsMainAndMultiplier2and3AS.timeSamples = MainTrackAS.timeSamples;
                DrumsMainAndMultiplier2and3AS.Play();
                

                DrumsFeverMultiplier3AS.volume = 0.5f;
                DrumsFeverMultiplier3AS.timeSamples = MainTrackAS.timeSamples;
                DrumsFeverMultiplier3AS.Play();
                

                break;
            case 4:
                DrumsFeverMultiplier4and5AS.volume = 0.5f;
                DrumsFeverMultiplier4and5AS.timeSamples = MainTrackAS.timeSamples;
                DrumsFeverMultiplier4and5AS.Play();
                break;
            case 5:

                DrumsFeverMultiplier4and5AS.volume = 0.5f;
                DrumsFeverMultiplier4and5AS.timeSamples = MainTrackAS.timeSamples;
                DrumsFeverMultiplier4and5AS.Play();
                
                break;
        }
    }

    /// <summary>
    /// Swaps the drums for the game-over part, started at the main track's position; the main track
    /// is not stopped here.
    /// </summary>
    void GameOver()
    {
        StopAllFeverTracks();
        StopAllMainTracks();
        GameOverPartAS.timeSamples = MainTrackAS.timeSamples;
        GameOverPartAS.Play();

        if (GameManager.O7VesselInterface.Application.GetSfxEnabled() == true)
        {
            SFXsource.volume = 0.5f;
            SFXsource.PlayOneShot(EnterFeverModeAC);
        }
    }

    void PlayButtonClickBack()
    {
        if (GameManager.O7VesselInterface.Application.GetSfxEnabled() == true)
        {
            SFXsource.volume = 1f;
            SFXsource.PlayOneShot(ButtonClickBackAC);
        }
    }

    void PlayButtonClickForward()
    {
        if (GameManager.O7VesselInterface.Application.GetSfxEnabled() == true)
        {
            SFXsource.volume = 1f;
            SFXsource.PlayOneShot(ButtonClickForwardAC);
        }
    }

    /// <summary>
    /// LoadAudioData asks each clip to load its audio ahead of first play.
    /// </summary>
    void PreloadAudioClips()
    {
        MainTrackAS.clip.LoadAudioData();
        DrumsMainAndMultiplier2and3AS.clip.LoadAudioData();
        DrumsFeverMultiplier2AS.clip.LoadAudioData();
        DrumsFeverMultiplier3AS.clip.LoadAudioData();
        DrumsFeverMultiplier4and5AS.clip.LoadAudioData();
        GameOverPartAS.clip.LoadAudioData();

        ButtonClickBackAC.LoadAudioData();
        ButtonClickForwardAC.LoadAudioData();
        EnemyAttackHighAC.LoadAudioData();
        EnemyAttackLowAC.LoadAudioData();
        EnterFeverModeAC.LoadAudioData();
        ExitFeverModeAC.LoadAudioData();

        for (int i = 0; i < ScoreCaptionClipsGroovy.Length; i++)
        {
            ScoreCaptionClipsGroovy[i].LoadAudioData();
        }
        for (int i = 0; i < ScoreCaptionClipsPerfect.Length; i++)
        {
            ScoreCaptionClipsPerfect[i].LoadAudioData();
        }
        for (int i = 0; i < ScoreCaptionClipsTotally.Length; i++)
        {
            ScoreCaptionClipsTotally[i].LoadAudioData();
        }
        for (int i = 0; i < ScoreCaptionClipsSweet.Length; i++)
        {
            ScoreCaptionClipsSweet[i].LoadAudioData();
        }
    }

    /// <summary>
    /// Stops the three fever layers; StopAllMainTracks stops only the base drums and leaves
    /// MainTrackAS running.
    /// </summary>
    void StopAllFeverTracks()
    {        
        DrumsFeverMultiplier2AS.Stop();
        DrumsFeverMultiplier3AS.Stop();
        DrumsFeverMultiplier4and5AS.Stop();
    }

    void StopAllMainTracks()
    {
        DrumsMainAndMultiplier2and3AS.Stop();
    }

    /// <summary>
    /// The value is only stored; it takes effect at the next EnterFeverMode or UnpauseMusic.
    /// </summary>
    void ScoreMultiplierChange(int newScoreMultiplier)
    {
        ScoreMultiplier = newScoreMultiplier;
    }
}
