/*
 * Shows one screen at a time by switching seven canvases, keeping the in-game canvas visible
 * beneath the pause and game-won screens, and fills score and highscore texts from ScoreManager.
 * Start wires button, score and game-over events to these methods, opens the main menu and fills
 * the texts before hiding the splash screen. Per-wave accuracy picks one of four score captions,
 * replays its animation and raises a matching static event.
 */
using UnityEngine;
using UnityEngine.UI;
using Outfit7.Sdk;

public class UIManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; later ones leave it unchanged but stay alive.
    /// </summary>
    public static UIManager instance;
    [Header("Canvases")]
    public GameObject settingsCanvas;
    public GameObject calibrateCanvas;
    public GameObject calibrationDoneCanvas;
    public GameObject mainMenuCanvas;
    public GameObject inGameCanvas;
    public GameObject pausedGameCanvas;
    public GameObject gameWonCanvas;

    [Header("Text fields")]
    public Text inGameScoreText;

    public Text gameWonScoreText;
    public Text gameWonHighscoreText;
    public Text mainMenuHighscoreText;

    public Text calibrateText;
    public Text calibrateDoneText;
    public Text gameWonText;

    [Header("Score captions")]
    public GameObject ScoreCaptionPerfect;
    /// <summary>
    /// Animation components fetched from the caption objects in Start; the Stop and Play calls in
    /// UpdateScoreCaption rely on them.
    /// </summary>
    private Animation perfectAnim;
    public Image ScoreCaptionGroovy;
    private Animation groovyAnim;
    public Image ScoreCaptionTotally;
    private Animation totallyAnim;
    public Image ScoreCaptionSweet;
    private Animation sweetAnim;

    [Header("Other")]
    public GameObject glowTile;

    [SerializeField]
    private Animator scoreAnim;

    public static System.Action OnCaptionSweet;
    public static System.Action OnCaptionTotally;
    public static System.Action OnCaptionGroovy;
    public static System.Action OnCaptionPerfect;

    void Awake()
    {
        if(instance == null)
        {
            instance = this;
        }
    }

    void Start()
    {
        // Runs in Start, after every Awake, so ScoreManager.instance, set in its Awake, is
        // available for the text updates below.
        NativeInterface.SplashScreen.SetProgress(75);

        perfectAnim = ScoreCaptionPerfect.GetComponent<Animation>();
        groovyAnim = ScoreCaptionGroovy.GetComponent<Animation>();
        totallyAnim = ScoreCaptionTotally.GetComponent<Animation>();
        sweetAnim = ScoreCaptionSweet.GetComponent<Animation>();



        // Resume uses the same in-game view as starting a new game.
        ButtonOnClick.OnPlayNewGame += ShowInGameCanvas;
        ButtonOnClick.OnReturnToMainMenu += ShowMainMenuCanvas;
        ButtonOnClick.OnPauseGame += ShowPausedGameCanvas;
        ButtonOnClick.OnResumeGame += ShowInGameCanvas;
        ButtonOnClick.OnSetSettings += ShowSettingsCanvas;
        ButtonOnClick.OnSetCalibrate += ShowCalibrateCanvas;
        // Reset goes back to the main menu, which also refreshes the highscore text.
        ButtonOnClick.OnReset += ShowMainMenuCanvas;
        ScoreManager.OnUpdateUIScore += UpdateScoreText;
        ScoreManager.OnUpdateUIHighscore += UpdateHighscoreText;
        ScoreManager.OnUpdateUIScoreCaption += UpdateScoreCaption;

        // ScoreManager adds its game-over handler in Awake, earlier than this, so the highscore is
        // already updated when the won screen compares score and highscore.
        GameManager.instance.OnGameOver += ShowGameWonCanvas;

        ShowMainMenuCanvas();

        UpdateScoreText();
        UpdateHighscoreText();

        NativeInterface.SplashScreen.SetProgress(100);
        NativeInterface.SplashScreen.Hide();
    }


    /// <summary>
    /// Every Show method sets all seven canvases, so a new canvas must be added to each of them.
    /// </summary>
    public void ShowMainMenuCanvas()
    {
        UpdateHighscoreText();

        this.mainMenuCanvas.SetActive(true);
        this.inGameCanvas.SetActive(false);
        this.pausedGameCanvas.SetActive(false);
        this.gameWonCanvas.SetActive(false);
        this.settingsCanvas.SetActive(false);
        this.calibrateCanvas.SetActive(false);
        this.calibrationDoneCanvas.SetActive(false);
    }

    public void ShowSettingsCanvas()
    {
        UpdateHighscoreText();

        this.mainMenuCanvas.SetActive(false);
        this.inGameCanvas.SetActive(false);
        this.pausedGameCanvas.SetActive(false);
        this.gameWonCanvas.SetActive(false);
        this.settingsCanvas.SetActive(true);
        this.calibrateCanvas.SetActive(false);
        this.calibrationDoneCanvas.SetActive(false);
    }
    
    public void ShowCalibrateCanvas()
    {
        UpdateHighscoreText();

        this.mainMenuCanvas.SetActive(false);
        this.inGameCanvas.SetActive(false);
        this.pausedGameCanvas.SetActive(false);
        this.gameWonCanvas.SetActive(false);
        this.settingsCanvas.SetActive(false);
        this.calibrateCanvas.SetActive(true);
        this.calibrationDoneCanvas.SetActive(false);
    }

    public void ShowInGameCanvas()
    {
        UpdateScoreText();

        this.mainMenuCanvas.SetActive(false);
        this.inGameCanvas.SetActive(true);
        this.pausedGameCanvas.SetActive(false);
        this.gameWonCanvas.SetActive(false);
        this.settingsCanvas.SetActive(false);
        this.calibrateCanvas.SetActive(false);
        this.calibrationDoneCanvas.SetActive(false);
    }

    /// <summary>
    /// Leaves the in-game canvas on so the pause screen overlays the running game view.
    /// </summary>
    public void ShowPausedGameCanvas()
    {
        this.mainMenuCanvas.SetActive(false);
        this.inGameCanvas.SetActive(true);
        this.pausedGameCanvas.SetActive(true);
        this.gameWonCanvas.SetActive(false);
        this.settingsCanvas.SetActive(false);
        this.calibrateCanvas.SetActive(false);
        this.calibrationDoneCanvas.SetActive(false);
    }

    /// <summary>
    /// Texts are refreshed before the canvas is turned on so it opens with current values.
    /// </summary>
    public void ShowGameWonCanvas()
    {
        UpdateScoreText();
        UpdateHighscoreText();
        UpdateGameWonText();

        this.mainMenuCanvas.SetActive(false);
        this.inGameCanvas.SetActive(true);
        this.pausedGameCanvas.SetActive(false);
        this.gameWonCanvas.SetActive(true);
        this.settingsCanvas.SetActive(false);
        this.calibrateCanvas.SetActive(false);
        this.calibrationDoneCanvas.SetActive(false);
    }

    /// <summary>
    /// Shows a caller-given message on the calibration-done screen.
    /// </summary>
    public void ShowCalibrationDoneCanvas(string text)
    {
        this.mainMenuCanvas.SetActive(false);
        this.inGameCanvas.SetActive(false);
        this.pausedGameCanvas.SetActive(false);
        this.gameWonCanvas.SetActive(false);
        this.settingsCanvas.SetActive(false);
        this.calibrateCanvas.SetActive(false);
        this.calibrationDoneCanvas.SetActive(true);
        this.calibrateDoneText.text = text;
    }

    void UpdateScoreText()
    {
        // Both labels are written even when hidden so whichever screen opens next shows the
        // current score.
        this.inGameScoreText.text = ScoreManager.instance.GetScore().ToString();
        this.gameWonScoreText.text = ScoreManager.instance.GetScore().ToString();
        
        // Triggers only while the score object is active in the hierarchy, since this also runs
        // while other screens are up; the iPhone X trigger is chosen for that narrow screen.
        if (scoreAnim.gameObject.activeInHierarchy)
        {
            if (NarrowScreensUIMan.UsingIPhoneX)
            {
                scoreAnim.SetTrigger("iphoneX");
            }
            else
            {
                scoreAnim.SetTrigger("normal");
            }
        }
    }

    void UpdateHighscoreText()
    {
        this.mainMenuHighscoreText.text = "Highscore: " + ScoreManager.instance.GetHighscore().ToString();
        this.gameWonHighscoreText.text = "Highscore: " + ScoreManager.instance.GetHighscore().ToString();
    }

    void UpdateGameWonText()
    {
        // Equality is enough because ScoreManager raises the highscore to the final score on game
        // over whenever the score is at least as high.
        if (ScoreManager.instance.GetScore() == ScoreManager.instance.GetHighscore())
        {
            this.gameWonText.text = "New highscore!";
        }
        else
        {
            this.gameWonText.text = "Score:";
        }
    }

    public void SetCalibrateText(string newText)
    {
        this.calibrateText.text = newText;
    }

    void UpdateScoreCaption (float accuracy)
    {
        // Lower bounds are exclusive: 0.95 gives Perfect, 0.9 or 0.75 Groovy, 0.45 Totally, 0.1
        // Sweet, and 0 or less shows nothing.
        if (accuracy > 0.9f)
        {
            
            // Stopping first restarts the animation from the beginning if it is still playing from
            // an earlier wave.
            perfectAnim.Stop();
            perfectAnim.Play();
            
            if (OnCaptionPerfect != null)
            {
                OnCaptionPerfect();
            }
        }
        else if (accuracy > 0.6f)
        {
            groovyAnim.Stop();
            groovyAnim.Play();
            if (OnCaptionGroovy != null)
            {
                OnCaptionGroovy();
            }
        }
        else if (accuracy > 0.3f)
        {
            totallyAnim.Stop();
            totallyAnim.Play();
            if (OnCaptionTotally != null)
            {
                OnCaptionTotally();
            }
        }
        else if (accuracy > 0.0f)
        {
            sweetAnim.Stop();
            sweetAnim.Play();
            if (OnCaptionSweet != null)
            {
                OnCaptionSweet();
            }
        }
    }
}
