/*
 * Drives one training arrow from aim to flight. While the arrow is unthrown, Update reads a drag
 * on the left side of the screen, by multi-touch or mouse, and turns its length into a draw speed
 * and one of four bow stages. It also rotates the arrow and bow toward the drag and draws a dotted
 * preview arc. Releasing after the start delay calls ThrowArrow, which hands the arrow to 2D
 * physics and, for the Chukonu, spawns two delayed clones. Once thrown, the arrow turns along its
 * velocity, and a trigger hit on an enemy either pins it or lets it pass.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TouchScript;

using UnityEngine.EventSystems;
using System;

public class ArrowMovementTraining : MonoBehaviour
{
    /// <summary>
    /// Child transform marking the arrow's tip, exposed read-only through TipOfArrow.
    /// </summary>
    [SerializeField] private Transform tipOfArrow;
    [SerializeField] private LineRenderer lineRenderer;
    [SerializeField] private Material currentLineMaterial;
    [SerializeField] private GameObject trajectoryPrefab;

    /// <summary>
    /// Drag anchor in world space with z forced to 0; the vector from the drag's end back to this
    /// point gives the aim.
    /// </summary>
    private Vector3 touchStartPos;
    private Vector3 touchEndPos;
    /// <summary>
    /// Last accepted aim direction. It stays zero until a drag points rightward, and the rotation
    /// code does nothing while it is zero.
    /// </summary>
    private Vector3 lookDir = Vector3.zero;
    private Rigidbody2D rigidBody;
    private Collider2D colli;
    /// <summary>
    /// Set by ThrowArrow and by the Chukonu coroutine; it switches Update from aiming to following
    /// the velocity.
    /// </summary>
    public bool isThrown;
    
    /// <summary>
    /// Draw-speed bands: drag distance times 20 is compared against these, so 10 and 30 bound the
    /// speed and 20 splits stage 2 from stage 3.
    /// </summary>
    private float maxSpeed = 30;
    private float bow3Speed = 20;
    private float minSpeed = 10;
    /// <summary>
    /// Preview segments from the last PlotTrajectory call; Start creates the list so
    /// RemoveTrajectoryLines has something to iterate.
    /// </summary>
    private List<LineRenderer> lrList;
    public Transform TipOfArrow 
    { 
        get
        {
            return tipOfArrow;
        }
    }


    private void OnEnable()
    {
        // Hides the arrow instantly (zero duration) until a throw sets alpha back to 1.
        LeanTween.alpha(gameObject, 0f, 0f);
        rigidBody = GetComponent<Rigidbody2D>();
        // Kinematic with zero velocity holds the arrow in place while aiming; ThrowArrow releases
        // it.
        rigidBody.isKinematic = true;
        rigidBody.velocity = Vector2.zero;
        colli = GetComponent<Collider2D>();
    }

    private void Start()
    {
        lineRenderer.useWorldSpace = true;
        lineRenderer.SetWidth(.02f, .02f);
        lineRenderer.material = currentLineMaterial;
        lrList = new List<LineRenderer>();
        // Throws are refused until this many seconds have passed since startTime.
        throwInterval = SingletonBehaviour<TrainingManager>.instance.ArrowStartAnimTime;
        startTime = Time.time;
        // bowState 0 means no stage yet, so the first qualifying drag always triggers a stage
        // animation and sound.
        bowState = 0;
    }
    private float startTime;
    private float throwInterval;
    private GameObject flamePS;
    private int bowState; //1: BowPull1, 2: BowPull2, 3: BowPull3, 4: BowPull4
    private float trajectorySpeed;
    private void Update()
    {
        Vector3 currentPos = transform.position;
        // Arrows that fall below y -6 are destroyed; Destroy takes effect at the end of the frame,
        // so the rest of this Update still runs.
        if(currentPos.y < -6)
        {
            Destroy(gameObject);
        }

        // While paused, neither aiming nor in-flight rotation is updated.
        if (SingletonBehaviour<TrainingManager>.instance.IsGamePaused)
            return;

        if (!isThrown)
        {
            // With two or more touches each finger is checked; otherwise the mouse path handles
            // input, which Unity by default also drives from a single touch.
            if (Input.touchCount > 1)
            {
                Touch[] myTouches = Input.touches;
                for (int i = 0; i < Input.touchCount; i++)
                {
                    Vector3 touchPos = Camera.main.ScreenToWorldPoint(myTouches[i].position);

                    // Only touches left of world x 0 that are not over a UI element count.
                    if (myTouches[i].phase == TouchPhase.Began && touchPos.x < 0 &&
                        !EventSystem.current.IsPointerOverGameObject(myTouches[i].fingerId))
                    {
                        touchStartPos = new Vector3(touchPos.x, touchPos.y, 0);
                    }
                    else if (myTouches[i].phase == TouchPhase.Ended && touchPos.x < 0 &&
                        !EventSystem.current.IsPointerOverGameObject(myTouches[i].fingerId))
                    {
                        // A release fires only after the start delay and while the non-permeable
                        // shield is off; otherwise the bow is reset to empty.
                        if (Time.time - startTime > throwInterval && !SingletonBehaviour<TrainingManager>.instance.IsNonPermeableShieldActive)
                        {
                            touchEndPos = new Vector3(touchPos.x, touchPos.y, 0);
                            ThrowArrow();
                            // The break keeps later touches in the same frame from acting on this
                            // arrow once it is thrown.
                            break;
                        }
                        else
                        {
                            SingletonBehaviour<TrainingManager>.instance.BowEmpty();
                        }
                    }
                    else if (myTouches[i].phase == TouchPhase.Moved && touchPos.x < 0 &&
                        !EventSystem.current.IsPointerOverGameObject(myTouches[i].fingerId))
                    {
                        touchEndPos = new Vector3(touchPos.x, touchPos.y, 0);

                        // Pulling back aims forward, because dir points from the current finger
                        // back to where the drag began. Only rightward directions are kept, so a
                        // drag the wrong way leaves the previous aim.
                        Vector3 dir = (touchStartPos - touchEndPos).normalized;
                        if (dir.x > 0)
                        {
                            lookDir = dir;
                        }

                        if (Time.time - startTime > throwInterval)
                        {
                            // Example: a 0.8-unit drag gives 16, stage 2; a 2-unit drag gives 40,
                            // stage 4, clamped to 30; a 0.3-unit drag gives 6, stage 1, raised to
                            // 10. The bowState check plays each stage's animation and sound only
                            // when the stage changes.
                            trajectorySpeed = Vector3.Distance(touchStartPos, touchEndPos) * 20;
                            if (trajectorySpeed > maxSpeed) 
                            {
                                if(bowState != 4)
                                {
                                    SingletonBehaviour<TrainingManager>.instance.BowPull4();
                                    SingletonBehaviour<SoundController>.instance.PlayYayGerme4Sound(0);
                                    bowState = 4;
                                }
                                trajectorySpeed = maxSpeed;
                            }
                            else if (trajectorySpeed > bow3Speed) {
                                if (bowState != 3)
                                {
                                    SingletonBehaviour<TrainingManager>.instance.BowPull3();
                                    SingletonBehaviour<SoundController>.instance.PlayYayGerme3Sound(0);
                                    bowState = 3;
                                }
                            }
                            else if (trajectorySpeed > minSpeed)
                            {
                                if (bowState != 2)
                                {
                                    SingletonBehaviour<TrainingManager>.instance.BowPull2();
                                    SingletonBehaviour<SoundController>.instance.PlayYayGerme2Sound(0);
                                    bowState = 2;
                                }
                            }
                            else
                            {
                                if (bowState != 1)
                                {
                                    SingletonBehaviour<TrainingManager>.instance.BowPull1();
                                    SingletonBehaviour<SoundController>.instance.PlayYayGerme1Sound(0);
                                    bowState = 1;
                                }
                                trajectorySpeed = minSpeed;
                            }
                        }
                    }
                }

            }
            else
            {
                Vector3 touchPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                // The mouse path also requires y below 0, so only the lower-left area counts.
                if (Input.GetMouseButtonDown(0) && touchPos.x < 0 && touchPos.y < 0 &&
                    !EventSystem.current.IsPointerOverGameObject())
                {
                    touchStartPos = new Vector3(touchPos.x, touchPos.y, 0);
                }
                else if (Input.GetMouseButtonUp(0) && touchPos.x < 0 && touchPos.y < 0 &&
                    !EventSystem.current.IsPointerOverGameObject())
                {
                    if (Time.time - startTime > throwInterval && !SingletonBehaviour<TrainingManager>.instance.IsNonPermeableShieldActive)
                    {
                        touchEndPos = new Vector3(touchPos.x, touchPos.y, 0);
                        ThrowArrow();
                    }
                    else
                    {
                        SingletonBehaviour<TrainingManager>.instance.BowEmpty();
                    }

                }
                else if (Input.GetMouseButton(0) && touchPos.x < 0 && touchPos.y < 0)
                {
                    touchEndPos = new Vector3(touchPos.x, touchPos.y, 0);
                    Vector3 dir = (touchStartPos - touchEndPos).normalized;
                    if (dir.x > 0)
                    {
                        lookDir = dir;
                    }

                    if (Time.time - startTime > throwInterval)
                    {
                        // Same stage bands and clamping as the multi-touch path.
                        trajectorySpeed = Vector3.Distance(touchStartPos, touchEndPos) * 20;
                        // With the Chukonu as the training's current bow, the draw always lands in
                        // stage 4 at max speed, whatever the drag length.
                        if (SingletonBehaviour<TrainingManager>.instance.CurrentBow == BowType.Chukonu)
                        {
                            trajectorySpeed = maxSpeed + 1;
                        }
                        if (trajectorySpeed > maxSpeed)
                        {
                            if (bowState != 4)
                            {
                                SingletonBehaviour<TrainingManager>.instance.BowPull4();
                                SingletonBehaviour<SoundController>.instance.PlayYayGerme4Sound(0);
                                bowState = 4;
                            }
                            trajectorySpeed = maxSpeed;
                        }
                        else if (trajectorySpeed > bow3Speed)
                        {
                            if (bowState != 3)
                            {
                                SingletonBehaviour<TrainingManager>.instance.BowPull3();
                                SingletonBehaviour<SoundController>.instance.PlayYayGerme3Sound(0);
                                bowState = 3;
                            }
                        }
                        else if (trajectorySpeed > minSpeed)
                        {
                            if (bowState != 2)
                            {
                                SingletonBehaviour<TrainingManager>.instance.BowPull2();
                                SingletonBehaviour<SoundController>.instance.PlayYayGerme2Sound(0);
                                bowState = 2;
                            }
                        }
                        else
                        {
                            if (bowState != 1)
                            {
                                SingletonBehaviour<TrainingManager>.instance.BowPull1();
                                SingletonBehaviour<SoundController>.instance.PlayYayGerme1Sound(0);
                                bowState = 1;
                            }
                            trajectorySpeed = minSpeed;
                        }
                    }
                }

            }
        }
        else
        {
            // After release the arrow faces along its physics velocity.
            lookDir = (Vector3)rigidBody.velocity;
        }

     
        if (isThrown)
        {
            // An arrow made kinematic again, such as one pinned in an enemy, keeps its rotation.
            if (!rigidBody.isKinematic) {
                if (lookDir != Vector3.zero)
                {
                    // LookRotation of the 2D direction is cut down to its z and w parts, leaving
                    // only a turn about the z axis.
                    var v = Quaternion.LookRotation(lookDir, transform.TransformDirection(Vector3.up));
                    transform.rotation = new Quaternion(0, 0, v.z, v.w);
                }
            }
        }
        else
        {
            // Aiming needs both a stored direction and a draw speed, which is only set once a drag
            // passes the start delay.
            if (lookDir != Vector3.zero && trajectorySpeed != 0)
            {
                var v = Quaternion.LookRotation(lookDir, transform.TransformDirection(Vector3.up));
                Quaternion rotation = new Quaternion(0, 0, v.z, v.w);
                // Accepts angles within 85 degrees of straight right (0 to 85 or 275 to 360), so
                // the arrow and bow cannot swing backward.
                if (rotation.eulerAngles.z >= 0 && rotation.eulerAngles.z < 85 || rotation.eulerAngles.z > 275 && rotation.eulerAngles.z <= 360)
                {
                    transform.rotation = rotation;
                    SingletonBehaviour<TrainingManager>.instance.ChangeBowRotation(rotation);

                    // The preview launch velocity is speed/50/t, so a full draw of 30 gives about
                    // 17.3 units per second. dist is the base preview length.
                    float t = 0.0347f;
                    float dist = 2.3f;

                    // Preview reach depends on gear, checked in this order: Bow3 2.3, Bow4 4.6,
                    // Bow5 and the two named bows 6.9, then HawkEye 9.2, then the listed
                    // characters 5.75 units. If none of these match, no arc is drawn.
                    if (!SingletonBehaviour<TrainingManager>.instance.Shield.activeSelf || SingletonBehaviour<TrainingManager>.instance.CurrentShield == ShieldType.Permeable)
                    {
                        if (SingletonBehaviour<TrainingManager>.instance.CurrentBow == BowType.Bow3)
                        {
                            PlotTrajectory(transform.position, lookDir * trajectorySpeed / 50 / t, 0.05f, 1 * dist);
                        }
                        else if (SingletonBehaviour<TrainingManager>.instance.CurrentBow == BowType.Bow4)
                        {
                            PlotTrajectory(transform.position, lookDir * trajectorySpeed / 50 / t, 0.05f, 2 * dist);
                        }
                        else if (SingletonBehaviour<TrainingManager>.instance.CurrentBow == BowType.Bow5 || SingletonBehaviour<TrainingManager>.instance.CurrentBow == BowType.SorcererBow || SingletonBehaviour<TrainingManager>.instance.CurrentBow == BowType.ElvisBow)
                        {
                            PlotTrajectory(transform.position, lookDir * trajectorySpeed / 50 / t, 0.05f, 3 * dist);
                        }
                        else if (SingletonBehaviour<TrainingManager>.instance.CurrentItem == ItemType.HawkEye)
                        {
                            PlotTrajectory(transform.position, lookDir * trajectorySpeed / 50 / t, 0.05f, 4 * dist);
                        }
                        else if (SingletonBehaviour<TrainingManager>.instance.CurrentCharacter == CharacterType.Janissary || SingletonBehaviour<TrainingManager>.instance.CurrentCharacter == CharacterType.Bogatyr || SingletonBehaviour<TrainingManager>.instance.CurrentCharacter == CharacterType.Templar)
                        {
                            PlotTrajectory(transform.position, lookDir * trajectorySpeed / 50 / t, 0.05f, 2.5f * dist);
                        }
                    } else // shield && !permeable
                    {
                        // With a non-permeable shield up, no preview is drawn and a warning is
                        // shown instead.
                        StartCoroutine(_ShielWaitWarning());
                    }
                }
            }
        }


    }

    /// <summary>
    /// Shows the shield warning object for 0.4 seconds, then hides it.
    /// </summary>
    IEnumerator _ShielWaitWarning()
    {
        SingletonBehaviour<TrainingManager>.instance.ShieldWaitWarning.SetActive(true);
        yield return new WaitForSeconds(.4f);
        SingletonBehaviour<TrainingManager>.instance.ShieldWaitWarning.SetActive(false);
    }

    private void OnTriggerEnter2D(Collider2D coll)
    {
        // Hits on these tags are ignored, so the arrow flies on.
        if (coll.tag == "EnemyBow" || coll.tag == "Platform")
            return;

        if (coll.transform.parent != null)
        {
            // Only colliders whose parent is tagged Enemy matter. A non-Strong arrow sticks: it
            // goes kinematic, parents itself to the hit collider and disables its own collider so
            // it registers no more hits. A Strong arrow keeps flying and plays a penetrate sound.
            if (coll.transform.parent.tag == "Enemy")
            {
                if (SingletonBehaviour<TrainingManager>.instance.CurrentArrow != ArrowType.Strong)
                {
                    rigidBody.isKinematic = true;
                    rigidBody.velocity = Vector2.zero;
                    transform.SetParent(coll.transform);
                    colli.enabled = false;
                }
                else
                {
                    SingletonBehaviour<SoundController>.instance.PlayArrowPenetrateSound(0f);
                }
            }
        }
    }

    private void ThrowArrow()
    {
        // The launch direction is the arrow's facing, which aiming set from the drag.
        Vector3 dir = transform.right;

        // Same 20x drag scaling as the preview, clamped to the range 10 to 30.
        float throwSpeed = Vector3.Distance(touchStartPos, touchEndPos) * 20;
        if(throwSpeed > maxSpeed)
        {
            throwSpeed = maxSpeed;
        }
        else if(throwSpeed < minSpeed)
        {
            throwSpeed = minSpeed;
        }
        rigidBody.isKinematic = false;
        // Clears this arrow's preview arc before flight.
        RemoveTrajectoryLines();
        if(SingletonBehaviour<TrainingManager>.instance.CurrentBow == BowType.Chukonu)
        {
            // For the Chukonu, two copies of this arrow are spawned. The first launches at 30 plus
            // 3 to 6 after 0.2 s, and the second at 30 minus 3 to 6 after 0.4 s. This arrow
            // launches at 30 at once, whatever the draw.
            for (int i = 0; i < 2; ++i)
            {
                // Instantiate runs the clone's OnEnable, which makes it kinematic and invisible
                // until its coroutine launches it.
                GameObject go = Instantiate(gameObject);
                float speed = UnityEngine.Random.Range(-6f, -3f);
                if(i == 0)
                {
                    speed = UnityEngine.Random.Range(6f, 3f);
                }
                go.GetComponent<ArrowMovementTraining>().ThrowArrowChukonu(maxSpeed + speed, .2f * (i + 1));
            }
            // ForceMode2D.Force applies the force over a single physics step rather than as an
            // impulse.
            rigidBody.AddForce(dir * maxSpeed, ForceMode2D.Force);
        }
        else 
        {
            rigidBody.AddForce(dir * throwSpeed, ForceMode2D.Force);
        }

        // The throw sound follows the arrow type; any type other than Normal or Flamed uses the
        // strong sound.
        if (SingletonBehaviour<TrainingManager>.instance.CurrentArrow == ArrowType.Normal)
        {
            SingletonBehaviour<SoundController>.instance.PlayArrowThrowSound(0f);
        }
        else if (SingletonBehaviour<TrainingManager>.instance.CurrentArrow == ArrowType.Flamed)
        {
            SingletonBehaviour<SoundController>.instance.PlayArrowThrowFlamedSound(0f);
        }
        else
        {
            SingletonBehaviour<SoundController>.instance.PlayArrowThrowStrongSound(0f);
        }

        isThrown = true;
        LeanTween.alpha(gameObject, 1, 0f);
        // The bow is reset to empty once the arrow leaves.
        SingletonBehaviour<TrainingManager>.instance.BowEmpty();
    }

    /// <summary>
    /// Delayed launch for Chukonu clones: waits, then fires along the clone's facing at the speed
    /// it was given.
    /// </summary>
    IEnumerator _ThrowArrowChu(float speed, float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        Vector3 dir = transform.right;
        // Releases the clone from the kinematic hold set in its OnEnable.
        rigidBody.isKinematic = false;
        rigidBody.AddForce(dir * speed, ForceMode2D.Force);

        isThrown = true;
        LeanTween.alpha(gameObject, 1, 0f);
    }

    /// <summary>
    /// Called by ThrowArrow on each Chukonu clone; the coroutine supplies the delay.
    /// </summary>
    public void ThrowArrowChukonu(float speed, float waitTime)
    {
        StartCoroutine(_ThrowArrowChu(speed, waitTime));
    }
    /// <summary>
    /// Position under constant gravity after the given time: start + v t + ½ g t², using the 3D
    /// physics gravity vector.
    /// </summary>
    public Vector3 PlotTrajectoryAtTime(Vector3 start, Vector3 startVelocity, float time)
    {
        return start + startVelocity * time + Physics.gravity * time * time * 0.5f;
    }

    /// <summary>
    /// Rebuilds the preview as straight segments sampled every timestep seconds. It stops at the
    /// first sample farther than maxDistance in a straight line from start. Each segment is its own
    /// LineRenderer, so the dashed texture can be scaled per piece.
    /// </summary>
    public void PlotTrajectory(Vector3 start, Vector3 startVelocity, float timestep, float maxDistance)
    {
        int i = 1;
        RemoveTrajectoryLines();
        lrList = new List<LineRenderer>();
        Vector3 lastPos = start;
        for (int step = 1; ; step++)
        {
            float t = timestep * step;
            Vector3 newPos = PlotTrajectoryAtTime(start, startVelocity, t);
            if (Vector3.Distance(start, newPos) > maxDistance)
                break;

            i++;
            LineRenderer lr = CreateAndGetLine();
            lrList.Add(lr);
            lr.SetVertexCount(2);
            lr.SetPosition(0, lastPos);
            lr.SetPosition(1, newPos);
            float totalLineDist = Vector3.Distance(lastPos, newPos);
            // The texture tiles 12 times per unit of segment length, so dashes keep their spacing
            // whatever the segment size.
            lr.material.mainTextureScale = new Vector2(totalLineDist * 12, 1);

            lastPos = newPos;
        }
    }
    /// <summary>
    /// Destroys each segment object and its material; reading material on a renderer yields a
    /// per-renderer instance, which would otherwise be left behind.
    /// </summary>
    private void RemoveTrajectoryLines()
    {
        for (int i = 0; i < lrList.Count; i++)
        {
            Destroy(lrList[i].material);
            Destroy(lrList[i].gameObject);
        }
    }
    /// <summary>
    /// Makes a bare GameObject at the arrow with a thin LineRenderer using the line material; the
    /// caller sets its points.
    /// </summary>
    private LineRenderer CreateAndGetLine()
    {
        GameObject go = new GameObject();
        go.transform.position = transform.position;
        LineRenderer lr = go.AddComponent<LineRenderer>();
        lr.SetWidth(0.08f, 0.08f);
        lr.material = currentLineMaterial;
        return lr;
    }
}
