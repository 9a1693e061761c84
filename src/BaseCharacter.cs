/*
 * Runs a fighter's combat flow: knockdowns, the focus shield, charging and releasing medium
 * skills, spawning their projectiles, teleport previews and separating overlapping enemies. A
 * skill goes through StartChargingMedium, which checks guards, spends mana, sets animator triggers
 * and starts the MediumCharge effects that SetMediumChargeGroup built earlier. While charging, the
 * multiplier goes through the totalMedChargeMult setter, which passes it to the charge effects,
 * the power UI, the bomb marker and the pet. ReleaseMedium starts the _ReleaseMedium coroutine,
 * which applies the cooldown, queues throw volleys through remainingKiblastShots and spreads,
 * waits out cast time, then calls UseSkillMedium and CleanUpFireSkill. skillMediumProjectile is
 * shared between these steps and is cleared after each launch.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public partial class BaseCharacter : MonoBehaviour
{
    /// <summary>
    /// The knockdown is ignored while protected, while dead and immune, while transformed without
    /// disruption unless still frozen, and while captured alive. Otherwise it cancels the repeat
    /// skill and the shield, tells the pet, and clears every pending animator trigger so a queued
    /// attack, block or skill cannot play over the fall. flyMult scales the launch speed: with
    /// knockdownFlySpeed 10 and flyMult 1.5, currentKnockdownFlySpeed starts at 15.
    /// </summary>
    public void PlayAnimGetHitKnockdown(bool toLeft, float flyMult = 1f)
        {
            if (isProtected)
                return;
            if (isDead && isDeadKnockdownImmune)
                return;
            // A transformed character only falls if canBeDisruptedOnTrans is set or a freeze is
            // still running (curFrozenDur above zero).
            if (!isDead && isOnTrans && !canBeDisruptedOnTrans && curFrozenDur <= 0)
                return;
            if (currentCapturedDuration > 0 && !isDead)
                return;
            if (hair != null)
                hair.attachTrans.SyncRot();
            // A carried character makes its carrier fade out, so the carrier does not keep holding
            // a falling body.
            if(isCarried && carrier != null)
                carrier.FadeOut();
            StopRepeatSkill();
            if(isUsingMiniShield)
                StopUsingMiniShield();
            if (myPet != null)
                myPet.OnOwnerKnockdown(toLeft, flyMult);
            PlayGetHitHeavyVoice();
            ResetAnimatorTrigger("Attack");
            ResetAnimatorTrigger("KnockdownRecover");
            ResetAnimatorTrigger("Block");
            ResetAnimatorTrigger("GetHit");
            ResetAnimatorTrigger("GetHitHeavy");
            ResetAnimatorTrigger("UseKame");
            ResetAnimatorTrigger("UseThrow");
            ResetAnimatorTrigger("UseBomb");
            ResetAnimatorTrigger("FireSkill");
            ResetAnimatorTrigger("Attack");
            // The bool keeps the knockdown state up, the trigger starts the transition, and the
            // direct state play forces the fly pose at once.
            SetAnimatorBool("isKnockdown", true);
            SetAnimatorTrigger("GetHitKnockdown");
            PlayAnimatorState("KnockdownFly");
            StopAllMovements();
            isKnockdownFlying = true;
            // The starting position of the flight is recorded before any knockdown movement
            // happens.
            knockdownOriPos = gameObject.transform.position;
            // Height, flight flag and fall speed are reset so the knockdown always starts from
            // ground level with no leftover vertical speed.
            heightLevel = 0;
            isFlying = false;
            knockdownFlyToLeft = toLeft;
            currentFallSpeed = 0;
            currentKnockdownFlySpeed = knockdownFlySpeed * flyMult;
            currentKnockdownFlySpeedAdd = 0;
        }
        /// <summary>
        /// Raising the shield is refused while knocked down; hasMultiExcuse skips the stun, volley
        /// and control checks. Setting remainingKiblastShots to -1 drops any queued volley shots
        /// and updates the animator integer as well. FocusEnd is reset first so a stale end trigger
        /// cannot close the new focus at once.
        /// </summary>
        public virtual void UseMiniShield()
        {
            if (isKnockdown)
                return;
            if (!hasMultiExcuse)
            {
                if (isStunned || remainingKiblastShots > 0 || isControlBlocked())
                    return;
            }
            StopAllActions();
            remainingKiblastShots = -1;
            isUsingMiniShield = true;
            effectFocus.Play();
            asFocus.Play();
            ResetAnimatorTrigger("FocusEnd");
            SetAnimatorTrigger("Focus");
        }
        /// <summary>
        /// Mana gain is a flat manaPerMeleeHit per landed melee hit; ranged attack boxes give
        /// nothing here.
        /// </summary>
        public virtual void hitLand(float finalDamage, global::AttackBox sourceAB)
        {
            if (sourceAB.isMelee)
                AddMana(manaPerMeleeHit);
        }
        /// <summary>
        /// Moves the charge effects onto the pet's transformed hard points while isOnTrans, or back
        /// to its normal ones. This only happens when the pet has the transformed (_T) point for
        /// that skill type; otherwise the mounts chosen in SetMediumChargeGroup stay. Disc and ulti
        /// skills are not handled here.
        /// </summary>
        public void RefreshMediumChargePos()
        {
            switch (skillDataSmall.type)
            {
                case "throw":
                    if (myPet != null && myPet.hardPoint_throw_T)
                    {
                        if (isOnTrans)
                            SetMediumChargePos(myPet.hardPoint_throw_T);
                        else
                            SetMediumChargePos(myPet.hardPoint_throw);
                    }
                    break;
                case "kame":
                    if (myPet != null && myPet.hardPoint_kame_T)
                    {
                        if (isOnTrans)
                            SetMediumChargePos(myPet.hardPoint_kame_T);
                        else
                            SetMediumChargePos(myPet.hardPoint_kame);
                    }
                    break;
                case "bomb":
                    if (myPet != null && myPet.hardPoint_bomb_T)
                    {
                        if (isOnTrans)
                            SetMediumChargePos(myPet.hardPoint_bomb_T);
                        else
                            SetMediumChargePos(myPet.hardPoint_bomb);
                    }
                    break;
            }
        }
        /// <summary>
        /// Every charge in the current group is pointed at the same follow target.
        /// </summary>
        private void SetMediumChargePos(Transform attachTarget)
        {
            foreach (var charge in mediumCharge)
            {
                charge.gameObject.GetComponent<AttachTransform>().target = attachTarget;
            }
        }
        /// <summary>
        /// Guards run in order: the pet must be on screen and standing when it tracks targets for
        /// this slot, the required weapon must be shown, and the enemy must be in range. For
        /// example, with maxCharDistance 8 and fighters 10 apart, charging is refused unless the
        /// enemy is dead or ignoreRangeRestriction is set. State is only changed once every guard
        /// has passed.
        /// </summary>
        public virtual void StartChargingMedium()
        {
            if (myPet != null && myPet.trackTargetOnSkill[SelectedSkillSlot])
            {
                if (myPet.isKnockdown || CameraFollow.IsOutsideCamHorizontal(myPet.transform.position, petOutsideCamOffset))
                    return;
            }
            if (skillDataSmall.requireWeapon && objWeapon != null && !objWeapon.activeSelf)
                return;
            isLackOfMana = false;
            if (isKnockdown || (!ignoreRangeRestriction && Mathf.Abs(transform.position.x - bcEnemy.transform.position.x) > GameManager.maxCharDistance && !bcEnemy.isDead))
                return;
            // Cost grows with the Spell upgrade: base 20, upgrade value 3 and rate 0.1 give 20 +
            // 20 * 3 * 0.1 = 26.
            var requiredMana = skillDataSmall.mana + skillDataSmall.mana * heroStats.upgradeStats.addedValues[HeroStatId.Spell] * ConfigManager.spellUpgradeManaRate;
            // && binds tighter than ||, so the cost is halved for biohazard on slot 2, for
            // dragonborn on slot 1, or for any electrified skill; 26 becomes 13.
            if (isBiohazard && _SelectedSkillSlot == 2 || isDragonborn && _SelectedSkillSlot == 1 || isElectrified)
            {
                requiredMana *= 0.5f;
            }
            // hasMultiExcuse bypasses the stun, volley, control, cooldown and mana checks
            // together, but the mana is still deducted further down.
            if (!hasMultiExcuse)
            {
                if (isStunned || remainingKiblastShots > 0 || isControlBlocked(false) || CheckSkillCoolingDown(skillDataSmall.id, true))
                    return;
                if (mana < requiredMana)
                {
                    ShowWarningMana();
                    return;
                }
            }

            // Each of throw, kame and bomb has its own enable flag and usage counter. Disc and
            // ulti pass through this switch with no gate.
            switch (skillDataSmall.type)
            {
                case "throw":
                    if (!canSkill0)
                        return;
                    skill1totalUses++;
                    if(myPet != null)
                        myPet.RefreshScatterAnimRot();
                    break;
                case "kame":
                    if (!canSkill1)
                        return;
                    skill2totalUses++;
                    break;
                case "bomb":
                    if (!canSkill2)
                        return;
                    skill3totalUses++;
                    break;
            }
            isChargingMedium = true;
            RefreshMediumChargePos();
            // With instantTracking the charge container's rotation goes back to its starting
            // value, so aiming starts fresh.
            if (instantTracking)
                animChargeContainer.transform.localRotation = oriAnimChargeRot;
            // Mana is paid when charging starts, not when the skill is released.
            AddMana(-requiredMana);
            currentMediumChargeTime = 0.0f;
            // Fire and cancel triggers left over from an earlier skill are cleared so the new
            // charge animation is not cut short.
            ResetAnimatorTrigger("FireSkillPre");
            ResetAnimatorTrigger("FireSkill");
            ResetAnimatorTrigger("CancelCharging");
            switch (skillDataSmall.type)
            {
                case "throw":
                    SetAnimatorTrigger("UseThrow");
                    asChargeUp = AudioManager.instance.Play(acChargeUp, true, transform.position);
                    // The throw charge-up loop plays at a fixed low volume; the other charge
                    // sounds keep the volume AudioManager returns.
                    asChargeUp.volume = 0.2f;
                    break;
                case "kame":
                    SetAnimatorTrigger("UseKame");
                    asChargeUp = AudioManager.instance.Play(acChargeUp, true, transform.position);
                    if (hair != null)
                        hair.SetCharging(true);
                    break;
                case "disc":
                    SetAnimatorTrigger("UseDisc");
                    break;
                case "bomb":
                    SetAnimatorTrigger("UseBomb");
                    asChargeUp = AudioManager.instance.Play(acChargeUp, true, transform.position);
                    break;
                case "ulti":
                    SetAnimatorTrigger("UseUlti");
                    break;
            }
            foreach (var charge in mediumCharge)
            {
                charge.StartCharging();
            }
            // Going through the setter at 1 refreshes the charge visuals and shows the power UI at
            // level 1.
            totalMedChargeMult = 1;
            // Instant max for a player whose controller is enabled fills the charge at once. The
            // time is set to (maxMult - 1) / multPerSec; for example maxMult 4 and multPerSec 1.5
            // give 2 seconds, and the multiplier jumps to 4.
            if (isPlayer && GameManager.instance.charCtrl.enabled && isInstantMax)
            {
                currentMediumChargeTime = mediumChargeMaxTime = (skillDataSmall.maxMult - 1.0f) / skillDataSmall.multPerSec;
                totalMedChargeMult = skillDataSmall.maxMult;
            }
        }
        
        /// <summary>
        /// Charge effects are cached per pair of skill data and mount, so each skill and hand keeps
        /// one instance that is reused. KeyValuePair is a struct, so keys match only when both
        /// members are equal.
        /// </summary>
        private Dictionary<KeyValuePair<SkillData, Transform>, MediumCharge> mediumCharges;
        /// <summary>
        /// The effect prefab is loaded from Resources by skill id and its main effect is stopped,
        /// so the charge starts out unseen. With a mount, it is moved under the projectile
        /// container and follows the mount through an AttachTransform, in position always and in
        /// rotation when trackRotation is set. With no mount it gets no AttachTransform.
        /// </summary>
        private MediumCharge CreateMediumCharge(SkillData sd, Transform mount = null)
        {
            if (mediumCharges == null)
                mediumCharges = new Dictionary<KeyValuePair<SkillData, Transform>, MediumCharge>();
            if (mediumCharges.ContainsKey(new KeyValuePair<SkillData, Transform>(sd, mount)))
                return mediumCharges[new KeyValuePair<SkillData, Transform>(sd, mount)];
            var charge = Instantiate(Resources.Load<GameObject>("Prefabs/Effects/Charges/" + sd.id)).GetComponent<MediumCharge>();
            mediumCharges.Add(new KeyValuePair<SkillData, Transform>(sd, mount), charge);
            charge.name = "[Charge] " + sd.id;
            charge.owner = this;
            charge.sd = sd;
            //set to off on start
            charge.effectMain.Stop();
            if (mount != null)
            {
                charge.transform.SetParent(GameManager.instance.projectileContainer);
                var attachTrans = charge.gameObject.AddComponent<AttachTransform>();
                attachTrans.target = mount;
                attachTrans.position = true;
                attachTrans.rotation = charge.trackRotation;
            }
            return charge;
        }
        /// <summary>
        /// Skills without a charge effect leave the previous group as it was. Otherwise the
        /// previous charges are deactivated and a new list is built: pet hard points take priority
        /// over the fighter's own mounts. For throw, singleThrowHand 0 uses the right hand, 1 the
        /// left, and any other value uses both, left first.
        /// </summary>
        public void SetMediumChargeGroup(SkillData sd)
        {
            if (!sd.hasChargeEffect)
                return;
            if (mediumCharge != null)
            {
                for (var i = 0; i < mediumCharge.Count; i++)
                {
                    var charge = mediumCharge[i];
                    charge.gameObject.SetActive(false);
                }
            }
            mediumCharge = new List<MediumCharge>();
            switch (sd.type)
            {
                case "throw":
                    if (myPet == null || myPet.hardPoint_throw == null)
                    {
                        if (singleThrowHand == 0)
                            mediumCharge.Add(CreateMediumCharge(sd, mount_handRight));
                        else if (singleThrowHand == 1)
                            mediumCharge.Add(CreateMediumCharge(sd, mount_handLeft));
                        else
                        {
                            mediumCharge.Add(CreateMediumCharge(sd, mount_handLeft));
                            mediumCharge.Add(CreateMediumCharge(sd, mount_handRight));
                        }
                    }
                    else
                        mediumCharge.Add(CreateMediumCharge(sd, myPet.hardPoint_throw));
                    break;
                case "kame":
                    if (myPet == null || myPet.hardPoint_kame == null)
                        mediumCharge.Add(CreateMediumCharge(sd, mount_bellyFront));
                    else
                        mediumCharge.Add(CreateMediumCharge(sd, myPet.hardPoint_kame));
                    break;
                case "bomb":
                    if (myPet == null || myPet.hardPoint_bomb == null)
                        mediumCharge.Add(CreateMediumCharge(sd, mount_headOver));
                    else
                        mediumCharge.Add(CreateMediumCharge(sd, myPet.hardPoint_bomb));
                    break;
                case "ulti":
                    if (myPet == null || myPet.hardPoint_ulti == null)
                        mediumCharge.Add(CreateMediumCharge(sd, hardPoint_ulti));
                    else
                        mediumCharge.Add(CreateMediumCharge(sd, myPet.hardPoint_ulti));
                    break;
            }
        }
        /// <summary>
        /// Does nothing when a projectile is already waiting to be launched. While volley shots are
        /// queued, the slot 0 skill is used instead of the selected one. The Vector2 cast sets the
        /// spawn z to 0.
        /// </summary>
        public void CreateSkillMediumProjectile()
        {
            if (skillMediumProjectile != null)
                return;
            var skdId = skillDataSmall.id;
            if (remainingKiblastShots > 0)
                skdId = GetSkillDataAt(0).id;
            skillMediumProjectile = CreateSkillMediumProjectile(skdId);
            skillMediumProjectile.transform.position = (Vector2) currentHardPoint.position;
        }
        /// <summary>
        /// noT is passed through to GetSkillIdAt when the slot index is turned into a skill id.
        /// </summary>
        public SkillProjectile CreateSkillMediumProjectile(int sIndex, bool noT = false)
        {
            var skdId = GetSkillIdAt(sIndex, noT);
            return CreateSkillMediumProjectile(ConfigManager.CONFIG_SmallSkillData[skdId]);
        }
        public SkillProjectile CreateSkillMediumProjectile(string sId)
        {
            return CreateSkillMediumProjectile(ConfigManager.CONFIG_SmallSkillData[sId]);
        }
        /// <summary>
        /// The projectile is taken from the pool by skill id and recorded in myProjectiles. Every
        /// AttackBox beneath it gets this fighter as owner so its hits are credited here. It starts
        /// at multiplier 1, standing still and not launched, until UseSkillMedium sets its power,
        /// speed and direction. Pellet settings are copied from the skill data and the hit counter
        /// starts at zero for each use.
        /// </summary>
        public SkillProjectile CreateSkillMediumProjectile(SkillData sData)
        {
            SkillProjectile skp = null;
            skp = PoolManager.GetObject("Prefabs/Effects/" + sData.id).GetComponent<SkillProjectile>();
            myProjectiles.Add(skp);
            skp.skillData = sData;
            skp.skillIndex = SelectedSkillSlot;
            if (skp.isAutoParent)
                skp.transform.SetParent(GameManager.instance.projectileContainer);
            var ABs = skp.GetComponentsInChildren<AttackBox>();
            for (var i = 0; i < ABs.Length; i++)
            {
                ABs[i].owner = this;
            }
            skp.SetMult(1, sData.maxMult);
            skp.damage = sData.damage;
            skp.moveSpeed = 0;
            skp.isLaunched = false;
            skp.pellets = sData.pellets;
            skp.pelletLevel = sData.pelletLevel;
            skp.pelletDelay = sData.pelletDelay;
            skp.pelletHits = 0;
            skp.isUlti = sData.isUlti;
            // Only an instant kame is stored as current2ndBeam.
            if (sData.type == "kame" && sData.isInstant)
                current2ndBeam = skp;
            return skp;
        }
        /// <summary>
        /// Only the marker's x follows a new target, and only while the marker is tracking and its
        /// x actually differs; its y and z stay put.
        /// </summary>
        public Vector3 bombTarget
        {
            get => _bombTarget;
            set
            {
                _bombTarget = value;
                if (objBombTarget != null)
                {
                    if (objBombTarget.transform.position.x != _bombTarget.x && objBombTarget.isTracking)
                        objBombTarget.transform.position = new Vector3(_bombTarget.x,
                            objBombTarget.transform.position.y, objBombTarget.transform.position.z);
                }
            }
        }
        /// <summary>
        /// Null arguments fall back to the selected skill and the current hard point. For an
        /// electrified fighter, the AI controller targeting it counts kame uses in a row: a kame
        /// adds one and any other skill resets the count to 0. A projectile prepared earlier is
        /// only reused when skd is the selected skill; otherwise a new one is created.
        /// </summary>
        public virtual void UseSkillMedium(float mult, SkillData skd = null, Transform hardPoint = null)
        {
            TutorialManager.FinishTutorial("Technique");
            if (skd == null)
                skd = skillDataSmall;
            if (hardPoint == null)
                hardPoint = currentHardPoint;
            if (isElectrified)
            {
                if (skd.type == "kame")
                {
                    if(GameManager.instance.aiCtrl.targetBC == this)
                        GameManager.instance.aiCtrl.electrifiedSlot1Uses++;
                    else if(GameManager.instance.aiCtrl2.targetBC == this)   
                        GameManager.instance.aiCtrl2.electrifiedSlot1Uses++;
                }
                else
                {
                    if(GameManager.instance.aiCtrl.targetBC == this)
                        GameManager.instance.aiCtrl.electrifiedSlot1Uses = 0;
                    else if(GameManager.instance.aiCtrl2.targetBC == this)   
                        GameManager.instance.aiCtrl2.electrifiedSlot1Uses = 0;
                }
            }
            if (skd != skillDataSmall || skillMediumProjectile == null)
                skillMediumProjectile = CreateSkillMediumProjectile(skd);
            skillMediumProjectile.transform.position = hardPoint.position;
            skillMediumProjectile.SetMult(mult,skd.maxMult);
            skillMediumProjectile.moveSpeed = skd.moveSpeed;
            // Each volley shot reads its own spread entry, indexed by the number of shots still
            // queued.
            if (skd.type == "throw" && spreads!=null)
            {
                skillMediumProjectile.spreadDir = spreads[remainingKiblastShots + 1];
            }
            // Bombs get the current target, and the marker is snapped to that x even when not
            // tracking. Other skills get a zero target.
            if (skillMediumProjectile.skillData.type == "bomb")
            {
                skillMediumProjectile.bombTarget = bombTarget;
                //Update target position if not moving (ex: bomb not moving, but target moving)
                objBombTarget.transform.position = new Vector3(bombTarget.x, objBombTarget.transform.position.y,
                    objBombTarget.transform.position.z);
            }
            else
                skillMediumProjectile.bombTarget = new Vector3();
            skillMediumProjectile.isAutoAimed = isAutoAim;
            // Teleport and stop-on-target skills receive oriFirePos itself. Vertical bombs go
            // straight up. Everything else uses the charge container's forward, or the direct
            // normalized vector from the hard point to oriFirePos when instantTracking is set.
            if (skd.isTeleport || skd.stopOnTarget)
                skillMediumProjectile.Launch(oriFirePos);
            else if (skd.type == "bomb" && !skd.isHorizontalBomb)
            {
                skillMediumProjectile.Launch(Vector3.up);
            }
            else
            {
                var dir = animChargeContainer.transform.forward;
                if (instantTracking)
                    dir = (oriFirePos - currentHardPoint.position).normalized;
                skillMediumProjectile.Launch(dir);
            }
            if (mediumCharge != null) //** false 이면 버그. 발사 이펙트 끄기.
            {
                for (var i = 0; i < mediumCharge.Count; i++)
                {
                    var charge = mediumCharge[i];
                    if(delayOffFxPostLaunch[SelectedSkillSlot] == 0f)
                        charge.effectMain.Clear();
                }
            }

            // The reference is cleared so the next release creates a new projectile; the launched
            // one stays listed in myProjectiles.
            skillMediumProjectile = null;
        }
        /// <summary>
        /// The setter floors the value, so 2.7 is stored as 2, and passes it to every charge
        /// effect. A positive value updates the player's power UI and the bomb marker only while no
        /// volley shots are queued. Zero or less hides the UI for any fighter. The pet always
        /// receives the floored value.
        /// </summary>
        public float totalMedChargeMult
        {
            get => _totalMedChargeMult;
            set
            {
                _totalMedChargeMult = Mathf.Floor(value);
                foreach (var charge in mediumCharge)
                {
                    charge.SetChargeMult(_totalMedChargeMult, skillDataSmall.maxMult);
                }
                if (_totalMedChargeMult > 0)
                {
                    if (remainingKiblastShots <= 0)
                    {
                        if (isPlayer)
                        {
                            GameManager.instance.uiPowerMult.Show(skillDataSmall.type);
                            GameManager.instance.uiPowerMult.SetLevel(Mathf.FloorToInt(_totalMedChargeMult));
                        }
                        if(skillDataSmall.type == "bomb")
                            objBombTarget.SetMult(_totalMedChargeMult);
                    }
                }
                else
                    GameManager.instance.uiPowerMult.Hide();
                if(myPet != null)
                    myPet.SetSkillCharge(_totalMedChargeMult);
            }
        }
        /// <summary>
        /// The landing preview is computed from where the fighter stands now.
        /// </summary>
        public void PrepTeleportToSkill(Vector2 projPos, SkillData skd)
        {
            var local = GetTeleportPos(projPos, transform.position, skd);
            ShowTelePrepAt(local);
        }
        /// <summary>
        /// The teleport effect is taken from the pool once, kept under the projectile container and
        /// moved and replayed on later calls.
        /// </summary>
        public void ShowTelePrepAt(Vector2 toPos)
        {
            if (effectTeleport == null)
            {
                effectTeleport = PoolManager.GetObject("Prefabs/Effects/TeleportFadeOut", true).GetComponent<ParticleSystem>();
                effectTeleport.transform.SetParent(GameManager.instance.projectileContainer);
            }
            effectTeleport.transform.position = toPos;
            effectTeleport.gameObject.SetActive(true);
            effectTeleport.Play(true);
        }
        /// <summary>
        /// The offset's x is placed on the side the projectile lies from the launch point and is
        /// mirrored when the landing would pass half the map width. Example: offset (1.5, 0.5),
        /// projectile x 4, owner x 0, mapWidth 10 gives x 5.5; |5.5| &gt; 5, so x becomes 2.5, with
        /// y raised by 0.5. A zero offset lands exactly on the projectile.
        /// </summary>
        public Vector2 GetTeleportPos(Vector2 projectilePos, Vector2 ownerLaunchPos, SkillData skillData)
        {
            Vector2 targetModifier;
            targetModifier = new Vector2();
            if (skillData.carryOwnerOffset != Vector2.zero)
            {
                targetModifier.y  = skillData.carryOwnerOffset.y;
                if (projectilePos.x < ownerLaunchPos.x)
                    targetModifier.x = -skillData.carryOwnerOffset.x;
                else
                    targetModifier.x = skillData.carryOwnerOffset.x;
                if(targetModifier.x != 0 && Mathf.Abs(projectilePos.x + targetModifier.x) > GameManager.mapWidth/2)
                    targetModifier.x *= -1;
            }
            return new Vector3(projectilePos.x + targetModifier.x,
                projectilePos.y + targetModifier.y, transform.position.z);
        }
        void OnTriggerEnter2D(Collider2D col)
        {
            ProcessTriggerEnter(col);
        }
        /// <summary>
        /// OnTriggerEnter2D fires only when contact begins, so the hit boxes are also tested every
        /// physics step to keep resolving an overlap that goes on.
        /// </summary>
        void FixedUpdate()
        {
            if (hitBox.enabled && bcEnemy.hitBox.enabled)
            {
                if (hitBox.bounds.Intersects(bcEnemy.hitBox.bounds))
                    ProcessTriggerEnter(bcEnemy.hitBox);
            }
        }
        /// <summary>
        /// Clickable-layer colliders, allies, minions and carried fighters on either side are
        /// skipped. When neither fighter is changing height and both share a height level, this
        /// fighter is placed just outside the enemy's box on the side it already stands, with a
        /// 0.35 gap. Example: enemy at x 0 with width 1, own width 0.8, self at -0.2 gives 0 - 0.5
        /// - 0.4 - 0.35 = -1.25. Equal x counts as the left side.
        /// </summary>
        protected virtual void ProcessTriggerEnter(Collider2D col)
        {
            if (LayerMask.LayerToName(col.gameObject.layer) == "Clickable")
                return;
            var bc = col.gameObject.GetComponent<BaseCharacter>();
            if ((bc != null) && ((bc is MinionBase) == false) && bc.teamId != teamId && isCarried == false && bc.isCarried == false)
            {
                if (isChangingHeight == false) //플레이어가 높짐낮춤 가능자세
                {
                    if (bc.isChangingHeight == false  &&  this.heightLevel == bc.heightLevel)//상대가 높짐낮춤 중이 아님
                    {
                        //충돌한 경우, 거꾸로 밀쳐냄.
                        var offsetWidth = 0.35f;
                        transform.position = new Vector3((transform.position.x <= bc.transform.position.x)
                            ? (bc.transform.position.x - Mathf.Abs(bc.hitBox.transform.lossyScale.x) * (bc.hitBox.size.x) / 2 - Mathf.Abs(hitBox.transform.lossyScale.x) * hitBox.size.x / 2 - offsetWidth)
                            : (bc.transform.position.x + Mathf.Abs(bc.hitBox.transform.lossyScale.x) * (bc.hitBox.size.x) / 2 + Mathf.Abs(hitBox.transform.lossyScale.x) * hitBox.size.x / 2 + offsetWidth)
                            , transform.position.y, transform.position.z);
                        // The dash target is moved to the new x so an ongoing dash does not pull
                        // the fighter back into the enemy.
                        targetDashPos.x = transform.position.x;
                    }
                }
                else //높짐낮춤을 하던 중인 경우 강제로 멈춤.
                {
                    // If this fighter is the one changing height, its movement is stopped and the
                    // AI controller targeting it is told the height change was cancelled.
                    StopAllMovements();
                    if(GameManager.instance.aiCtrl.targetBC == this)
                        GameManager.instance.aiCtrl.OnCancelChangeHeight();
                    else if(GameManager.instance.aiCtrl2.targetBC == this)
                        GameManager.instance.aiCtrl2.OnCancelChangeHeight();
                }
            }
        }
        public void StopUsingMiniShield()
        {
            isUsingMiniShield = false;
            effectFocus.Stop();
            SetAnimatorTrigger("FocusEnd");
        }
        /// <summary>
        /// Each write also sets the animator integer queuedSkillFireTimes. A positive value means
        /// volley shots are still queued; -1 means none.
        /// </summary>
        public int remainingKiblastShots
        {
            get => _queuedSkillFireTimes;
            set
            {
                _queuedSkillFireTimes = value;
                SetAnimatorInteger("queuedSkillFireTimes", _queuedSkillFireTimes);
            }
        }
        /// <summary>
        /// The aim mode is stored for UseSkillMedium. isReleasingMedium stops a second release
        /// coroutine from starting while one is running.
        /// </summary>
        public virtual void ReleaseMedium(bool isAutoAim)
        {
            this.isAutoAim = isAutoAim;
            if (skillDataSmall.requireWeapon && objWeapon != null && !objWeapon.activeSelf)
                return;
            if (!isReleasingMedium)
                StartCoroutine(_ReleaseMedium());
        }
        /// <summary>
        /// &amp;&amp; binds tighter than ||: dragonborn applies to kame only, biohazard to bomb
        /// only, electrified to every skill, and the skill's own flag to itself.
        /// </summary>
        public bool isInstantMax => isDragonborn && skillDataSmall.type == "kame" || isBiohazard && skillDataSmall.type == "bomb" || isElectrified || skillDataSmall.isInstantMax;
        /// <summary>
        /// Ends the charge, fades the charge sound, applies the cooldown and locks the release with
        /// isReleasingMedium. The lock is freed again by CleanUpFireSkill.
        /// </summary>
        public System.Collections.IEnumerator _ReleaseMedium()
        {
            isChargingMedium = false;
            castTimeLasted = 0;
            if (asChargeUp != null)
                AudioManager.instance.FadeOut(asChargeUp);
            TrackMedium();
            if (isInstantMax && skillDataSmall.type != "throw")
            {
                totalMedChargeMult = skillDataSmall.maxMult;
            }
            // Cooldown is 0 when electrified and 2.2 times longer for a dragonborn kame, so 5
            // seconds becomes 11.
            AddSkillCooldown(skillDataSmall.id, isElectrified ? 0f : skillDataSmall.cooldown * (isDragonborn && skillDataSmall.type == "kame" ? 2.2f : 1f));
            isReleasingMedium = true;
            var index = 0;
            bool isThrowing = false;
            bool isFirstKiBlastShot = false;
            switch (skillDataSmall.type)
            {
                // The first press of a volley (no shots queued) records charge stats and marks the
                // first shot; each later shot uses up one queued shot. With singleThrowHand below
                // 0, hands alternate between index 0 and 1 from lastHandIndex.
                case "throw":
                    
                    if (remainingKiblastShots <= 0)
                    {
                        if (totalMedChargeMult >= skillDataSmall.maxMult)
                            skill1maxCharges++;
                        else if (totalMedChargeMult == 1)
                            skill1minCharges++;
                        isFirstKiBlastShot = true;
                        currentMediumChargeTime = 0.01f; //통상적으로 한대때릴 경우. 이렇게 하면 나중에 시간 안 잼.
                        TutorialManager.OnFinishAction(TutorialAction.FireSkill1Quick);
                        if(totalMedChargeMult > 2)
                            TutorialManager.OnFinishAction(TutorialAction.FireSkill1Full);
                    }
                    else
                    {
                        remainingKiblastShots--;
                        isThrowing = true;
                    }
                    if (singleThrowHand < 0)
                        index = lastHandIndex == 0 ? 1 : 0;
                    else
                        index = singleThrowHand;
                    lastHandIndex = index;
                    break;
                case "kame":
                    TutorialManager.OnFinishAction(TutorialAction.FireSkill2Quick);
                    spreads = null;
                    if (totalMedChargeMult >= skillDataSmall.maxMult)
                        skill2maxCharges++;
                    else if (totalMedChargeMult == 1)
                        skill2minCharges++;
                    remainingKiblastShots = -1;
                    break;
                case "disc":
                    spreads = null;
                    remainingKiblastShots = -1;
                    break;
                case "bomb":
                    TutorialManager.OnFinishAction(TutorialAction.FireSkill3Quick);
                    spreads = null;
                    if (totalMedChargeMult >= skillDataSmall.maxMult)
                        skill3maxCharges++;
                    else if (totalMedChargeMult == 1)
                        skill3minCharges++;
                    remainingKiblastShots = -1;
                    break;
            }
            //It is not throwing animation, but procs throwing ability (since ki blast ki rush!)
            if (!isThrowing && skillDataSmall.type == "throw")
            {
                remainingKiblastShots = (int) totalMedChargeMult - 1;
                spreads = GetSpreads();
                totalMedChargeMult = 1;
            }
            if(isPlayer)
                GameManager.instance.uiPowerMult.Hide();
            if (TutorialManager.instance != null && TutorialManager.instance.isOn && isPlayer)
            {
                switch (skillDataSmall.type)
                {
                    case "throw":
                        if (remainingKiblastShots > 1)
                            queuedForTutFireSkill1 = true;
                        break;
                }
            }
            // Teleport skills show the target marker at the fire point, and carryOwner skills also
            // preview the owner's landing spot.
            if (skillDataSmall.isTeleport)
            {
                teleportProjTarget.transform.position = oriFirePos;
                teleportProjTarget.SetActive(true);
                if (skillDataSmall.castTime > 0)
                    objBombTarget.PlayAnimDropDelay(0.2f);
                if (skillDataSmall.carryOwner)
                    //IF TELEPORT
                    PrepTeleportToSkill(oriFirePos, skillDataSmall);
            }
            // Waits about one and a half frames, based on the current frame time.
            yield return new WaitForSeconds(Time.deltaTime*1.5f);
            // Cast time applies to every non-throw skill and only to the first shot of a volley. A
            // first shot with at most one queued follow-up waits a third as long: a castTime of
            // 0.6 becomes 0.198 seconds. The wait is divided by animator speed, so a speed of 2
            // halves it.
            if (skillDataSmall.castTime > 0 && (skillDataSmall.type != "throw" || isFirstKiBlastShot))
            {
                float actualCastTime = skillDataSmall.castTime;
                if (isFirstKiBlastShot && remainingKiblastShots <= 1)
                    actualCastTime *= 0.33f;
                // A prelaunch offset creates the projectile early and moves it in local space
                // before it fires.
                if (skillDataSmall.prelaunchOffset != default(Vector3))
                {
                    CreateSkillMediumProjectile();
                    skillMediumProjectile.transform.localPosition += skillDataSmall.prelaunchOffset;
                }
                for (var i = 0; i < mediumCharge.Count; i++)
                {
                    mediumCharge[i].PlayEffectPreLaunch();
                }
                ResetAnimatorTrigger("FireSkill");
                SetAnimatorTrigger("FireSkillPre");
                yield return new WaitForSeconds(actualCastTime * (1.0f / animator.speed));
                if (!isReleasingMedium) //** 캐스트 타임 중간에 캔슬 됬을 시에는 끝내버린다.
                    yield break;
            }
            else if (forceEffectPreLaunch[SelectedSkillSlot])
            {
                for (var i = 0; i < mediumCharge.Count; i++)
                {
                    mediumCharge[i].PlayEffectPreLaunch();
                }
            }
            SetAnimatorInteger("FireSkillIndex", index);
            animatorCharge.SetInteger("FireSkillIndex", index);
            // Finishing time can scale with the multiplier: 0.5 at a multiplier of 3 gives 1.5
            // seconds, and an electrified fighter always gets 0.
            currentFireFinishingTime = isElectrified ? 0f : skillDataSmall.fireFinishingTime * (skillDataSmall.isFireFinishingTimeMult ? totalMedChargeMult : 1);
            isBreakingFireFinishingTime = false;
            if (isPlayer)
                TutorialManager.OnFinishAction(TutorialAction.UseSpecialAbility);
            if (skillDataSmall.spawnProjOnAnimFinish)
            {
                
            }
            else
            {
                // When the skill waits for a fire event, the multiplier is cut to an int and kept
                // in queuedMult instead of firing now. CleanUpFireSkill still runs straight after,
                // so the charge state resets either way.
                ResetAnimatorTrigger("FireSkillDone");
                SetAnimatorTrigger("FireSkillPre");
                SetAnimatorTrigger("FireSkill");
                if (!skillDataSmall.waitForFireEvent) //** 투사체 끝나는 시간이 따로 있으므로.
                    UseSkillMedium(totalMedChargeMult);
                else
                    queuedMult = (int) totalMedChargeMult;
                CleanUpFireSkill();
            }
            if (hair != null)
                hair.SetCharging(false);
        }

        /// <summary>
        /// Stops the charge effects, marks the charge time as idle with -1 and sets the multiplier
        /// to 0, which also hides the power UI. It then frees the release lock. Using a once-only
        /// transformation slot for the first time ends the transformation through LoseUlti.
        /// </summary>
        private void CleanUpFireSkill()
        {
            foreach (var charge in mediumCharge)
            {
                charge.StopCharging();
            }
            currentMediumChargeTime = -1;
            totalMedChargeMult = 0;
            isReleasingMedium = false;
            if(isOnTrans && !usedTransSkill && transSkillSlots[SelectedSkillSlot] && canUltiOnlyOnce)
                LoseUlti();
        }

        /// <summary>
        /// Marks the transformed skill as used and leaves only a tiny remaining transformation
        /// time; outside a transformation nothing changes.
        /// </summary>
        public void LoseUlti()
        {
            if (isOnTrans)
            {
                usedTransSkill = true;
                currentTransDur = 0.001f;
            }
        }

        /// <summary>
        /// Builds one entry per whole multiplier level, and one for a shot fired with none queued (-1),
        /// as a shot reads the entry after the count of shots still queued. The spread angle widens with charge: spread
        /// 10 and spreadPerMult 5 at multiplier 3 give 10 + 2 * 5 = 20 degrees. Every entry is
        /// computed from the same hard point, direction and angle.
        /// </summary>
        public short[] GetSpreads()
        {
            var r = new short[(int) totalMedChargeMult + 1];
            var dir = (oriFirePos - currentHardPoint.position).normalized;
            var deg = skillDataSmall.spread + (totalMedChargeMult - 1) * skillDataSmall.spreadPerMult;
            for (var i = 0; i < r.Length; i++)
            {
                r[i] = SkillProjectile.CalcSpreadRotationShort(currentHardPoint.position, 
                    dir, deg);
            }
            return r;
        }
    }
