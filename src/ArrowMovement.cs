/*
 * Keeps the arrow frozen and transparent while the player drags on the left half of the screen,
 * then launches it. Update reads several touches or the mouse, turns the drag into an aim
 * direction and a clamped speed, steps the bow pull animation and sound through four levels, and
 * draws a predicted path whose length depends on bow, item or character. On release after the
 * start interval, ThrowArrow makes the body dynamic and applies force; the Chukonu bow also clones
 * the arrow twice with delayed launches. After launch, Update turns the arrow along its velocity
 * and OnTriggerEnter2D handles enemy hits, helmets, potions and coin cases.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ArrowMovement : MonoBehaviour
	{
		[SerializeField] private GameObject bloodParticleSystem;
		[SerializeField] private Transform tipOfArrow;
		[SerializeField] private GameObject trajectoryPrefab;
		[SerializeField] private GameObject trajectoryPoint;
		[SerializeField] private Material currentLineMaterial;
		
		/// <summary>
		/// Drag endpoints in world space with z forced to 0; their difference gives both aim
		/// direction and pull strength.
		/// </summary>
		private Vector3 touchStartPos;
		private Vector3 touchEndPos;
		/// <summary>
		/// Only changed when the drag points right (dir.x &gt; 0), so pulling back to the left aims
		/// to the right; after the throw it follows the velocity.
		/// </summary>
		private Vector3 lookDir = Vector3.zero;
		private Rigidbody2D rigidBody;
		private Collider2D colli;
		public bool isThrown;
		/// <summary>
		/// Speed bands: above 30 is level 4 and clamped, above 20 level 3, above 10 level 2,
		/// otherwise level 1 raised to 10.
		/// </summary>
		private float maxSpeed = 30f;
		private float bow3Speed = 20f;
		private float minSpeed = 10f;
		private List<LineRenderer> lrList;
		/// <summary>
		/// Aiming speed and throwing only start once throwInterval seconds have passed since Start.
		/// </summary>
		private float startTime;
		private float throwInterval;
		/// <summary>
		/// Last pull level shown (0 before any pull, then 1 to 4), so each level's animation and
		/// sound play once per change instead of every frame.
		/// </summary>
		private int bowState;
		private float trajectorySpeed;
		private bool isFTOn;
		/// <summary>
		/// Pressure of the latest touch, used as throw strength when pressure throwing is on.
		/// </summary>
		private float touchPressure;

		public Transform TipOfArrow => tipOfArrow;

		/// <summary>
		/// Kinematic with zero velocity, so gravity does not move the arrow while it is aimed; the
		/// zero-duration alpha tween hides it until the throw.
		/// </summary>
		private void OnEnable()
		{
			LeanTween.alpha(gameObject, 0, 0);
			
			rigidBody = GetComponent<Rigidbody2D>();
		    rigidBody.isKinematic = true;   
		    rigidBody.velocity = Vector2.zero;
			
		    colli = GetComponent<Collider2D>();
		}

		private void Start()
		{
			lrList = new List<LineRenderer>();
			throwInterval = GameManager.instance.ArrowStartAnimTime;
			startTime = Time.time;
			bowState = 0;
			GenerateUniqueName();

			// Pressure throwing counts as on only when the stored value is exactly 1.
			isFTOn = (EncryptedPlayerPrefs.GetInt("FTOn", 0) == 1);
		}

		private void Update()
		{
			// While over or paused no input is read; a flying arrow still turns along its
			// velocity.
			if (GameManager.instance.IsGameOver || GameManager.instance.IsGamePaused || Time.timeScale == 0)
			{
				if (!rigidBody.isKinematic && isThrown)
				{
					Quaternion rot = Quaternion.LookRotation(rigidBody.velocity, transform.TransformDirection(Vector3.up)); 
			        // Only the z and w parts are kept, so the sprite turns about the screen axis
			        // alone.
			        transform.rotation = new Quaternion(0, 0, rot.z, rot.w);
				}
				
				return;
			}

			Vector3 arrowPos = transform.position;
			if (arrowPos.y < -6)
			{
				Destroy(gameObject);
			}

			if (!isThrown)
			{
				// Several touches go through the touch list; otherwise the mouse path runs, which
				// Unity by default also feeds from a single touch.
				if (Input.touchCount > 1)
				{
					var touches = Input.touches;
					for (int i = 0; i < Input.touchCount; i++)
					{
						Vector3 touchPos = Camera.main.ScreenToWorldPoint(touches[i].position);
						// Only the left half (x < 0) counts, minus the top-left corner x < -3.5, y
						// > 3; a touch at (-4, 3.5) is skipped by the continue for all its phases.
						if (touches[i].phase == TouchPhase.Began && touchPos.x < 0)
						{
							if (touchPos.x < -3.5 && touchPos.y > 3)
							{
								continue;
							}
							touchStartPos = new Vector3(touchPos.x, touchPos.y, 0);
						}
						if (touches[i].phase == TouchPhase.Ended && touchPos.x < 0)
						{
							if (touchPos.x < -3.5 && touchPos.y > 3)
							{
								continue;
							}
				        
				        	if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(touches[i].fingerId)) 
				        	{
				        		// Releasing too early or while the non-permeable shield is active
				        		// only empties the bow.
				        		if (Time.time - startTime > throwInterval && !GameManager.instance.IsNonPermeableShieldActive)
				        		{
				        			touchEndPos = new Vector3(touchPos.x, touchPos.y, 0);
				        			ThrowArrow();
				        			// Stops handling further touches this frame once the arrow is
				        			// gone.
				        			break;
							    }
							    else if (!GameManager.instance.IsGameOver)
							    {
							    	GameManager.instance.BowEmpty();
							    }				        		
				        	}
						}
						if (touches[i].phase == TouchPhase.Moved && touchPos.x < 0)
						{
							if (touchPos.x < -3.5 && touchPos.y > 3)
							{
								continue;
							}
							
							touchEndPos = new Vector3(touchPos.x, touchPos.y, 0);
							touchPressure = touches[i].pressure;
							Vector3 dir = (touchStartPos - touchEndPos).normalized;
				    		// Example: start (-2, 0), end (-4, -1) gives dir about (0.89, 0.45),
				    		// so the aim updates; dragging to the right leaves the last aim.
				    		if (dir.x > 0f)
				    		{
				    			lookDir = dir;
				    		}
				    		if (Time.time - startTime > throwInterval)
							{
								// Drag length times 20; a 1.2 unit drag gives 24, which lies in
								// the 20 to 30 band and selects level 3.
								trajectorySpeed = Vector3.Distance(touchStartPos, touchEndPos) * 20;
								if (trajectorySpeed > maxSpeed)
								{
									if (!GameManager.instance.IsGameOver && bowState != 4)
									{
				        				GameManager.instance.BowPull4();
				        				SoundController.instance.PlayYayGerme4Sound();
										bowState = 4;
									}
									trajectorySpeed = maxSpeed;
								}
								else if (trajectorySpeed > bow3Speed)
								{
									if (!GameManager.instance.IsGameOver && bowState != 3)
									{
				        				GameManager.instance.BowPull3();
				        				SoundController.instance.PlayYayGerme3Sound();
										bowState = 3;
									}
								}
								else if (trajectorySpeed > minSpeed)
								{
									if (!GameManager.instance.IsGameOver && bowState != 2)
									{
				        				GameManager.instance.BowPull2();
				        				SoundController.instance.PlayYayGerme2Sound();
										bowState = 2;
									}
								}
								else
								{
									if (!GameManager.instance.IsGameOver && bowState != 1)
									{
				        				GameManager.instance.BowPull1();
				        				SoundController.instance.PlayYayGerme1Sound();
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
					Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
					bool inCorner = mousePos.x < -3.5 && mousePos.y > 3;
				    // Press, release and hold are checked in that order as else-ifs, so only one
				    // of them acts per frame.
				    if (Input.GetMouseButtonDown(0) && mousePos.x < 0 && !inCorner)
				    {
				        touchStartPos = new Vector3(mousePos.x, mousePos.y, 0);
				    }
				    else if (Input.GetMouseButtonUp(0) && mousePos.x < 0 && !inCorner
				        && !UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
				    {
				        if (Time.time - startTime > throwInterval && !GameManager.instance.IsNonPermeableShieldActive)
				        {
				        	touchEndPos = new Vector3(mousePos.x, mousePos.y, 0);
						    ThrowArrow();
						}
						else if (!GameManager.instance.IsGameOver)
						{
							GameManager.instance.BowEmpty();
						}
				 	}
				    else if (Input.GetMouseButton(0) && mousePos.x < 0 && !inCorner)
				    {
				        touchEndPos = new Vector3(mousePos.x, mousePos.y, 0);
				        if (Input.touchCount > 0)
				        	touchPressure = Input.GetTouch(0).pressure;
				    	Vector3 dir = (touchStartPos - touchEndPos).normalized;
				    	if (dir.x > 0f)
				    	{
				    		lookDir = dir;
				    	}
				    	if (Time.time - startTime > throwInterval)
						{
							trajectorySpeed = Vector3.Distance(touchStartPos, touchEndPos) * 20;

							// Chukonu always shows full pull: maxSpeed + 1 lands in level 4 and is
							// clamped back to 30.
							if (InventoryController.instance.CurrentBow == BowType.Chukonu)
							{
								trajectorySpeed = maxSpeed + 1;
							}

							if (trajectorySpeed > maxSpeed)
							{
								if (!GameManager.instance.IsGameOver && bowState != 4)
								{
			        				GameManager.instance.BowPull4();
			        				SoundController.instance.PlayYayGerme4Sound();
									bowState = 4;
								}
								trajectorySpeed = maxSpeed;
							}
							else if (trajectorySpeed > bow3Speed)
							{
								if (!GameManager.instance.IsGameOver && bowState != 3)
								{
			        				GameManager.instance.BowPull3();
			        				SoundController.instance.PlayYayGerme3Sound();
									bowState = 3;
								}
							}
							else if (trajectorySpeed > minSpeed)
							{
								if (!GameManager.instance.IsGameOver && bowState != 2)
								{
			        				GameManager.instance.BowPull2();
			        				SoundController.instance.PlayYayGerme2Sound();
									bowState = 2;
								}
							}
							else
							{
								if (!GameManager.instance.IsGameOver && bowState != 1)
								{
			        				GameManager.instance.BowPull1();
			        				SoundController.instance.PlayYayGerme1Sound();	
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
				lookDir = rigidBody.velocity;
			}

			if (isThrown)
			{
				if (!rigidBody.isKinematic && lookDir != Vector3.zero)
			    {
			        Quaternion rot = Quaternion.LookRotation(lookDir, transform.TransformDirection(Vector3.up)); 
			        transform.rotation = new Quaternion(0, 0, rot.z, rot.w);
			    }
			}
		    else if (lookDir != Vector3.zero && trajectorySpeed != 0)
		    {
		    	Quaternion rot = Quaternion.LookRotation(lookDir, transform.TransformDirection(Vector3.up)); 
		        Quaternion zRot = new Quaternion(0, 0, rot.z, rot.w);
		        // Accepts angles within 85 degrees of pointing right, [0, 85) or (275, 360];
		        // steeper aims leave arrow, bow and path unchanged this frame.
		        if (zRot.eulerAngles.z >= 0 && zRot.eulerAngles.z < 85 || zRot.eulerAngles.z > 275 && zRot.eulerAngles.z <= 360)
				{
		        	transform.rotation = zRot;
		        	GameManager.instance.ChangeBowRotation(zRot);
		        	// Path start speed is trajectorySpeed / 50 / a; at 30 that is about 17.3 units
		        	// per second. b is the base path length, scaled by the first equipment match
		        	// below.
		        	float a = 0.0347f;
		        	float b = 2.3f;
		        	// With a non-permeable shield up no path is drawn and the wait warning is
		        	// shown instead.
		        	if (!GameManager.instance.Shield.activeSelf || InventoryController.instance.CurrentShield == ShieldType.Permeable)
		        	{
			        	if (InventoryController.instance.CurrentBow == BowType.Bow3)
			        	{				        		
	        				// Lengths: Bow3 2.3, Bow4 4.6, Bow5 and the two named bows 6.9,
	        				// HawkEye 9.2, the three characters 5.75; with no match no path is
	        				// drawn.
	        				PlotTrajectory(transform.position, lookDir * trajectorySpeed / 50 / a, .05f, b);
			        	}
			        	else if(InventoryController.instance.CurrentBow == BowType.Bow4)
			        	{				        		
	        				PlotTrajectory(transform.position, lookDir * trajectorySpeed / 50 / a, .05f, 2 * b);
			        	}
			        	else if(InventoryController.instance.CurrentBow == BowType.Bow5 ||
								InventoryController.instance.CurrentBow == BowType.SorcererBow ||
			        			InventoryController.instance.CurrentBow == BowType.ElvisBow)
			        	{				        		
	        				PlotTrajectory(transform.position, lookDir * trajectorySpeed / 50 / a, .05f, 3 * b);
			        	}
			        	else if (InventoryController.instance.CurrentItems.Contains(ItemType.HawkEye))
			        	{				        		
	        				PlotTrajectory(transform.position, lookDir * trajectorySpeed / 50 / a, .05f, 4 * b);
			        	}
			        	else if (InventoryController.instance.CurrentCharacter == CharacterType.Janissary
			        		|| InventoryController.instance.CurrentCharacter == CharacterType.Bogatyr
			        		|| InventoryController.instance.CurrentCharacter == CharacterType.Templar)
			        	{				        		
	        				PlotTrajectory(transform.position, lookDir * trajectorySpeed / 50 / a, .05f, 2.5f * b);
			        	}
		        	}
		        	else
		        	{
		        		GameManager.instance.ShieldWaitWarning.SetActive(true);
		        	}
		        }
		    }
		}

		private void OnTriggerEnter2D(Collider2D coll)
		{
			// Enemy bows and platforms never affect the arrow.
			if (coll.tag == "EnemyBow" || coll.tag == "Platform")
			{
				return;
			}

			// The wearer is found two parents above the helmet collider. The helmet is detached,
			// its collider disabled and pushed right with force 100, unless the arrow is Strong or
			// the wearer is a Bogatyr; Destroy is deferred, so the checks below still run.
			if (coll.tag == "Helmet" && InventoryController.instance.CurrentArrow != ArrowType.Strong && coll.transform.parent.parent.GetComponent<EnemyBehaviour>().Type != EnemyType.Bogatyr)
			{
				SoundController.instance.PlayHelmetDownSound();
				Destroy(gameObject);
				coll.transform.SetParent(null);
				Rigidbody2D rb = coll.GetComponent<Rigidbody2D>();
				coll.GetComponent<PolygonCollider2D>().enabled = false;
				rb.isKinematic = false;
				rb.AddForce(new Vector2(100F, 0F));
			}

			// Enemy parts are children of Enemy-tagged objects. Non-Strong arrows, and any arrow
			// hitting a dragon on a campaign dragon level, stop and stick to the hit part with
			// their collider off so no more triggers fire; Strong arrows otherwise pass through.
			if (coll.transform.parent != null && coll.transform.parent.tag == "Enemy")
			{
				if (InventoryController.instance.CurrentArrow != ArrowType.Strong 
					|| (InventoryController.instance.CampaignMode && InventoryController.instance.DragonLevels.Contains(InventoryController.instance.CampaignLevel) && coll.transform.parent.GetComponent<DragonBehaviour>()))
	        	{
	        		rigidBody.isKinematic = true;   
			    	rigidBody.velocity = Vector2.zero;
					
	        		transform.SetParent(coll.transform); 
	        		colli.enabled = false;
	        	}
	        	else
	        	{
	        		SoundController.instance.PlayArrowPenetrateSound();
	        	}
	        	
				// Blood spawns at the tip on every enemy hit and is parented to the hit part so it
				// moves with it.
				GameObject bloodPar = Instantiate(bloodParticleSystem, tipOfArrow.position, Quaternion.Euler(0f, 270, 0f));
				SoundController.instance.PlayBloodSquirtSound();
				bloodPar.transform.SetParent(coll.transform); 
	        }
	        else if (coll.tag == "HealthPotion")
	        {
	        	Destroy(coll.gameObject);
	        	SoundController.instance.PlayPotionShatterSound();
	      		GameManager.instance.PlayerHealthPotion();
	      		// Potions and coin cases consume every arrow except Strong ones.
	      		if (InventoryController.instance.CurrentArrow != ArrowType.Strong)
	      		{
	      			Destroy(gameObject);
	      		}
	        }
	        else if (coll.tag == "CoinCase" || coll.tag == "CoinCaseBlue" || coll.tag == "CoinCaseRed")
	        {
	        	GameManager.instance.PlayerCoinCase(coll.gameObject);
	        	if (InventoryController.instance.CurrentArrow != ArrowType.Strong)
	      		{
	      			Destroy(gameObject);
	      		}
	        }
	        else if (coll.tag == "HelmetPrefab")
	        {
	        	// The arrow removes the helmet object's first child and keeps flying.
	        	Destroy(coll.transform.GetChild(0).gameObject);
	        	GameManager.instance.PlayerShotHelmet(coll.gameObject);
	        }
		}

		/// <summary>
		/// Launches along transform.right, the rotation set while aiming. Force is drag length
		/// times 20, or pressure times 10 when supported and enabled, clamped to 10 to 30; pressure
		/// 0.6 gives 6, raised to 10.
		/// </summary>
		private void ThrowArrow()
	    {
	        Vector3 dir = transform.right;
	        float newForce = Vector3.Distance(touchStartPos, touchEndPos) * 20;
	        if (Input.touchPressureSupported && isFTOn)
	        {
	        	newForce = touchPressure * 10;
	        }

	    	if (newForce > maxSpeed)
	        {
	        	newForce = maxSpeed;
	        }
	        else if (newForce < minSpeed)
	        {
	        	newForce = minSpeed;
	        }

	        rigidBody.isKinematic = false;
	        // The preview path is removed on launch.
	        RemoveTrajectoryLines();
			if (InventoryController.instance.CurrentBow == BowType.Chukonu)
			{
				// Two clones of this arrow: the first gets a speed between 33 and 36 after 0.2 s,
				// the second between 24 and 27 after 0.4 s; the original flies at maxSpeed.
				for (int i = 0; i < 2; i++)
				{
					var arrow = Instantiate(gameObject);

					var speedRandom = UnityEngine.Random.Range(-6f, -3f);
					if (i == 0)
					{
						speedRandom = UnityEngine.Random.Range(6f, 3f);
					}

					arrow.GetComponent<ArrowMovement>().ThrowArrowChukonu(maxSpeed + speedRandom, 0.2f * (i + 1));
				}
				
				rigidBody.AddForce(dir * maxSpeed, ForceMode2D.Force);
			}
			else
			{
				rigidBody.AddForce(dir * newForce, ForceMode2D.Force);
			}

			if (InventoryController.instance.CurrentArrow == ArrowType.Normal)
			{
				SoundController.instance.PlayArrowThrowSound();
			}
			else if (InventoryController.instance.CurrentArrow == ArrowType.Flamed)
			{
				SoundController.instance.PlayArrowThrowFlamedSound();
			}
			else
			{
				SoundController.instance.PlayArrowThrowStrongSound();
			}
	        
	        isThrown = true;

	        // Made fully visible at the moment of launch.
	        LeanTween.alpha(gameObject, 1, 0);
	        	
	        GameManager.instance.BowEmpty();
	    }

	    /// <summary>
	    /// Launch entry for Chukonu clones; the clone starts kinematic again through its own
	    /// OnEnable and keeps the rotation copied from the original.
	    /// </summary>
	    public void ThrowArrowChukonu(float speed, float waitTime)
    	{
	        StartCoroutine(_ThrowArrowChu(speed, waitTime));
	    }

	    /// <summary>
	    /// Waits, then applies the given speed along its own right direction and marks itself
	    /// thrown.
	    /// </summary>
	    private IEnumerator _ThrowArrowChu(float speed, float waitTime)
	    {
	        yield return new WaitForSeconds(waitTime);
			
			var dir = transform.right;
	        
	        rigidBody.isKinematic = false;
	        rigidBody.AddForce(dir * speed, ForceMode2D.Force);
	        isThrown = true;

	        LeanTween.alpha(gameObject, 1, 0);
	    }

	    private void GenerateUniqueName()
	    {
	    	// The name joins two random float values after a fixed prefix.
	    	gameObject.name = "Arrow_" + UnityEngine.Random.Range(1.1f, 100.1f) + "AA" + UnityEngine.Random.value;
	    }

	    /// <summary>
	    /// Constant-acceleration position p = start + v·t + ½·g·t² using the 3D gravity setting.
	    /// </summary>
	    public Vector3 PlotTrajectoryAtTime(Vector3 start, Vector3 startVelocity, float time)
		{
		    return start + startVelocity * time + Physics.gravity * time * time * 0.5f;
		}
		
		/// <summary>
		/// Samples every timestep and draws one segment from the previous sample, stopping at the
		/// first sample farther than maxDistance in a straight line from start. At about 17.3 units
		/// per second horizontal and step 0.05, samples fall near 0.86, 1.73 and 2.6 units, so a
		/// 2.3 limit yields two segments.
		/// </summary>
		public void PlotTrajectory(Vector3 start, Vector3 startVelocity, float timestep, float maxDistance)
		{
			int i = 1;
			RemoveTrajectoryLines();
			lrList = new List<LineRenderer>();
			Vector3 prev = start;
		    for (int j = 1;; j++)
		    {
		        float t = timestep * j;
		        Vector3 pos = PlotTrajectoryAtTime(start, startVelocity, t);
				float dist = Vector3.Distance(start, pos);
				if (dist > maxDistance)
				{
					break;
				}
				
				i++;
				
				LineRenderer lr = CreateAndGetLine();
				lrList.Add(lr);
		        lr.SetVertexCount(2);
		        lr.SetPosition(0, prev);
		        lr.SetPosition(1, pos);
				float distance = Vector3.Distance(prev, pos);
				// Tiles the line texture in proportion to segment length, 12 repeats per unit.
				// Reading material gives each line its own copy, which RemoveTrajectoryLines
				// destroys.
				lr.material.mainTextureScale = new Vector2(distance * 12, 1);
		        
		        prev = pos;
		    }
		}

		/// <summary>
		/// Destroys each line's material copy and object; entries already destroyed test false and
		/// are skipped. The list is not cleared, so PlotTrajectory replaces it after calling this.
		/// </summary>
		private void RemoveTrajectoryLines()
		{
			for (int j = 0; j < lrList.Count; j++)
			{
				if (lrList[j])
				{
		        	Destroy(lrList[j].material);
		        	Destroy(lrList[j].gameObject);
				}
			}
		}

		/// <summary>
		/// Each segment is a new GameObject at the arrow's position with a 0.08 wide line using the
		/// shared line material.
		/// </summary>
		private LineRenderer CreateAndGetLine()
		{
			GameObject line = new GameObject();
			line.transform.position = transform.position;
			LineRenderer lr = line.AddComponent<LineRenderer>();
			lr.SetWidth(.08f, .08f);
			lr.material = currentLineMaterial;
			return lr;
		}		
		
		/// <summary>
		/// Removes any preview lines left when the arrow is destroyed.
		/// </summary>
		private void OnDestroy()
		{
			RemoveTrajectoryLines();
		}
	}
