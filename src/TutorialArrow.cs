/*
 * Drives the player's arrow in the tutorial. While the player drags on the left half of the
 * screen, the arrow stays kinematic and invisible, and it aims by rotating itself and the bow. On
 * release it launches with a force scaled by the drag length. Update reads either several touches
 * or the mouse, and turns drag distance into a speed that picks one of four pull stages on
 * TutorialManager and SoundController. ThrowArrow then hands the arrow to physics, after which
 * Update points it along its velocity. OnTriggerEnter2D sticks it to an enemy part with blood, and
 * it destroys itself below y = -6.
 */
using UnityEngine;

public class TutorialArrow : MonoBehaviour {

    [SerializeField] private GameObject bloodParticleSystem;
    [SerializeField] private Transform tipOfArrow;

    /// <summary>
    /// Drag start and current or end points in world space, with z forced to 0. ThrowArrow measures
    /// the distance between them, so a press must set touchStartPos before the release counts.
    /// </summary>
    private Vector3 touchStartPos;
    private Vector3 touchEndPos;
    /// <summary>
    /// Stays zero until the first qualifying drag. The rotation code skips a zero value, so until
    /// then the arrow keeps its spawn rotation.
    /// </summary>
    private Vector3 lookDir = Vector3.zero;

    private Rigidbody2D rigidBody;
    private Collider2D colli;
    public bool isThrown = false;

    /// <summary>
    /// Pull-stage thresholds: above 30 is stage 4 and is clamped to 30, above 20 is stage 3, above
    /// 10 is stage 2, and anything else is stage 1 and is raised to 10.
    /// </summary>
    private float maxSpeed = 30f;
    private float bow3Speed = 20f;
    private float minSpeed = 10f;

    private float startTime;
    private float throwInterval;

    /// <summary>
    /// Last pull stage reported: 0 before any pull, then 1 to 4. Comparing against it makes each
    /// BowPull call and its sound fire once per stage change rather than every frame.
    /// </summary>
    private int bowState;
    /// <summary>
    /// Stays 0 until a drag happens after throwInterval, and that keeps the pre-throw rotation code
    /// idle.
    /// </summary>
    private float trajectorySpeed;


    private void OnEnable() {
        // Hides the arrow at once (alpha 0 over zero time) and holds it still as a kinematic body,
        // so it neither falls nor shows until ThrowArrow.
        LeanTween.alpha(this.gameObject, 0, 0);

        rigidBody = GetComponent<Rigidbody2D>();
        rigidBody.isKinematic = true;
        rigidBody.velocity = Vector2.zero;
        colli = GetComponent<Collider2D>();
    }

    void Start() {
        // Pulls and releases only count after this many seconds since Start. Before that, a
        // release only empties the bow.
        throwInterval = SingletonBehaviour<TutorialManager>.instance.ArrowStartAnimTime;
        startTime = Time.time;
        bowState = 0;
    }

    void Update() {
        // While time is frozen, a flying arrow is still turned to face its velocity, and nothing
        // else in Update runs.
        if (Time.timeScale == 0) {
            if (!rigidBody.isKinematic && isThrown) {
                var targetRotation = Quaternion.LookRotation(rigidBody.velocity, transform.TransformDirection(Vector3.up));
                transform.rotation = new Quaternion(0, 0, targetRotation.z, targetRotation.w);
            }
        } else {
            if (transform.position.y < -6f) {
                Destroy(this.gameObject);
            }
            // Making spear rotation

            if (!isThrown) {
                #region Input Mobile
                // With two or more touches, each touch is read in turn; with fewer, the mouse API
                // is read instead. Points whose world x is not negative, or that fall where x <
                // -3.5 and y > 3, are ignored.
                if (Input.touchCount > 1) {
                    //multitouch       
                    Touch[] touches = Input.touches;
                    for (int i = 0; i < Input.touchCount; i++) {
                        Vector3 pos = Camera.main.ScreenToWorldPoint(touches[i].position);
                        if (touches[i].phase == TouchPhase.Began && pos.x < 0) {
                            if (pos.x < -3.5 && pos.y > 3) {
                                continue;
                            }
                            touchStartPos = new Vector3(pos.x, pos.y, 0f);
                        }
                        if (touches[i].phase == TouchPhase.Ended && pos.x < 0) {
                            if (pos.x < -3.5 && pos.y > 3) {
                                continue;
                            }
                            if (Time.time - startTime > throwInterval) {
                                touchEndPos = new Vector3(pos.x, pos.y, 0f);
                                ThrowArrow();
                                // Stops scanning the remaining touches once the arrow is thrown,
                                // so a second release in the same frame cannot add force again.
                                break;
                            } else {
                                SingletonBehaviour<TutorialManager>.instance.BowEmpty();
                            }
                        }
                        if (touches[i].phase == TouchPhase.Moved && pos.x < 0) {
                            if (pos.x < -3.5 && pos.y > 3) {
                                continue;
                            }
                            touchEndPos = new Vector3(pos.x, pos.y, 0f);
                            var dir = (touchStartPos - touchEndPos).normalized;
                            if (dir.x > 0) {  // Trajektori geriye yöneldiğinde bakacağı bir yön var. İleri doğru baktığı yön kalmalı. Geri yönlerlendirince ok geri fırlıyormuş gibi durmasın.
                                lookDir = dir;
                            }

                            if (Time.time - startTime > throwInterval) {
                                // Example: a drag of 1.2 world units gives 1.2 * 20 = 24. That is
                                // above bow3Speed and not above maxSpeed, so stage 3 is reported
                                // and 24 is kept.
                                trajectorySpeed = (Vector3.Distance(touchStartPos, touchEndPos) * 20);
                                if (trajectorySpeed > maxSpeed) {
                                    // Stretched is called on every frame the pull exceeds
                                    // maxSpeed, unlike the stage calls, which bowState guards.
                                    SingletonBehaviour<TutorialManager>.instance.Stretched();
                                    if (bowState != 4) {
                                        SingletonBehaviour<TutorialManager>.instance.BowPull4();
                                        SingletonBehaviour<SoundController>.instance.PlayYayGerme4Sound();
                                        bowState = 4;
                                    }
                                    trajectorySpeed = maxSpeed;
                                } else if (trajectorySpeed > bow3Speed) {
                                    if (bowState != 3) {
                                        SingletonBehaviour<TutorialManager>.instance.BowPull3();
                                        SingletonBehaviour<SoundController>.instance.PlayYayGerme3Sound();
                                        bowState = 3;
                                    }
                                } else if (trajectorySpeed > minSpeed) {
                                    if (bowState != 2) {
                                        SingletonBehaviour<TutorialManager>.instance.BowPull2();
                                        SingletonBehaviour<SoundController>.instance.PlayYayGerme2Sound();
                                        bowState = 2;
                                    }
                                } else {
                                    if (bowState != 1) {
                                        SingletonBehaviour<TutorialManager>.instance.BowPull1();
                                        SingletonBehaviour<SoundController>.instance.PlayYayGerme1Sound();
                                        bowState = 1;
                                    }
                                    trajectorySpeed = minSpeed;
                                }
                            }
                        }
                    }
                } else {
                    // The mouse path mirrors the touch path. A press records the start, and a
                    // release throws, or only empties the bow if it comes too early. Holding the
                    // button updates the aim and the pull stage.
                    Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    bool inCorner = pos.x < -3.5 && pos.y > 3;
                    if (Input.GetMouseButtonDown(0) && pos.x < 0) {
                        if (!inCorner) {
                            touchStartPos = new Vector3(pos.x, pos.y, 0f);
                        }
                    } else if (Input.GetMouseButtonUp(0) && pos.x < 0) {
                        if (!inCorner) {
                            if (Time.time - startTime > throwInterval) {
                                touchEndPos = new Vector3(pos.x, pos.y, 0f);
                                ThrowArrow();
                            } else {
                                SingletonBehaviour<TutorialManager>.instance.BowEmpty();
                            }
                        }
                    } else if (Input.GetMouseButton(0) && pos.x < 0 && !inCorner) {
                        touchEndPos = new Vector3(pos.x, pos.y, 0f);
                        var dir = (touchStartPos - touchEndPos).normalized;
                        if (dir.x > 0) {  // Trajektori geriye yöneldiğinde bakacağı bir yön var. İleri doğru baktığı yön kalmalı. Geri yönlerlendirince ok geri fırlıyormuş gibi durmasın.
                            lookDir = dir;
                        }

                        if (Time.time - startTime > throwInterval) {
                            trajectorySpeed = (Vector3.Distance(touchStartPos, touchEndPos) * 20);
                            if (trajectorySpeed > maxSpeed) {
                                SingletonBehaviour<TutorialManager>.instance.Stretched();
                                if (bowState != 4) {
                                    SingletonBehaviour<TutorialManager>.instance.BowPull4();
                                    SingletonBehaviour<SoundController>.instance.PlayYayGerme4Sound();
                                    bowState = 4;
                                }
                                trajectorySpeed = maxSpeed;
                            } else if (trajectorySpeed > bow3Speed) {
                                if (bowState != 3) {
                                    SingletonBehaviour<TutorialManager>.instance.BowPull3();
                                    SingletonBehaviour<SoundController>.instance.PlayYayGerme3Sound();
                                    bowState = 3;
                                }
                            } else if (trajectorySpeed > minSpeed) {
                                if (bowState != 2) {
                                    SingletonBehaviour<TutorialManager>.instance.BowPull2();
                                    SingletonBehaviour<SoundController>.instance.PlayYayGerme2Sound();
                                    bowState = 2;
                                }
                            } else {
                                if (bowState != 1) {
                                    SingletonBehaviour<TutorialManager>.instance.BowPull1();
                                    SingletonBehaviour<SoundController>.instance.PlayYayGerme1Sound();
                                    bowState = 1;
                                }
                                trajectorySpeed = minSpeed;
                            }
                        }
                    }
                }
                #endregion
            } else {
                // After the throw, the aim follows the body's velocity, so the arrow noses down
                // along its arc.
                lookDir = rigidBody.velocity;
            }

            // Shooted arrow calculation after thrown
            if (isThrown) {
                if (!rigidBody.isKinematic && lookDir != Vector3.zero) {
                    // Keeps only the z and w parts of the look rotation, which leaves a turn about
                    // the screen axis. That turn sets the transform.right that ThrowArrow launches
                    // along.
                    var targetRotation = Quaternion.LookRotation(lookDir, transform.TransformDirection(Vector3.up));
                    transform.rotation = new Quaternion(0, 0, targetRotation.z, targetRotation.w);
                }
            } else {  // Before the shooting arrow is thrown                 
                // Aim is applied only when the resulting z angle is below 85 or above 275, that is
                // within 85 degrees of zero; outside that range the arrow and bow keep their last
                // rotation. The bow is turned through TutorialManager with the same quaternion so
                // the two stay aligned.
                if (lookDir != Vector3.zero && trajectorySpeed != 0) {
                    var targetRotation = Quaternion.LookRotation(lookDir, transform.TransformDirection(Vector3.up));
                    Quaternion quaternion = new Quaternion(0, 0, targetRotation.z, targetRotation.w);
                    if (quaternion.eulerAngles.z >= 0 && quaternion.eulerAngles.z < 85 || quaternion.eulerAngles.z > 275 && quaternion.eulerAngles.z <= 360) {
                        transform.rotation = quaternion;
                        SingletonBehaviour<TutorialManager>.instance.ChangeBowRotation(quaternion);
                    }
                }
            }
            // End of Making spear rotation 
        }
    }

    private void OnTriggerEnter2D(Collider2D coll) {
        // Hits on objects tagged EnemyBow or Platform are ignored. Only colliders whose parent is
        // tagged Enemy have an effect, and any other hit does nothing.
        if (coll.tag == "EnemyBow" || coll.tag == "Platform") {
            return;
        }
        if (coll.transform.parent != null && coll.transform.parent.tag == "Enemy") {
            // Enemy'e carpinca ok Enemy üzerinde kalsin ve Enemy ile birlikte hareket etsin
            rigidBody.isKinematic = true;
            rigidBody.velocity = Vector2.zero;

            transform.SetParent(coll.transform);
            // Disabling colli after parenting stops further trigger calls, so later overlaps do
            // not spawn more blood.
            colli.enabled = false;

            // Binding Blood Particle System to Enemy
            GameObject bloodParticleInstance = Instantiate(bloodParticleSystem, tipOfArrow.position, Quaternion.Euler(0, 270, 0));
            SingletonBehaviour<SoundController>.instance.PlayBloodSquirtSound();
            bloodParticleInstance.transform.SetParent(coll.transform);
        }
    }

    /// <summary>
    /// Launches along transform.right, the facing left by the aim rotation. Speed uses the same
    /// distance * 20 rule as the pull, clamped to 10..30; for example, a 0.3-unit drag gives 6 and
    /// is raised to 10. The body is made dynamic before the single Force-mode push, then the arrow
    /// is made fully visible and the bow is shown empty. isThrown ends input handling in Update.
    /// </summary>
    private void ThrowArrow() {
        var direction = transform.right;
        float throwSpeed = (Vector3.Distance(touchStartPos, touchEndPos) * 20);
        if (throwSpeed > maxSpeed) {
            throwSpeed = maxSpeed;
        } else if (throwSpeed < minSpeed) {
            throwSpeed = minSpeed;
        }

        rigidBody.isKinematic = false;
        rigidBody.AddForce(direction * throwSpeed, ForceMode2D.Force);
        SingletonBehaviour<SoundController>.instance.PlayArrowThrowSound();
        isThrown = true;
        LeanTween.alpha(this.gameObject, 1, 0);
        SingletonBehaviour<TutorialManager>.instance.BowEmpty();
    }
}
