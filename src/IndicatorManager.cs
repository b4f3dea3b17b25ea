/*
 * Shows the rhythm indicator's bars. On a new game the level data is flattened into two colour
 * slots per beat, main then mid, and each main or mid beat shows the next non-empty slot as a pair
 * of bars placed symmetrically on either side of the indicator. Bars come from a pool made in
 * Awake and slide toward the centre every frame at a speed based on the BPM. When the front pair
 * comes within MeetingDistanceFromCenter, both bars return to the pool and a glow flashes in the
 * next colour from a list built alongside the slots. OnReset stops listening to beats and returns
 * the shown bars to the pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IndicatorManager : MonoBehaviour
{
    public static IndicatorManager instance;

    #region Objects code
    [SerializeField] private GameObject barPrefab;
    [SerializeField] private GameObject indicator;
    [SerializeField] private GameObject indicatorCanvas;
    [SerializeField] private GameObject barPool;

    [Header("Glow components")]
    [SerializeField] private GameObject glow;
    [SerializeField] private Image glowImage;
    [SerializeField] private Color orange;
    [SerializeField] private Color blue;

    #endregion

    #region Controls
    [Header("Bar's controls")]
    [SerializeField] private int Speed = 200;
    [Range(1, 35)] [SerializeField] private float MeetingDistanceFromCenter = 35;
    #endregion

    #region Private Parameters
    /// <summary>
    /// Both queues are filled and emptied in step, so their fronts are always the pair for the same
    /// slot.
    /// </summary>
    Queue<GameObject> rightBars;
    Queue<GameObject> leftBars;
    Queue<GameObject> inactiveBars;

    float barSpeed;

    #endregion

    List<AttackType> ColourSequence;
    int CurrentIndex;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        ButtonOnClick.OnPlayNewGame += LoadIndicator;
        ButtonOnClick.OnReset += OnReset;
        ColourSequence = new List<AttackType>();
        rightBars = new Queue<GameObject>();
        leftBars = new Queue<GameObject>();
        inactiveBars = new Queue<GameObject>();
        // Populate the pool of (potential) pre-made bars
        GlowColorSequence = new List<Color>();
        // Twenty pooled bars cover ten pairs on screen at once; DisplayNewBar throws if the pool
        // runs dry.
        for (int i = 0; i < 20; i++)
        {
            GameObject bar = Instantiate(barPrefab, Vector3.zero, Quaternion.identity);
            bar.transform.SetParent(barPool.transform, false);
            bar.SetActive(false);
            inactiveBars.Enqueue(bar);
        }
    }

    private void LoadIndicator()
    {
        ColourSequence.Clear();
        leftBars.Clear();
        rightBars.Clear();
        GlowColorSequence.Clear();
        CurrentIndex = 0;
        glowTimer = 0;
        glowColorIndex = 0;

        if (GameManager.instance.EasyModeON)
            Speed = 250;
        else
            Speed = 300;
        // Dividing by the seconds per beat (60/BPM) turns Speed into units per second; at 120 BPM,
        // easy Speed 250 becomes 500.
        barSpeed = Speed / (60f / AudioManager.instance.BPM);


        ParseWaves();
        DisplayStartBars();

        AudioManager.instance.OnMainBeat += OnBeat;
        AudioManager.instance.OnMidBeat += OnMidBeat;
        loaded = true;
    }

    private void OnReset()
    {
        loaded = false;
        AudioManager.instance.OnMainBeat -= OnBeat;
        AudioManager.instance.OnMidBeat -= OnMidBeat;
        while (rightBars.Count > 0)
        {
            GameObject barR = rightBars.Dequeue();
            barR.SetActive(false);
            inactiveBars.Enqueue(barR);
        }

        while (leftBars.Count > 0)
        {
            GameObject barL = leftBars.Dequeue();
            barL.SetActive(false);
            inactiveBars.Enqueue(barL);
        }
    }

    void ParseWaves()
    {
        WaveStruct[] waves = GameManager.instance.GetLevelData();
        // Adds a lead-in of two empty slots per beat before the first wave, four beats fewer. A
        // startBeat of 8 gives 8 empty slots, and a startBeat of 4 or less gives none.
        for (int i = 0; i < waves[0].startBeat - 4; i++)
        {
            ColourSequence.Add(AttackType.none);
            ColourSequence.Add(AttackType.none);
        }

        for (int i = 0; i < waves.Length; i++)
        {
            int[] enemyIDs = waves[i].enemies;
            // Each enemy adds exactly two slots, main then mid, which keeps slot indices aligned
            // with beats. Only orange or blue attacks also add a glow colour, so GlowColorSequence
            // has one entry per orange or blue slot.
            foreach (int id in enemyIDs)
            {
                if (id == -1)
                {
                    ColourSequence.Add(AttackType.none);
                    ColourSequence.Add(AttackType.none);
                }
                else
                {
                    Enemy e = GameManager.instance.EnemyPrefabs[id].GetComponent<Enemy>();
                    if (e.GetAttackType() != AttackType.none)
                    {
                        ColourSequence.Add(e.GetAttackType());
                        if (e.GetAttackType() == AttackType.orange)
                            GlowColorSequence.Add(orange);
                        else if (e.GetAttackType() == AttackType.blue)
                            GlowColorSequence.Add(blue);
                    }
                    else
                        ColourSequence.Add(AttackType.none);
                    if (e.GetMidAttackType() != AttackType.none)
                    {
                        ColourSequence.Add(e.GetMidAttackType());
                        if (e.GetMidAttackType() == AttackType.orange)
                            GlowColorSequence.Add(orange);
                        else if (e.GetMidAttackType() == AttackType.blue)
                            GlowColorSequence.Add(blue);
                    }
                    else
                        ColourSequence.Add(AttackType.none);
                }
            }
            // Gap beats between waves are computed as in GameManager and become pairs of empty
            // slots.
            int delay;
            if (i == waves.Length - 1)
                delay = 0;
            else
            {
                int endBeat = waves[i].startBeat + waves[i].enemies.Length;
                int nextStartBeat = waves[i + 1].startBeat;
                delay = nextStartBeat - endBeat;
            }
            for (int j = 0; j < delay; j++)
            {
                ColourSequence.Add(AttackType.none);
                ColourSequence.Add(AttackType.none);
            }
        }
    }

    private void DisplayStartBars()
    {
        for (int i = 0; i < 4; i++)
            DisplayNewBar();
    }

    private void DisplayNewBar()
    {
        // An empty slot advances the sequence without using bars, so that beat shows nothing new.
        if (ColourSequence[CurrentIndex] == AttackType.none)
        {
            CurrentIndex++;
            return;
        }

        int multi;
        // multi is how many spacings from the centre the new pair starts. The opening four slots
        // use their own index, and later ones always use 4. For example, index 2 with Speed 250
        // puts the right bar at 250*2+35 = 535.
        if (CurrentIndex < 4)
            multi = CurrentIndex;
        else
            multi = 4;

        if (inactiveBars.Count == 0)
            throw new System.Exception("NOT ENOUGH BARS IN THE POOL.");
        GameObject barR = inactiveBars.Dequeue();
        barR.transform.SetParent(barPool.transform, false);
        // The bar takes the indicator's local y so it travels level with it.
        barR.transform.localPosition = new Vector3(Speed * multi + MeetingDistanceFromCenter, indicator.GetComponent<RectTransform>().localPosition.y);
        barR.SetActive(true);

        if (inactiveBars.Count == 0)
            throw new System.Exception("NOT ENOUGH BARS IN THE POOL.");
        GameObject barL = inactiveBars.Dequeue();
        barL.transform.SetParent(barPool.transform, false);
        barL.transform.localPosition = new Vector3(Speed * -multi - MeetingDistanceFromCenter, indicator.GetComponent<RectTransform>().localPosition.y);
        barL.SetActive(true);

        rightBars.Enqueue(barR);
        leftBars.Enqueue(barL);
        CurrentIndex++;
    }

    [SerializeField]
    private Animator anim;

    void OnBeat()
    {
        // The beat animation plays even before a game is loaded.
        anim.SetTrigger("beating");
        if (!loaded)
            return;
        // Once every slot is shown, further beats add no bars.
        if (CurrentIndex >= ColourSequence.Count)
            return;

        DisplayNewBar();
    }

    void OnMidBeat()
    {
        if (!loaded)
            return;
        if (CurrentIndex >= ColourSequence.Count)
            return;

        DisplayNewBar();
    }

    bool loaded = false;
    float glowTimer;
    List<Color> GlowColorSequence;
    int glowColorIndex;
    void Update()
    {
        if (!loaded)
            return;
        glowTimer += Time.deltaTime;
        // The glow stays on for about 0.1 s after the latest pair arrives.
        if (glowTimer > 0.1)
            glow.SetActive(false);

        // Safe return
        if (rightBars == null || rightBars.Count == 0)
            return;

        // Carry over to inactive queue
        if (rightBars.Peek().transform.localPosition.x - indicator.transform.localPosition.x < MeetingDistanceFromCenter)
        {
            // Only the front pair is tested, so at most one pair retires per frame; each
            // retirement also advances to the next glow colour.
            glow.SetActive(true);
            glowImage.color = GlowColorSequence[glowColorIndex];
            glowColorIndex++;
            glowTimer = 0;
            GameObject bar = rightBars.Dequeue();
            bar.SetActive(false);
            inactiveBars.Enqueue(bar);
            bar = leftBars.Dequeue();
            bar.SetActive(false);
            inactiveBars.Enqueue(bar);
        }

        // Move bars
        Queue<GameObject> temp = new Queue<GameObject>();
        // Queue has no indexed access, so each side is drained into temp while moving and refilled
        // in the same order. temp is empty again before the left side reuses it.
        while (rightBars.Count > 0)
        {
            GameObject bar = rightBars.Dequeue();
            // Right bars move toward negative x and left bars toward positive x, both toward the
            // indicator.
            bar.transform.localPosition += new Vector3(-barSpeed * Time.deltaTime, 0);
            temp.Enqueue(bar);
        }
        while (temp.Count > 0)
            rightBars.Enqueue(temp.Dequeue());


        while (leftBars.Count > 0)
        {
            GameObject bar = leftBars.Dequeue();
            bar.transform.localPosition += new Vector3(barSpeed * Time.deltaTime, 0);
            temp.Enqueue(bar);
        }
        while (temp.Count > 0)
            leftBars.Enqueue(temp.Dequeue());
    }
}
