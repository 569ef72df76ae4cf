/*
 * Drives a boss dragon whose DragonBones armature and Unity Animator are kept in step: each stage
 * plays a one-shot armature clip, sets the Animator trigger of the same name and waits for that
 * clip's duration. Start builds the armature, the health bar and the attack cycle. Arrow hits call
 * the shot methods, and a neck shot interrupts the cycle with a hit reaction. Update starts the
 * death sequence once health reaches zero. All coroutines share the dbAnimStop and dying flags and
 * check them at stage boundaries to end early.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DragonBones;
using System;

public class DragonBehaviour : MonoBehaviour
{
    /// <summary>
    /// Spawned up to five times per flame burst, each one launched along the line from mouth
    /// through flameStartPoint.
    /// </summary>
    [SerializeField] private GameObject flamePrefab;
    [SerializeField] private Transform flameStartPoint;
    [SerializeField] private Transform mouth;

    [SerializeField] private GameObject healthSliderPrefab;
    private GameObject healthSliderGO;
    private Slider healthSlider;
    /// <summary>
    /// Starts at 100. Neck shots remove 35 and body shots remove 1, and Update triggers death at
    /// zero or below.
    /// </summary>
    private float health;
    public bool dying = false;

    private Animator animator;
    private UnityArmatureComponent armatureComponent;
    /// <summary>
    /// True while a hit or death animation owns the armature, which stops the cycle and any flame
    /// burst; _PlayDragonBonesHit clears it when the dragon survives its reaction.
    /// </summary>
    private bool dbAnimStop = false;
    // The running cycle and hit reaction, so a hit ends the ones it interrupts.
    private Coroutine dbAnim, dbHit;

    void Start()
    {
        animator = gameObject.GetComponent<Animator>();

        // The skeleton and its texture atlas must both be in the shared factory before
        // BuildArmatureComponent can find the armature named Armature.
        UnityFactory.factory.LoadDragonBonesData("DragonBones_Animations/v4_ske");
        UnityFactory.factory.LoadTextureAtlasData("DragonBones_Animations/v4_tex", null, 0f);

        armatureComponent = UnityFactory.factory.BuildArmatureComponent("Armature");
        armatureComponent.transform.localPosition = new Vector3(-0.2f, -2.8f, 0.0f);

        dbAnim = StartCoroutine(_PlayDragonBonesAnim());

        Vector3 healthBarPosition = Camera.main.WorldToScreenPoint(new Vector3(transform.position.x + 0.5f, transform.position.y + 3f, transform.position.z));
        healthSliderGO = Instantiate(healthSliderPrefab, healthBarPosition, Quaternion.identity);
        // Passing false keeps the instantiated transform values as local values under the Canvas.
        healthSliderGO.transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform, false);
        healthSliderGO.transform.SetSiblingIndex(6);
        healthSlider = healthSliderGO.GetComponent<Slider>();
        health = 100f;
        healthSlider.maxValue = 100f;
    }

    // Update is called once per frame
    void Update()
    {
        if (GameManager.instance.IsGameOver)
        {
            CancelInvoke();
        }

        // Pushes health to the bar every frame, so the shot methods only need to change the
        // number.
        healthSlider.value = health;

        if (dying)
        {
            return;
        }

        // Dragon's health is 0
        if (health <= 0)
        {
            // StartCoroutine runs _Die up to its first yield at once, and _Die sets dying before
            // that yield, so this branch starts it only once.
            StartCoroutine(_Die());
        }
    }

    public void PlayDragonAnim()
    {
        dbAnim = StartCoroutine(_PlayDragonBonesAnim());
    }

    /// <summary>
    /// Runs the A-B, B, B-D, D, D-A cycle, checking stop, dying and the IAP panel before every
    /// stage so a death or open panel ends the loop at the next stage boundary (a hit ends it at
    /// once).
    /// </summary>
    IEnumerator _PlayDragonBonesAnim()
    {
        // AB
        while (!dbAnimStop && !dying && !UIMain.instance.IAPPanel.activeSelf)
        {
            // A play count of 1 plays the clip once, and the wait uses that clip's own duration so
            // the next stage starts as this one ends.
            armatureComponent.animation.Play("A-B", 1);
            animator.SetTrigger("A-B");
            yield return new WaitForSeconds(armatureComponent.animation.animations["A-B"].duration);

            // B
            if (dbAnimStop || dying || UIMain.instance.IAPPanel.activeSelf)
                break;
            armatureComponent.animation.Play("B", 1);
            animator.SetTrigger("B");
            FlameAnim();
            yield return new WaitForSeconds(armatureComponent.animation.animations["B"].duration);

            // B-D
            if (dbAnimStop || dying || UIMain.instance.IAPPanel.activeSelf)
                break;
            armatureComponent.animation.Play("B-D", 1);
            animator.SetTrigger("B-D");
            yield return new WaitForSeconds(armatureComponent.animation.animations["B-D"].duration);

            // D
            if (dbAnimStop || dying || UIMain.instance.IAPPanel.activeSelf)
                break;
            armatureComponent.animation.Play("D", 1);
            animator.SetTrigger("D");
            yield return new WaitForSeconds(armatureComponent.animation.animations["D"].duration);

            // D-A
            if (dbAnimStop || dying || UIMain.instance.IAPPanel.activeSelf)
                break;
            armatureComponent.animation.Play("D-A", 1);
            animator.SetTrigger("D-A");
            yield return new WaitForSeconds(armatureComponent.animation.animations["D-A"].duration);
        }
    }

    /// <summary>
    /// Hit reaction: the main cycle ends here, and setting dbAnimStop breaks any running flame
    /// burst; the cycle restarts only if the dragon is still alive after C.
    /// </summary>
    IEnumerator _PlayDragonBonesHit()
    {
        // Set before stopping the cycle so a running _FlameAnim breaks before its next flame.
        dbAnimStop = true;
        if (dbAnim != null)
            StopCoroutine(dbAnim);

        if (dying)
            yield break;

        // A-C
        armatureComponent.animation.Stop(null);
        armatureComponent.animation.Play("A-C", 1);
        animator.SetTrigger("A-C");
        yield return new WaitForSeconds(armatureComponent.animation.animations["A-C"].duration);

        // C
        if (dying)
            yield break;
        armatureComponent.animation.Play("C", 1);
        animator.SetTrigger("C");
        yield return new WaitForSeconds(armatureComponent.animation.animations["C"].duration);

        // A-B
        if (dying)
            yield break;
        // Example: a neck shot at 100 health leaves 65, plays A-C then C, and the cycle restarts
        // from A-B.
        dbAnimStop = false;
        dbAnim = StartCoroutine(_PlayDragonBonesAnim());
    }

    IEnumerator _PlayDragonBonesDie()
    {
        dbAnimStop = true;

        // Must be read before Stop, because the stage the dragon was in decides the death entry.
        string lastAnim = armatureComponent.animation.lastAnimationName;
        armatureComponent.animation.Stop(null);
        string deathEntry = "C";
        // Example: dying during B (the flame stage) or B-D plays B-E then E; any other stage, such
        // as D, plays C then E.
        if (lastAnim == "B" || lastAnim == "B-D")
        {
            deathEntry = "B-E";
        }
        armatureComponent.animation.Play(deathEntry, 1);
        animator.SetTrigger(deathEntry);
        yield return new WaitForSeconds(armatureComponent.animation.animations[deathEntry].duration);

        // E
        armatureComponent.animation.Play("E", 1);
        animator.SetTrigger("E");
        yield return new WaitForSeconds(armatureComponent.animation.animations["E"].duration);

        LeanTween.alpha(armatureComponent.gameObject, 0.5f, 1.5f);
        LeanTween.alpha(gameObject, 0.5f, 1.5f);
    }

    public void FlameAnim()
    {
        StartCoroutine(_FlameAnim());
    }

    IEnumerator _FlameAnim()
    {
        yield return new WaitForSeconds(0.5f);
        SingletonBehaviour<SoundController>.instance.PlayDragonFlameSound();
        for (int i = 0; i < 5; i++)
        {
            if (dying || dbAnimStop)
                break;
            GameObject flameGO = Instantiate(flamePrefab, flameStartPoint.position, Quaternion.identity);
            // Set before the flame's Start runs, so DragonFlameMovement launches it along this
            // vector.
            flameGO.GetComponent<DragonFlameMovement>().Direction = (flameStartPoint.position - mouth.position).normalized;
            // A realtime wait, so the flames come 0.1 s apart whatever the time scale.
            yield return new WaitForSecondsRealtime(0.1f);
        }
    }

    public void BodyShotDragon()
    {
        health -= 1f;
    }

    public void NeckShotDragon()
    {
        // Reduce dragon health after being hit by 1 arrow
        SingletonBehaviour<SoundController>.instance.PlayDragonHeadshotSound();
        // Example: three neck shots from full health go 100, 65, 30, -5. Only the first two play a
        // hit reaction, and the third leaves death to Update.
        health -= 35f;
        if (SingletonBehaviour<InventoryController>.instance.CurrentItems.Contains(ItemType.BlackArrow))
            health = 0f;
        // Dragon not dead
        if (health > 0)
        {
            // A reaction still playing gives way to this one.
            if (dbHit != null)
                StopCoroutine(dbHit);
            dbHit = StartCoroutine(_PlayDragonBonesHit());
        }
    }

    IEnumerator _Die()
    {
        if (dying)
            yield break;
        dying = true;
        CancelInvoke(); // Cancel burning
        GameManager.instance.KillEnemy(Enemies.DRAGON, "dragon", 0f);
        SingletonBehaviour<SoundController>.instance.PlayDragonDeathSound();
        yield return new WaitForSeconds(0f);
        SingletonBehaviour<SoundController>.instance.PlayVictorySound();
        yield return new WaitForSeconds(0f);
        Destroy(healthSliderGO);
        yield return new WaitForSeconds(0f);
        // StartCoroutine runs _PlayDragonBonesDie up to its first wait, so the death entry is
        // already playing and is the last animation name read below.
        StartCoroutine(_PlayDragonBonesDie());
        // Waits for the death entry just played (C or B-E) plus E plus 0.3 s.
        yield return new WaitForSeconds(armatureComponent.animation.animations[armatureComponent.animation.lastAnimationName].duration + armatureComponent.animation.animations["E"].duration + 0.3f);
        armatureComponent.Dispose(true);
        Destroy(gameObject);
    }
}
