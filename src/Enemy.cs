/*
 * Each enemy picks its own hits out of the shared hit event to play a hit animation, plays death
 * particles graded by accuracy, and starts its model animator either at once or after a short
 * random delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Enemy : MonoBehaviour
{
    /// <summary>
    /// ScoreManager multiplies this by the current multiplier and the hit accuracy to get a hit's
    /// points.
    /// </summary>
    public int BaseScore;
    [SerializeField]
    private AttackType AttackType;
    [SerializeField]
    private AttackType MidAttackType;

    public Animator animHolder;
    public Animator animModel;

    public ParticleSystem noteParticles;
    public ParticleSystem starsParticles;
    public ParticleSystem normalParticles;

    void Start()
    {
        GameManager.instance.OnEnemyHit += HitEnemy;

        animModel.enabled = false;
        StartCoroutine("DelayAnimator", animModel);
    }

    void OnDestroy()
    {
        GameManager.instance.OnEnemyHit -= HitEnemy;
    }

    public AttackType GetAttackType()
    {
        return AttackType;
    }

    public AttackType GetMidAttackType ()
    {
        return this.MidAttackType;
    }

    public void HitEnemy(Enemy enemy, float accuracy)
    {
        if (enemy == this)
        {
            animModel.SetTrigger("hit");
        }
    }

    public void KillEnemy(float accuracy)
    {
        animHolder.SetTrigger("Death");

        // Thresholds stack: accuracy 0.7 plays all three effects, 0.5 plays stars and normal, 0.2
        // plays only normal.
        if (accuracy > 0.6)
        {
            noteParticles.Play();
        }

        if (accuracy > 0.3)
        {
            starsParticles.Play();
        }
        normalParticles.Play();
    }

    IEnumerator DelayAnimator (Animator animModel)
    {
        // Random.value decides whether this enemy waits 0.5455 seconds before its animator is
        // enabled.
        if (UnityEngine.Random.value > 0.5)
        {
            yield return new WaitForSeconds(0.5455f);
        }
        animModel.enabled = true;
    }
}
