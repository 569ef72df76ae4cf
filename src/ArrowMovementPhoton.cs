using System.Collections;
using UnityEngine;

/// <summary>
/// The player's arrow in a duel, made with PhotonNetwork.Instantiate so the opponent holds a copy.
/// The owner's copy is aimed by a drag on the left half of the screen as ArrowMovement is, drawing
/// the bow through MultiGameContPhoton.BowPull1 to 4, and is thrown on release; its aim is
/// streamed and its throw sent by RPC. The opponent's copy stands mirrored at the enemy's bow,
/// turns that bow with the streamed aim, and flies mirrored when the throw arrives.
/// </summary>
public class ArrowMovementPhoton : Photon.MonoBehaviour
{
    private Vector3 touchStartPos;
    private Vector3 touchEndPos;
    private Vector3 lookDir = Vector3.zero;
    private Rigidbody2D rigidBody;
    private Collider2D colli;
    public bool isThrown;
    private float maxSpeed = 30f;
    private float bow3Speed = 20f;
    private float minSpeed = 10f;
    private float startTime;
    private float throwInterval;
    private int bowState;
    private float trajectorySpeed;

    void OnEnable()
    {
        // Hidden and still until thrown: the bow shows the drawn arrow.
        LeanTween.alpha(gameObject, 0, 0);

        rigidBody = GetComponent<Rigidbody2D>();
        rigidBody.isKinematic = true;
        rigidBody.velocity = Vector2.zero;

        colli = GetComponent<Collider2D>();
    }

    void Start()
    {
        throwInterval = MultiGameContPhoton.instance.ArrowStartAnimTime;
        startTime = Time.time;
        bowState = 0;
        GenerateUniqueName();

        if (!photonView.isMine)
        {
            transform.position = Mirror(transform.position);
            GetComponent<SpriteRenderer>().sprite = MultiGameContPhoton.instance.ArrowRightSprites[(int)MultiGameContPhoton.instance.EnemyBowType];
        }
    }

    void Update()
    {
        if (MultiGameContPhoton.instance.IsGameOver || MultiGameContPhoton.instance.IsGamePaused || Time.timeScale == 0)
            return;

        // Only the owner destroys a networked arrow; the copies go with it.
        if (photonView.isMine && transform.position.y < -6)
        {
            PhotonNetwork.Destroy(gameObject);
            return;
        }

        if (!photonView.isMine || isThrown)
            return;

        // Several fingers are read as touches; one finger comes as the mouse.
        if (Input.touchCount > 1)
        {
            Touch[] touches = Input.touches;
            for (int i = 0; i < Input.touchCount; i++)
            {
                Vector3 touchPos = Camera.main.ScreenToWorldPoint(touches[i].position);
                if (!InAimArea(touchPos))
                    continue;

                if (isThrown)
                    break;
                if (touches[i].phase == TouchPhase.Began)
                    touchStartPos = new Vector3(touchPos.x, touchPos.y, 0);
                else if (touches[i].phase == TouchPhase.Ended && !UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(touches[i].fingerId))
                    Release(touchPos);
                else if (touches[i].phase == TouchPhase.Moved)
                    Aim(touchPos);
            }
        }
        else
        {
            Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            if (!InAimArea(mousePos))
                return;

            if (Input.GetMouseButtonDown(0))
                touchStartPos = new Vector3(mousePos.x, mousePos.y, 0);
            else if (Input.GetMouseButtonUp(0) && !UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
                Release(mousePos);
            else if (Input.GetMouseButton(0))
                Aim(mousePos);
        }
    }

    // The left half of the screen, but for its top-left corner.
    bool InAimArea(Vector3 pos)
    {
        return pos.x < 0 && !(pos.x < -3.5 && pos.y > 3);
    }

    void Aim(Vector3 pos)
    {
        touchEndPos = new Vector3(pos.x, pos.y, 0);
        // The arrow points from the finger back to where the drag began, forward only.
        Vector3 dir = (touchStartPos - touchEndPos).normalized;
        if (dir.x > 0f)
            lookDir = dir;

        if (Time.time - startTime > throwInterval)
        {
            trajectorySpeed = Vector3.Distance(touchStartPos, touchEndPos) * 20;
            // Chukonu always shows the top pull stage.
            if (InventoryController.instance.CurrentBow == BowType.Chukonu)
                trajectorySpeed = maxSpeed + 1;

            if (trajectorySpeed > maxSpeed)
            {
                Pull(4);
                trajectorySpeed = maxSpeed;
            }
            else if (trajectorySpeed > bow3Speed)
                Pull(3);
            else if (trajectorySpeed > minSpeed)
                Pull(2);
            else
            {
                Pull(1);
                trajectorySpeed = minSpeed;
            }
        }

        if (lookDir != Vector3.zero && trajectorySpeed != 0)
        {
            Quaternion rot = Quaternion.LookRotation(lookDir, transform.TransformDirection(Vector3.up));
            Quaternion zRot = new Quaternion(0, 0, rot.z, rot.w);
            // Within about 85 degrees above or below straight right.
            if (zRot.eulerAngles.z >= 0 && zRot.eulerAngles.z < 85 || zRot.eulerAngles.z > 275 && zRot.eulerAngles.z <= 360)
            {
                transform.rotation = zRot;
                MultiGameContPhoton.instance.ChangeBowRotation(zRot);
            }
        }
    }

    // Each stage is drawn once, on entry.
    void Pull(int stage)
    {
        if (bowState == stage)
            return;

        if (stage == 1)
            MultiGameContPhoton.instance.BowPull1();
        else if (stage == 2)
            MultiGameContPhoton.instance.BowPull2();
        else if (stage == 3)
            MultiGameContPhoton.instance.BowPull3();
        else
            MultiGameContPhoton.instance.BowPull4();
        bowState = stage;
    }

    void Release(Vector3 pos)
    {
        // Released before the bow is loaded, the arrow stays.
        if (Time.time - startTime > throwInterval)
        {
            touchEndPos = new Vector3(pos.x, pos.y, 0);
            ThrowArrow();
        }
    }

    void ThrowArrow()
    {
        Vector3 dir = transform.right;
        // Launch force is the drag length times 20, within [10, 30].
        float newForce = Mathf.Clamp(Vector3.Distance(touchStartPos, touchEndPos) * 20, minSpeed, maxSpeed);

        if (InventoryController.instance.CurrentBow == BowType.Chukonu)
        {
            // Two more arrows follow 0.2 s and 0.4 s later, and every one flies at full force.
            for (int i = 0; i < 2; i++)
            {
                GameObject arrow = PhotonNetwork.Instantiate(MultiGameContPhoton.instance.ArrowPrefab.name, transform.position, transform.rotation, 0);
                arrow.GetComponent<SpriteRenderer>().sprite = GetComponent<SpriteRenderer>().sprite;
                arrow.GetComponent<ArrowMovementPhoton>().ThrowArrowChukonu(0.2f * (i + 1));
            }
            newForce = maxSpeed;
        }

        Launch(dir * newForce, InventoryController.instance.CurrentArrow);
        photonView.RPC("Thrown", PhotonTargets.Others, transform.position, dir * newForce);
        MultiGameContPhoton.instance.BowEmpty();

        if (InventoryController.instance.MultiPlayWithBot)
            BotController.instance.PlayerArrowThrown(dir);
    }

    public void ThrowArrowChukonu(float waitTime)
    {
        StartCoroutine(_ThrowArrowChu(waitTime));
    }

    IEnumerator _ThrowArrowChu(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        Vector3 force = transform.right * maxSpeed;
        Launch(force, InventoryController.instance.CurrentArrow);
        photonView.RPC("Thrown", PhotonTargets.Others, transform.position, force);
    }

    void Launch(Vector3 force, ArrowType arrowType)
    {
        rigidBody.isKinematic = false;
        rigidBody.AddForce(force, ForceMode2D.Force);

        if (arrowType == ArrowType.Flamed)
            SingletonBehaviour<SoundController>.instance.PlayArrowThrowFlamedSound();
        else if (arrowType == ArrowType.Strong)
            SingletonBehaviour<SoundController>.instance.PlayArrowThrowStrongSound();
        else
            SingletonBehaviour<SoundController>.instance.PlayArrowThrowSound();

        isThrown = true;
        LeanTween.alpha(gameObject, 1, 0);
    }

    // The opponent's copy: its aim turns the enemy's bow until the throw.
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            if (!isThrown)
                stream.SendNext(transform.rotation.eulerAngles.z);
        }
        else
        {
            float syncRotation = (float)stream.ReceiveNext();
            if (!isThrown)
                MultiGameContPhoton.instance.ChangeEnemyBowRotation(syncRotation);
        }
    }

    // The opponent's copy is thrown from the mirrored place, mirrored.
    [PunRPC]
    void Thrown(Vector3 pos, Vector3 force)
    {
        transform.position = Mirror(pos);
        Launch(new Vector3(-force.x, force.y, 0), MultiGameContPhoton.instance.EnemyArrowType);
    }

    // Each side sees itself on the left: x is mirrored as MultiGameContPhoton.SetEnemyStartPosition does.
    static Vector3 Mirror(Vector3 pos)
    {
        return new Vector3(-pos.x + .3f, pos.y, pos.z);
    }

    void OnTriggerEnter2D(Collider2D coll)
    {
        // Sticks in a body part of either side; LastShotPartScriptPhoton makes it a child of the
        // part.
        if (coll.transform.parent != null && (coll.transform.parent.tag == "Enemy" || coll.transform.parent.tag == "Player"))
        {
            rigidBody.isKinematic = true;
            rigidBody.velocity = Vector2.zero;
            colli.enabled = false;
        }
    }

    // The shot handlers count one hit per arrow name.
    void GenerateUniqueName()
    {
        gameObject.name = "Arrow_" + Random.Range(1.1f, 100.1f) + "AA" + Random.value;
    }
}
