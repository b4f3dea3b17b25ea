/*
 * Moves the player right at one enemy spacing per beat, keeping its run animation locked to the
 * music, and on a scoring button press slides it to the enemy and plays an attack. Awake
 * subscribes to new-game, reset and game-over events. Init, on each new game, sets speed and
 * subscribes to per-run events that OnReset removes, so the two must stay paired. Update either
 * walks or runs the attack slide, and the enemy-missed and wave-end handlers return the player to
 * walking.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PlayerController : MonoBehaviour
{

    public static System.Action OnHighAttack;
    public static System.Action OnLowAttack;

    [Header("To be adjusted on narrow screens")]
    [SerializeField]
    private GameObject AntModel;
    private Vector3 InitAntModelLocalPosition;

    /// <summary>
    /// Seconds the slide to the enemy takes, taken from the beat offset; LerpTimer runs from 0 to 1
    /// over it, and a value of 1 means no slide is running.
    /// </summary>
    private float AttackLerpTime;
    private float LerpTimer;

    private float PlayerSpeed;

    private Vector3 InitAttackPosition;
    private Vector3 TargetAttackPosition;
    private bool Walking;

    private Animator Anim;

    private bool resetting;

    private Vector3 InitPlayerPosition;

    private bool orangeButtonHeldDown;
    private bool blueButtonHeldDown;

    void Awake()
    {
        ButtonOnClick.OnPlayNewGame += Init;
        ButtonOnClick.OnReset += OnReset;
        GameManager.instance.OnGameOver += OnGameOver;

        this.Anim = GetComponentInChildren<Animator>();
        LerpTimer = 1.0f;

        InitPlayerPosition = transform.position;
        resetting = false;

        InitAntModelLocalPosition = AntModel.transform.localPosition;
    }

    void Init()
    {
        // Adds to the position OnReset restored, so a reset must come between runs or the shift
        // accumulates; the shift is the enemy spacing scaled by the audio latency factor.
        gameObject.transform.position += Vector3.right * GameManager.instance.distance * AudioManager.instance.GetMusicLatencyFactor();
        AttackLerpTime = AudioManager.instance.GetBeatOffset();
        LerpTimer = 1.0f;
        // Spacing divided by seconds per beat: at 120 BPM a beat lasts 0.5 s, so a spacing of 2
        // gives 4 units per second, one enemy per beat.
        PlayerSpeed = GameManager.instance.distance / (60.0f / AudioManager.instance.BPM);

        Walking = true;

        GameManager.instance.OnEnemyMissed += EnemyMissed;

        ScoreManager.OnEnterFeverMode += EnterFeverMode;
        ScoreManager.OnExitFeverMode += ExitFeverMode;
        GameManager.instance.OnWaveEnd += OnWaveEnd;

        resetting = false;
    }

    void OnReset ()
    {
        resetting = true;

        transform.position = InitPlayerPosition;

        AntModel.transform.localPosition = InitAntModelLocalPosition;
        // Rebind returns the animator to its default state so the next run starts from default
        // parameters.
        Anim.Rebind();

        GameManager.instance.OnEnemyMissed -= EnemyMissed;

        ScoreManager.OnEnterFeverMode -= EnterFeverMode;
        ScoreManager.OnExitFeverMode -= ExitFeverMode;
        GameManager.instance.OnWaveEnd -= OnWaveEnd;

    }

    void OnGameOver ()
    {
        Walking = false;
        Anim.SetBool("won", true);

        if (NarrowScreensUIMan.UsingS8 || NarrowScreensUIMan.UsingIPhoneX)
        {
            AntModel.transform.localPosition = new Vector3(0.2f, AntModel.transform.localPosition.y, AntModel.transform.localPosition.z);
        }
    }

    void Update ()
    {
        if (resetting)
        {
            return;
        }

        if (Walking)
        {
            // The walk cycle follows the music position rather than its own clock, so steps stay
            // on the beat.
            Anim.ForceStateNormalizedTime(AudioManager.instance.GetNormalizedPlayerAnimationTime());

            transform.Translate(Vector3.right * PlayerSpeed * Time.deltaTime);
        }
        else if (!Walking)
        {
            if (LerpTimer < 1.0f)
            {
                // Example: a 0.25 s slide at 60 fps adds about 0.067 per frame and ends after
                // about 15 frames; clamping to 1 lands exactly on the enemy's x.
                LerpTimer += Time.deltaTime / AttackLerpTime;
                if(LerpTimer > 1.0f)
                {
                    LerpTimer = 1.0f;
                }
                gameObject.transform.position = Vector3.Lerp(InitAttackPosition, TargetAttackPosition, LerpTimer);
            }
            return;
        }
    }

    private void OnWaveEnd ()
    {
        
        Walking = true;

        this.Anim.ResetTrigger("missed");
        this.Anim.SetInteger ("lowAttack", 0);
        this.Anim.SetInteger("highAttack", 0);
        this.Anim.SetTrigger("running");
    }

    private void EnemyMissed()
    {
        Walking = true;
        this.Anim.SetInteger("lowAttack", 0);
        this.Anim.SetInteger("highAttack", 0);
        this.Anim.SetTrigger("missed");

    }

    public void OrangeButtonDown(BaseEventData eventData)
    {
        // Ignores repeats until the button is released, so holding it counts as one press.
        if (orangeButtonHeldDown)
        {
            return;
        }

        if (OnHighAttack != null)
        {
            OnHighAttack();
        }

        HandleInput(AttackType.orange);
        orangeButtonHeldDown = true;
    }

    public void OrangeButtonUp(BaseEventData eventData)
    {
        orangeButtonHeldDown = false;
    }

    public void BlueButtonDown(BaseEventData eventData)
    {
        if (blueButtonHeldDown)
        {
            return;
        }

        if (OnLowAttack != null)
        {
            OnLowAttack();
        }
        HandleInput(AttackType.blue);
        blueButtonHeldDown = true;
    }

    public void BlueButtonUp(BaseEventData eventData)
    {
        blueButtonHeldDown = false;
    }

    private void HandleInput(AttackType attackType)
    {
        // Sampled before any check so the hit timing reflects the moment of the press, not later
        // work.
        int timeSamplesOnButtonPress = AudioManager.instance.GetMainTrackTimeSamples();

        if (GameManager.instance.GetCurrentEnemy() == null)
        {
            return;
        }

        if (!TutorialManager.instance.IsCorrectButton(attackType))
        {
            return;
        }


        this.InitAttackPosition = gameObject.transform.position;
        this.TargetAttackPosition = new Vector3(GameManager.instance.GetCurrentEnemy().transform.position.x, this.InitAttackPosition.y, this.InitAttackPosition.z);

        // If hit regardless of high or low
        if (GameManager.instance.HitEnemy(attackType, timeSamplesOnButtonPress))
        {
            this.LerpTimer = 0.0f;

            Walking = false;

            this.Anim.SetInteger("lowAttack", 0);
            this.Anim.SetInteger("highAttack", 0);
            if (attackType == AttackType.orange)
            {
                this.Anim.SetTrigger("attacksHigh");
                // Random.Range with integer bounds excludes the maximum, so one of the variants 1
                // to 3 is picked.
                this.Anim.SetInteger("highAttack", UnityEngine.Random.Range(1, 4));
            }
            else
            {
                this.Anim.SetTrigger("attacksLow");
                this.Anim.SetInteger("lowAttack", UnityEngine.Random.Range(1, 4));
            }

        }

        // Runs whether or not the hit scored, so any press accepted during a beat window moves the
        // tutorial on.
        if (TutorialManager.instance.IsBeat)
        {
            TutorialManager.instance.ResumeTutorial();
        }
        
    }

    private void EnterFeverMode()
    {
        this.Anim.SetFloat("blendMove", 1.0f);
    }

    private void ExitFeverMode()
    {
        this.Anim.SetFloat("blendMove", 0.0f);
    }

}
