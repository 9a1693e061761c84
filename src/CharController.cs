/*
 * Turns touch input from a left joystick pad and a right action pad into actions on the fighter in
 * targetBC. Left presses are kept in press order, and Update repeats the newest held direction
 * every frame as a guard, a horizontal dash or a lane change. Right presses attack, pick a skill
 * slot and start aiming. While a right button is held, Update starts the charge and then steers
 * targetFirePos at the opponent or at the touch, and the release fires it. DashToClick is the
 * shared gate for all movement and melee, limited by dashCooldown. SetSkillUnlock updates the lock
 * visuals on the skill buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CharController : MonoBehaviour {
	public static float minAnalogDashRange = 2f;
	public static float changeHeightXoffset = 99f;
	public AnalogControlV2Right actrlRightV2;

	public bool canDragAim = true;

	public bool isFreeTrackPressed;
	private int rightButtonDownIndex = -1;

	public CanvasGroup cg_analogRanged;
	public CanvasGroup cg_analogHeavy;
	public GameObject analogContainer;

	bool _isBlocked;
	/// <summary>
	/// Reads true whenever targetBC.curFearDur is positive, whatever was stored; the setter only
	/// changes the stored flag.
	/// </summary>
	public bool isBlocked {
		get {
			if (targetBC.curFearDur > 0f)
				return true;
			return _isBlocked;
		}
		set{ _isBlocked = value; }
	}
	public bool isAutoTrack;
	public BaseCharacter targetBC;
	public AnalogControl actrlLeft;

	/// <summary>
	/// Held left buttons in press order, with the last entry the newest; Update acts only on that
	/// one.
	/// </summary>
	List<int> leftButtonsDown;

	public bool isAnalogOffBtnDown;

	/// <summary>
	/// Compared with the distance between currentTouch.position and oriAutoTrackMousePos, so it is
	/// in the units of those positions.
	/// </summary>
	public float autoTrackDeadzone = 50f;
	Vector2 lastClickPos;
	public Vector2 oriAutoTrackMousePos;
	private float minSwipe = 0.1f;
	private float analog_selfDoubleTapTime = 0.3f;

	float analog_timeSinceLastSelfTap = -1f;
	float multiClickMaxOffset = 1f;
	float dashCooldown;
	protected float focusDelay = 0.1f;
	/// <summary>
	/// The list and the right index are reset on every enable, so presses held before a disable are
	/// forgotten.
	/// </summary>
	void OnEnable () {
		actrlLeft.EventOnButtonDown += aLeft_onButtonDown;
		actrlLeft.EventOnButtonUp 	+= aLeft_onButtonUp;

		actrlRightV2.EventOnButtonDown	+= aRight_onButtonDown;
		actrlRightV2.EventOnButtonUp 	+= aRight_onButtonUp;

		leftButtonsDown = new List<int>();
		rightButtonDownIndex = -1;
	}

	void aLeft_onButtonDown (int index, bool isOrganic) {
		if (isBlocked || !GameManager.isGameStarted || GameManager.instance.isPaused)
			return;
		
		// Removing before adding keeps one entry per index and moves a re-pressed button to the
		// end.
		if (leftButtonsDown.Contains(index))
			leftButtonsDown.Remove(index);
		leftButtonsDown.Add(index);
			
		string currAnimName = targetBC.currentClipName;

		switch (index) {
		case 0: //left
			bool isStandingIdle = currAnimName.In(BaseCharacter.idleClipNames) || currAnimName.In(BaseCharacter.dashClipNames);
			if (isOrganic && !targetBC.isUsingMiniShield && isStandingIdle)
				targetBC.UseMiniShield();
			break;
		case 1: //up
			break;
		case 2: //right
			break;
		case 3: //down
			break;
		case 4: //cancel
			break;
		}
	}

	void aLeft_onButtonUp (int index) {
		if (!GameManager.isGameStarted)
			return;

		if (leftButtonsDown.Contains(index))
			leftButtonsDown.Remove(index);
		// Releasing any left button drops the guard, even if other left buttons are still held.
		if (targetBC.isUsingMiniShield)
			targetBC.StopUsingMiniShield();
		switch (index) {
		case 0: //left
			break;
		case 1: //up
			break;
		case 2: //right
			break;
		case 3: //down
			break;
		case 4: //cancel
			break;
		}
	}

	void aRight_onButtonDown (int index, bool isOrganic) {
		if (isBlocked || !GameManager.isGameStarted || GameManager.instance.isPaused)
			return;
		// While this is not -1, DashToClick refuses every non-attack move, so the joystick cannot
		// move the fighter during a right press.
		rightButtonDownIndex = index;

		string currAnimName = targetBC.currentClipName;
		bool isIdle = currAnimName.In(BaseCharacter.idleClipNames);
		bool isLightHit = currAnimName.In(BaseCharacter.lightHitClipNames);
		bool isDash = currAnimName.In(BaseCharacter.dashClipNames);
		switch (index) {
		case 0: //attack
			// Attacks only when there is no weapon object or it is active, by dashing at the enemy
			// with isAttack set.
			if (targetBC.objWeapon == null || targetBC.objWeapon.activeSelf)
				DashToClick(true, targetBC.bcEnemy.transform.position);
			break;
		case 1: //ranged
			// Both slot fields are set, because Update only starts charging while they match.
			targetBC.SelectedSkillSlot = 2;
			targetBC.tmpSelectedSkillSLot = 2;
			isAutoTrack = true;
			isAnalogOffBtnDown = true;
			// Start point for the auto-track deadzone test in Update.
			oriAutoTrackMousePos = actrlRightV2.currentTouch.position;
			break;
		case 2: //heavy
			if (targetBC.objWeapon == null || targetBC.objWeapon.activeSelf) {
                // If the heavy attack is cooling down, the press falls back to a normal attack
                // dash.
                if (!targetBC.CheckSkillCoolingDown("Heavy Attack"))
                    targetBC.UseHeavyAttack();
                else
                    DashToClick(true, targetBC.bcEnemy.transform.position);
            }
			break;
		case 3: //skill1
			targetBC.SelectedSkillSlot = 0;
			targetBC.tmpSelectedSkillSLot = 0;
			isAutoTrack = true;
			isAnalogOffBtnDown = true;
			oriAutoTrackMousePos = actrlRightV2.currentTouch.position;
			break;
		case 4: //skill2
			targetBC.SelectedSkillSlot = 1;
			targetBC.tmpSelectedSkillSLot = 1;
			isAutoTrack = true;
			isAnalogOffBtnDown = true;
			oriAutoTrackMousePos = actrlRightV2.currentTouch.position;
			break;
		case 5: //transformation
			targetBC.OnClickTrueForm();
			break;
		case 6: //blast
			targetBC.UseSkillSonicBlast();
			break;
		}
	}

	void aRight_onButtonUp (int index) {
		if (!GameManager.isGameStarted)
			return;
		
		// Cleared only for the same button, so releasing a different one leaves a held button
		// recorded.
		if (rightButtonDownIndex == index)
			rightButtonDownIndex = -1;

		switch (index) {
		case 0: //attack
			break;
		case 1: //ranged
		case 3:
		case 4:
			// Fires only if a charge exists; it passes whether auto-track survived the press.
			if (targetBC.currentMediumChargeTime >= 0f)
				targetBC.ReleaseMedium(isAutoTrack);
			isAutoTrack = false;
			isAnalogOffBtnDown = false;
			// Update treats this default value as "no start point" and then skips the deadzone
			// test.
			oriAutoTrackMousePos = default(Vector2);
			break;
		case 2: //heavy
			break;
		}
	}

	void OnDisable () {
		UnsubscribeEvent();
	}

	void OnDestroy () {
		UnsubscribeEvent();
	}

	void UnsubscribeEvent () {
		actrlLeft.EventOnButtonDown -= aLeft_onButtonDown;
		actrlLeft.EventOnButtonUp 	-= aLeft_onButtonUp;

		actrlRightV2.EventOnButtonDown	-= aRight_onButtonDown;
		actrlRightV2.EventOnButtonUp 	-= aRight_onButtonUp;
	}

	bool isMouseNearEdge () {
		return Input.mousePosition.x < Screen.width * ConfigManager.screenWidthFingerPercent
			|| Input.mousePosition.x > Screen.width - Screen.width * ConfigManager.screenWidthFingerPercent;
	}

	void Start () {
		
	}

	void Update () {
		if (dashCooldown > 0f)
			dashCooldown -= Time.deltaTime;
		Vector2 mouseWPos;
		// The aim point comes from the mouse in free-track mode, otherwise from the right pad's
		// touch.
		if (isFreeTrackPressed) {
			mouseWPos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
		} else {
			mouseWPos = Camera.main.ScreenToWorldPoint (actrlRightV2.currentTouch.position);
		}

		if (!isBlocked && GameManager.isGameStarted) {
			if (leftButtonsDown.Count > 0) {
                // Only in joystick mode is a held direction repeated every frame; dashCooldown
                // inside DashToClick limits the rate.
                if (actrlLeft.isJoystick) {
                    int lastButtonDown = leftButtonsDown[leftButtonsDown.Count - 1];
                    string currAnimName = targetBC.currentClipName;
                    switch (lastButtonDown) {
                        case 0:
                            if (!targetBC.isUsingMiniShield && currAnimName.In(BaseCharacter.idleClipNames))
                                targetBC.UseMiniShield();
                            break;
                        case 1:
                            // Index 1 dashes right by minAnalogDashRange (2 units) and index 3
                            // dashes left.
                            DashToClick(false, targetBC.transform.position + Vector3.right * minAnalogDashRange);
                            break;
                        case 2:
                            // Index 2 aims one lane lower (from level 2 to height1, otherwise
                            // height0) and index 4 one lane higher; DashToClick picks the lane
                            // from this y.
                            DashToClick(false, new Vector3(targetBC.transform.position.x, targetBC.heightLevel == 2 ? GameManager.height1 : GameManager.height0));
                            break;
                        case 3:
                            DashToClick(false, targetBC.transform.position + Vector3.left * minAnalogDashRange);
                            break;
                        case 4:
                            DashToClick(false, new Vector3(targetBC.transform.position.x, targetBC.heightLevel == 0 ? GameManager.height1 : GameManager.height2));
                            break;
                    }
                }
            }
		}

		if (isAnalogOffBtnDown || isFreeTrackPressed) {
			// A positive charge multiplier means charging is under way, so only the aim is
			// steered; otherwise the code tries to start a charge.
			if (targetBC.totalMedChargeMult > 0) {
				if (isAutoTrack) {
					// Once the touch moves past the deadzone, auto-track is off for the rest of
					// the press. For example, a 60 moved against a deadzone of 50 gives manual
					// aim, and the release then passes false.
					if (oriAutoTrackMousePos != default(Vector2) && Vector2.Distance(actrlRightV2.currentTouch.position, oriAutoTrackMousePos) > autoTrackDeadzone) {
						isAutoTrack = false;
					} else {
						// A knocked-down enemy is aimed 0.5 units above its hitbox offset.
						if (targetBC.bcEnemy.isKnockdown) {
							targetBC.targetFirePos = targetBC.bcEnemy.transform.position + (Vector3)targetBC.bcEnemy.hitBox.offset + Vector3.up * 0.5f;
						} else {
							targetBC.targetFirePos = targetBC.bcEnemy.transform.position + (Vector3)targetBC.bcEnemy.hitBox.offset;
						}
					}
				} else {
					targetBC.targetFirePos = mouseWPos;
				}
			} else {
				// A charge starts only when none is running, the clip is idle, light-hit or dash,
				// the slot is confirmed, the enemy is within maxCharDistance and alive; movement
				// is stopped first.
				if (targetBC.currentMediumChargeTime <= 0) {
					string currAnimName = targetBC.currentClipName;
					bool isIdle = currAnimName.In(BaseCharacter.idleClipNames);
					bool isLightHit = currAnimName.In(BaseCharacter.lightHitClipNames);
					bool isDash = currAnimName.In(BaseCharacter.dashClipNames);
					if (isIdle || isLightHit || isDash) {
						if (targetBC.tmpSelectedSkillSLot == targetBC.SelectedSkillSlot) {
							if (Mathf.Abs(targetBC.transform.position.x - targetBC.bcEnemy.transform.position.x) <= GameManager.maxCharDistance && !targetBC.bcEnemy.isDead) {
								targetBC.StopAllMovements();
								targetBC.StartChargingMedium();
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Rejects the move while a charge or release is running, ki shots remain, the cooldown is
	/// running, or a right button is held for a non-attack move.
	/// </summary>
	void DashToClick (bool isAttack = false, Vector3 clickedPos = default(Vector3)) {
		if (targetBC.currentMediumChargeTime > 0f || 
			targetBC.isReleasingMedium || 
			targetBC.remainingKiblastShots > 0 ||
			dashCooldown > 0f ||
			(!isAttack && rightButtonDownIndex != -1))
			return;
		
		// The cooldown is spent before the "Attack" clip check, so a call ignored during that clip
		// still starts the cooldown.
		dashCooldown = ConfigManager.dashCooldown;
		string currAnimName = targetBC.currentClipName;
		if (currAnimName != "Attack") {
			// The default position falls back to the mouse's world position.
			if (clickedPos == default(Vector3))
				clickedPos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
			// The y value picks a lane: at or below hitZoneLevel0 gives 0, up to hitZoneLevel1
			// gives 1, and above that gives 2. A lane change happens only if it differs from the
			// current level and lies within changeHeightXoffset horizontally; otherwise the move
			// is horizontal.
			if (clickedPos.y <= GameManager.hitZoneLevel0 && targetBC.heightLevel != 0 && Mathf.Abs(clickedPos.x - targetBC.transform.position.x) <= changeHeightXoffset) {
				targetBC.ToZone(0);
				GameManager.EnlargeZone0();
			} else if (clickedPos.y > GameManager.hitZoneLevel0 && clickedPos.y <= GameManager.hitZoneLevel1 && targetBC.heightLevel != 1 && Mathf.Abs(clickedPos.x - targetBC.transform.position.x) <= changeHeightXoffset) {
				targetBC.ToZone(1);
				GameManager.EnlargeZone1();
			}
			else if (clickedPos.y > GameManager.hitZoneLevel1 && targetBC.heightLevel != 2 && Mathf.Abs(clickedPos.x - targetBC.transform.position.x) <= changeHeightXoffset) {
				targetBC.ToZone(2);
				GameManager.EnlargeZone2();
			} else {
				// Horizontal moves shorter than minSwipe (0.1) are ignored unless they are
				// attacks.
				if (isAttack || Mathf.Abs (clickedPos.x - targetBC.transform.position.x) > minSwipe) {
					Vector3 validPos = new Vector3 (clickedPos.x, targetBC.transform.position.y, 0f);
					// When both the current spot and the target are at the separation limit (0.01
					// tolerance) or past half the map width, the fighter guards instead, so it can
					// still move back from a limit.
					if ((Mathf.Abs(targetBC.transform.position.x - targetBC.bcEnemy.transform.position.x) >= GameManager.maxCharDistance - 0.01f
							&& Mathf.Abs(validPos.x - targetBC.bcEnemy.transform.position.x) >= GameManager.maxCharDistance - 0.01f)
						|| (Mathf.Abs(targetBC.transform.position.x) >= GameManager.mapWidth/2f
							&& Mathf.Abs(validPos.x) >= GameManager.mapWidth/2f)) {
						targetBC.UseMiniShield();
					} else {
						if (targetBC.isUsingMiniShield)
							targetBC.StopUsingMiniShield();
						bool attackOnArrival = false;
						if (isAttack) {
							// If the attack rest time has not elapsed or the enemy is changing
							// height, the attack is dropped, but the cooldown stays spent.
							if (targetBC.currentAttackRestTime <= 0f && !targetBC.bcEnemy.isChangingHeight) {
								attackOnArrival = true;
								// Stops at the near edge of the enemy hitbox. For example, with
								// the enemy at x=5 and a hitbox width of 2, a target of 7 reached
								// from the left becomes 4.
								if (targetBC.transform.position.x < validPos.x) {
									if (validPos.x > targetBC.bcEnemy.transform.position.x - targetBC.bcEnemy.hitBox.size.x/2f) {
										validPos.x = targetBC.bcEnemy.transform.position.x - targetBC.bcEnemy.hitBox.size.x/2f;
									}
								} else if (targetBC.transform.position.x > validPos.x) {
									if (validPos.x < targetBC.bcEnemy.transform.position.x + targetBC.bcEnemy.hitBox.size.x/2f) {
										validPos.x = targetBC.bcEnemy.transform.position.x + targetBC.bcEnemy.hitBox.size.x/2f;
									}
								}
							} else {
								return;
							}
						}
						targetBC.DashTo(validPos, false, attackOnArrival);
					}
				}
			}
		}
	}

	public Image[] skillIcons;
	public GameObject[] skillLocks;
	/// <summary>
	/// On the first call, skillIcons is filled from each lock's sibling AnalogRight_Button "Icon"
	/// child. Locked skills show the icon at 0.33 alpha and the button group at 0.25.
	/// </summary>
	public void SetSkillUnlock (int index, bool isUnlocked) {
		skillLocks[index].SetActive(!isUnlocked);
		if (skillIcons == null || skillIcons.Length == 0) {
			skillIcons = new Image[skillLocks.Length];
			for (int i = 0; i < skillLocks.Length; i++) {
				skillIcons[i] = skillLocks[i].transform.parent.GetComponentInChildren<AnalogRight_Button>().transform.Find("Icon").GetComponent<Image>();
			}
		}
		skillIcons[index].SetAlpha(isUnlocked ? 1f : .33f);
		skillLocks[index].transform.parent.GetComponentInChildren<AnalogRight_Button>().GetComponent<CanvasGroup>().alpha = isUnlocked ? 1 : .25f;
	}
}
