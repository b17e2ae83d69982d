/*
 * Drives one fighter, player or bot, through movement, melee, snowballs, buffs and death. Unity
 * does not call _FixedUpdate by name; each call first checks ground contact and then moves the
 * fighter by its input. Trigger contacts start melee strikes, and a dead area either spends a life
 * on a rescue tween or kills the fighter. Health, the stand/run/attack/hit/die state and one timed
 * buff at a time are kept here, and a kill is credited to the last fighter that landed a blow. A
 * snowball is rented from the pool after a delay once the fighter is grounded, grows with the
 * distance moved, and is let go when shot or crashed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using HyperCasual;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Start caches the Rigidbody. Its isKinematic flag also makes the trigger and pause handlers skip,
/// as during a rescue.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class BallHolderController : MonoBehaviour
{
    public bool isPlayer;
    public Animator myAni;
    public Image uiHealth;
    public bool shield;
    public bool damage;
    public GameObject effectHealth;
    public GameObject effectShield;
    public GameObject effectDamage;
    
    /// <summary>
    /// Wall-clock time at pause, read on resume to measure how long the player was away.
    /// </summary>
    private DateTime timeLeave;
    /// <summary>
    /// Last fighter touched in OnTriggerEnter; AttackEnemy strikes it 0.25 s later.
    /// </summary>
    private GameObject enemyAttaking;
    /// <summary>
    /// Only one buff effect instance is tracked. A new buff or ResetAll destroys the previous one.
    /// </summary>
    private GameObject effectSkill;
    
    /// <summary>
    /// Maximum health for the round, rolled by ResetAll. nowHealth counts down from it, and the
    /// health bar shows their ratio.
    /// </summary>
    private int myHealth = 10;
    public int fixedHealth = 10;
    public int myDamage = 1;
    private int nowHealth = 10;
    
    private StateHero stateHero;
    
    public string PlayerName { get; set; }
    public int Rank { get; set; }

    public event Action OnDead;
    public bool isDead { get; private set; }
    public int killCount { get; private set; } = 0;
    /// <summary>
    /// Rescues left. Each fall into a dead area while this is above zero spends one instead of
    /// dying.
    /// </summary>
    public int LifeCount { get; set; } = 0;
    [SerializeField] private SnowBall snowBallPrefab;
    [SerializeField] private GameObject snowBallHoldPos;
    [SerializeField] private float MoveSensitivity = 1f;
    [SerializeField] private float RotateSensitivity = 1f;
    [SerializeField] private ISnowBallInput input;
    
    [SerializeField] private RescueArm RescueObject;
    [SerializeField] private float DefScale = 1f;

    public SnowBall heldBall { get; private set; }

    /// <summary>
    /// Gets the kill in Die. It is set by melee hits and by snowballs big enough to knock back.
    /// </summary>
    public BallHolderController lastBlowPlayer { get; private set; }

    public event Action<Vector3> OnJumping;
    public event Action OnLanding;
    public event Action<int> OnKillPlayer;
    public event Action OnHitSnowballToSnowball;
    public event Action OnHitSnowballToPlayer;

    private Rigidbody rigid;
    
    /// <summary>
    /// Ground contact from the previous UpdateStatus; a change from false to true counts as a
    /// landing.
    /// </summary>
    private bool isStanding = true;
    private bool isRescued;
    private int onGroundConditionLayerMask;

    /// <summary>
    /// Handle of the most recent ball-making coroutine. Only this one is stopped when the back
    /// state starts.
    /// </summary>
    private Coroutine snowballMakingReserve;
    [SerializeField] private GameObject fxTakeHit;
    private IDisposable onCountDownStart;
    private IDisposable onBackStart;
    private void Start()
    {
        rigid = GetComponent<Rigidbody>();
        onGroundConditionLayerMask = LayerMask.GetMask("FieldCollider");
        
        // Each countdown start restores the alive flag, kill count and health for the new round.
        onCountDownStart = StateManager.CountDown.OnStart
            .Subscribe(_ =>
            {
                Init();
            });
        
        // Adds one to this fighter's kill count when it is credited with a kill. The player's
        // total is also stored in PlayerPrefs across sessions.
        OnKillPlayer += (enemyKillCount) =>
        {
            killCount++;
            enemyKillCount++;
            if (isPlayer)
            {
                PlayerPrefs.SetInt("killEnemy", PlayerPrefs.GetInt("killEnemy", 0) + 1);
                PlayerPrefs.Save();
            }
        };

        // On entering the back state, a visible held ball goes back to the pool and pending
        // ball-making stops for a living fighter.
        onBackStart = StateManager.Back.OnStart
            .Subscribe(_ =>
            {
                try
                {
                    if(heldBall != null && heldBall.gameObject.activeSelf)
                    {
                        PoolManager.Instance.snowballPool.Return(heldBall);
                        heldBall = null;
                    }
                    if(!isDead && snowballMakingReserve != null)
                    {
                        StopCoroutine(snowballMakingReserve);
                    }
                }
                catch (Exception)
                {
                    // ignored
                }
            });
        
        // Sets the starting health before any countdown has run.
        ResetAll();
    }

    // A destroyed fighter (a bot after its match) leaves the state streams.
    private void OnDestroy()
    {
        onCountDownStart?.Dispose();
        onBackStart?.Dispose();
    }

    /// <summary>
    /// The player gets fixedHealth. Bots get 30 or 40 in the last tournament and 25 or 35
    /// otherwise, each with even odds.
    /// </summary>
    public void ResetAll()
    {
        if (effectSkill != null) Destroy(effectSkill);
        shield = false;
        damage = false;
        myHealth = fixedHealth;
        if (TournamentUI.Instance.lastTourament)
        {
            if (!isPlayer)
            {
                int rd = UnityEngine.Random.Range(0, 2);
                if (rd == 0)
                {
                    myHealth = 30;
                }
                else
                {
                    myHealth = 40;
                }
            }
        }
        else if (!isPlayer) {
            int rd = UnityEngine.Random.Range(0, 2);
            if (rd == 0)
            {
                myHealth = 25;
            }
            else
            {
                myHealth = 35;
            }
        }

        nowHealth = myHealth;
        if (uiHealth != null) uiHealth.fillAmount = 1;
        stateHero = StateHero.stand;
        if (myAni != null)
        {
            myAni.SetTrigger("Idle");
            myAni.transform.parent.GetComponent<Model>().UpdateTrails();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // Contacts are ignored while matching, after death, or while the body is kinematic.
        if (StateManager.Instance.NowStateIs(StateManager.Matching) || stateHero == StateHero.die || rigid.isKinematic) return;
        
        if (other.gameObject.CompareTag("Player"))
        {
            BallHolderController enemy = other.gameObject.GetComponent<BallHolderController>();
            // A dead fighter still in range can't be attacked.
            if (enemy.stateHero == StateHero.die) return;

            enemyAttaking = other.gameObject;
            Attack();
            // A new contact before the pending strike lands replaces it. The strike then hits the
            // latest fighter touched, 0.25 s after that touch.
            CancelInvoke("AttackEnemy");
            Invoke("AttackEnemy", 0.25f);
        }
    }
    

    private void OnTriggerStay(Collider other)
    {
        if (StateManager.Instance.NowStateIs(StateManager.Matching) || stateHero == StateHero.die || rigid.isKinematic) return;

        if (other.gameObject.CompareTag("DeadArea"))
        {
            print("Dead");
            if (LifeCount > 0)
            {
                LifeCount--;
                isRescued = true;
                // Going kinematic hands the body to the tween and makes the trigger handlers skip,
                // so the dead area is not counted again while the fighter is carried out.
                rigid.isKinematic = true;
                // After 0.3 s the fighter is carried over 2 s to x 0, z 0 and height 4. The
                // completion of the Y tween hands control back to physics.
                transform.DOMoveX(0, 2).SetEase(Ease.InOutQuint).SetDelay(0.3f);
                transform.DOMoveZ(0, 2).SetEase(Ease.InOutQuint).SetDelay(0.3f);
                transform.DOMoveY(4, 2).SetEase(Ease.OutQuad).SetDelay(0.3f).OnComplete(() =>
                {
                    rigid.isKinematic = false;
                    isRescued = false;
                    RescueObject.Bye();
                });
                RescueObject.Rescue();
            }
            else
            {
                Die();
            }
        }
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (!StateManager.Instance.NowStateIs(StateManager.Game) || stateHero == StateHero.die || rigid.isKinematic) return;
        // Only the player is timed across a pause.
        if (isPlayer)
        {
            if (pauseStatus)
            {
                timeLeave = System.DateTime.Now;
            }
            else
            {
                var timeDif = System.DateTime.Now.Subtract(timeLeave).TotalSeconds;
                // If the player was away more than 10 s and more than one enemy is active, health
                // is zeroed and a hit from a random enemy kills the player. A shield does not save
                // them, because 0 is already at or below the death check.
                if (timeDif > 10)
                {
                    var activeEnemies = GameRuleController.Instance.ActiveEnemies;
                    if (activeEnemies.Count > 1)
                    {
                        var activeEnemyIndex = UnityEngine.Random.Range(0, activeEnemies.Count);
                        nowHealth = 0;
                        GetHit(activeEnemies[activeEnemyIndex]);
                    }
                }
            }
        }
    }

    void AttackEnemy()
    {
        // If the touched object is gone, the strike is dropped.
        if (enemyAttaking == null) return;
        var enemy = enemyAttaking.gameObject.GetComponent<BallHolderController>();
        // dir points from the enemy to this fighter, so -dir pushes the enemy away before the hit
        // is applied.
        var dir = transform.position - enemyAttaking.transform.position;
        dir.Normalize();
        enemy.HitBackward(-dir);
        enemy.GetHit(this);
    }

    public void HitBackward(Vector3 direct)
    {
        // direct is unit length when it comes from AttackEnemy, which gives an impulse of 3000.
        GetComponent<Rigidbody>().AddForce(direct * 3000, ForceMode.Impulse);
    }

    public void _FixedUpdate()
    {
        if (isDead) return;
        
        // The ground check runs before movement, so a landing seen in this call already queues a
        // ball.
        UpdateStatus();
        UpdatePosition();
    }

    public void SetSnowBall()
    {
        // Queues a ball of size 0.6 after 0.5 s, the size at which CanShoot starts returning
        // false.
        MakeSnowBall(0.6f, 0.5f);
    }

    public void initAttitude()
    {
        this.transform.position = Vector3.zero;
        this.transform.rotation = Quaternion.Euler(0, 135, 0);
        this.transform.localScale = Vector3.one * DefScale;
    }

    public bool CanShoot()
    {
        // With no held ball the size counts as 0, so the result is true.
        return (heldBall != null ? heldBall.Size : 0f) < 0.6f;
    }
    
    public void Shoot()
    {
        if (CanShoot()) return;
        
        ShootSnowBall();
        // A new ball of size 0 is queued half a second after the shot.
        MakeSnowBall(0, 0.5f);
    }

    public void ActiveSkill()
    {
        // Granted to the killer in Die. It first clears any running buff and its pending cancel,
        // then picks heal, 10 s shield or 10 s double damage with even odds.
        if (stateHero == StateHero.die) return;
        if (effectSkill != null) Destroy(effectSkill);
        shield = false;
        damage = false;
        CancelInvoke("CancelHealthSkill");
        CancelInvoke("CancelShieldSkill");
        CancelInvoke("CancelDamageSkill");
        var rd = UnityEngine.Random.Range(0, 3);
        if (rd == 0)
        {
            // Integer half of the maximum: with max 25 and 10 left, 10 + 12 gives 22. With 20
            // left, 32 is capped to 25.
            nowHealth = nowHealth + myHealth / 2;
            if (nowHealth > myHealth) nowHealth = myHealth;
            effectSkill = Instantiate(effectHealth, transform);
            uiHealth.fillAmount = nowHealth / (float)myHealth;
            Invoke("CancelHealthSkill", 5);
        }
        else if (rd == 1)
        {
            shield = true;
            effectSkill = Instantiate(effectShield, transform);
            Invoke("CancelShieldSkill", 10);
        }
        else
        {
            damage = true;
            effectSkill = Instantiate(effectDamage, transform);
            Invoke("CancelDamageSkill", 10);
        }
    }
    
    public void ActiveGiftBox()
    {
        if (stateHero == StateHero.die) return;
        if (effectSkill != null) Destroy(effectSkill);
        shield = false;
        damage = false;
        CancelInvoke("CancelHealthSkill");
        CancelInvoke("CancelShieldSkill");
        CancelInvoke("CancelDamageSkill");
        // Unlike ActiveSkill there are two outcomes, a full heal or a 30 s shield, and no damage
        // buff.
        var rd = UnityEngine.Random.Range(0, 2);
        if (rd == 0)
        {
            nowHealth = myHealth;
            effectSkill = Instantiate(effectHealth, transform);
            uiHealth.fillAmount = nowHealth / (float)myHealth;
            Invoke("CancelHealthSkill", 5);
        }
        else if (rd == 1)
        {
            shield = true;
            effectSkill = Instantiate(effectShield, transform);
            Invoke("CancelShieldSkill", 30);
        }
    }

    private void CancelHealthSkill()
    {
        // Heal sets no flag, so cancelling it only removes its effect.
        if (effectSkill != null) Destroy(effectSkill);
    }

    private void CancelShieldSkill()
    {
        shield = false;
        if (effectSkill != null) Destroy(effectSkill);
    }
    
    private void CancelDamageSkill()
    {
        damage = false;
        if (effectSkill != null) Destroy(effectSkill);
    }

    public void GetHit(BallHolderController enemy)
    {
        if (enemy == null) return;

        // Spawns a random hit effect from the attacker's slash list at this fighter's hit point.
        var lstEffectSlash = enemy.myAni.GetComponent<EffectAttack>().effectSlash.GetComponent<DisableAuto>().effectHit;
        Instantiate(lstEffectSlash[UnityEngine.Random.Range(0, lstEffectSlash.Count)]
            , myAni.GetComponent<EffectAttack>().pointHit.transform);
        
        lastBlowPlayer = enemy;
        // A shield blocks all damage. The attacker's damage buff doubles its myDamage, so 1
        // becomes 2.
        if (!shield)
        {
            int damageSelf = enemy.myDamage;
            if (enemy.damage) damageSelf *= 2;
            nowHealth -= damageSelf;
        }

        if (nowHealth <= 0)
        {
            if (enemy.isPlayer)
            {
                InGameUI.Instance.ShowKillMessage(enemy.PlayerName, this.PlayerName);
            }
            // Clamped so the bar empties instead of showing a negative fill.
            nowHealth = 0;
            Die();
        }
        else
        {
            // The hit state stops movement and attacks until CheckDoneHit runs 0.2 s later.
            stateHero = StateHero.hit;
            myAni.SetTrigger("Hit");
            CancelInvoke("CheckDoneHit");
            Invoke("CheckDoneHit", 0.2f);
        }
        uiHealth.fillAmount = nowHealth / (float)myHealth;
    }

    public void Die()
    {
        // Only the first call has any effect.
        if (stateHero == StateHero.die) return;
        // Drops every pending Invoke on this fighter: the hit and attack timers, buff cancels and
        // a queued strike.
        CancelInvoke();
        stateHero = StateHero.die;
        myAni.ResetTrigger("Run");
        myAni.SetTrigger("Death");
        if (lastBlowPlayer != null)
        {
            // The killer's event receives this fighter's kill count, and the killer also gets a
            // random skill.
            lastBlowPlayer.OnKillPlayer?.Invoke(killCount);
            lastBlowPlayer.ActiveSkill();
        }
        isDead = true;
        OnDead?.Invoke();
    }

    private void CheckDoneHit()
    {
        if(stateHero == StateHero.hit)
        {
            stateHero = StateHero.stand;
        }
    }

    public void Attack()
    {
        // The attack state lasts up to 1 s, and movement stops during it.
        if (stateHero == StateHero.attack || stateHero == StateHero.hit || stateHero == StateHero.die) return;
        stateHero = StateHero.attack;
        myAni.ResetTrigger("Run");
        myAni.SetTrigger("Attack");

        CancelInvoke("CheckFinishAttack");
        Invoke("CheckFinishAttack", 1f);
    }

    private void CheckFinishAttack()
    {
        if (stateHero == StateHero.attack)
        {
            stateHero = StateHero.stand;
        }
    }
    
    private void Init()
    {
        isStanding = true;
        isDead = false;
        killCount = 0;
        ResetAll();
    }

    private void UpdateStatus()
    {
        // Ground means a hit on the FieldCollider layer within 0.2 downward from 0.1 above the
        // pivot, so up to 0.1 below it.
        bool isStandingObserved = Physics.Raycast(this.transform.position + Vector3.up * 0.1f, Vector3.down, 0.2f, onGroundConditionLayerMask);
        // True only when contact is seen now but was not seen last time.
        var landing = isStandingObserved ^ isStanding && isStandingObserved;
        if (landing)
        {
            OnLanding?.Invoke();
            // Landing without a ball queues a new one.
            if (heldBall == null) MakeSnowBall();
        }

        isStanding = isStandingObserved;
    }

    private void UpdatePosition()
    {
        if (isRescued || stateHero == StateHero.attack || stateHero == StateHero.hit || stateHero == StateHero.die) return;
        // Speed factor is 2 with no ball and 1 + 0.2/(0.2 + size) with one. Size 0.2 gives 1.5 and
        // size 0.8 gives 1.2, so bigger balls slow the fighter.
        float sizeForwardRatio = 2;
        if (heldBall != null)
        {
            float controlRatio = 0.2f;
            sizeForwardRatio = controlRatio / (controlRatio + heldBall.Size) + 1;
        }
        
        var dir = input.Direction;
        // This squares x and z but keeps their sign, so small stick input gives finer control.
        // Example: 0.5 becomes 0.25 and -0.5 becomes -0.25.
        dir.x = Mathf.Abs(dir.x) * dir.x;
        dir.z = Mathf.Abs(dir.z) * dir.z;

        if (dir.magnitude > 0)
        {
            // With RotateSensitivity 1 the heading becomes the input direction at once. Lower
            // values turn only part of the way per call.
            var heading = Vector3.Slerp(transform.forward, dir, RotateSensitivity);
            rigid.MoveRotation(Quaternion.LookRotation(heading, Vector3.up));
            var pos = transform.position;
            // Step length gains 0.2 per unit of scale above 1, so scale 2 moves 1.2 times as far.
            rigid.MovePosition(rigid.position + sizeForwardRatio * MoveSensitivity * heading * ((transform.localScale.x - 1) * 0.2f + 1));
            if (heldBall != null)
            {
                // The ball grows by the distance between rigid.position and the position read
                // before the move, times 1.5 at scale 2.
                pos = rigid.position - pos;
                heldBall.UpdateSize(pos.magnitude * ((transform.localScale.x - 1) * 0.5f + 1));
            }
            
            // Run and Idle triggers are set only when the state changes, not on every call.
            if (stateHero == StateHero.stand)
            {
                stateHero = StateHero.run; 
                myAni.SetTrigger("Run");
            }
        }
        else if (stateHero == StateHero.run)
        {
            stateHero = StateHero.stand;
            myAni.SetTrigger("Idle");
        }
    }

    private void MakeSnowBall(float size = 0, float delayTime = 0.5f)
    {
        // Each call starts a new coroutine and overwrites the stored handle.
        snowballMakingReserve = StartCoroutine(_MakeSnowBall(size, delayTime));
    }

    private IEnumerator _MakeSnowBall(float size, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        yield return new WaitUntil(() => isStanding);

        // Skips making a ball if one is already held by the time the fighter is grounded, or if
        // the title, skin or settings screen is showing.
        if (heldBall != null) yield break;

        if (StateManager.Instance.NowStateIs(StateManager.Title)) yield break;

        if (StateManager.Instance.NowStateIs(StateManager.SkinUI)) yield break;

        if (StateManager.Instance.NowStateIs(StateManager.SettingUI)) yield break;
        
        heldBall = PoolManager.Instance.snowballPool.Rent();
        heldBall.Init(this, snowBallHoldPos.transform, size);
        
        // Held balls grow at rate 0.2, and ShootSnowBall raises it to 0.3 once the ball is thrown.
        heldBall.SizeUpRatio = 0.2f;
    }

    private void ShootSnowBall()
    {
        if (StateManager.Instance.NowStateIs(StateManager.CountDown)) return;
        if (heldBall == null) return;

        // Releasing the ball sets its travel direction, turns gravity on and detaches it from the
        // hold point. After this the fighter no longer tracks it.
        heldBall.AccelDirection = this.transform.forward.normalized;
        heldBall.GetComponent<Rigidbody>().useGravity = true;
        heldBall.SizeUpRatio = 0.3f;
        heldBall.HolderAnchor = null;

        heldBall = null;
    }

    /// <summary>
    /// a snowball this own is destroied.
    /// </summary>
    public void OnDestroyOwnsBall(SnowBall destroiedBall)
    {
        // Only the loss of the ball currently held counts, and it is replaced after 0.5 s.
        if (heldBall == null) return;
        if (heldBall != destroiedBall) return;
        heldBall = null;
        MakeSnowBall();
    }

    /// <summary>
    /// called when hitted by snowball
    /// </summary>
    public void OnHitBySnowBall(Vector3 shotDir, float snowballSize, BallHolderController blowPlayer, Transform ball)
    {
        if (fxTakeHit)
        {
            var fx = Instantiate(fxTakeHit);
            var hitPos = this.transform.position;
            hitPos.y += 1.5f;
            fx.transform.position = hitPos;
            print("take hit");
        }

        // Balls smaller than 0.4 times this fighter's scale only show the hit effect. At scale 1,
        // size 0.39 stops here and 0.4 knocks the fighter back.
        if (snowballSize < transform.localScale.x * 0.4f) return; 
            
        // shotDir carries both the direction and the strength of the knockback.
        rigid.AddForce(shotDir, ForceMode.Acceleration);
        OnJumping?.Invoke(shotDir);

        var fxBlow = PoolManager.Instance.blowEffectPool.Rent();
        fxBlow.Play(1.6f, PoolManager.Instance.blowEffectPool, transform);

        // A held ball is crashed and a new one is queued after 1.5 s.
        if (heldBall != null)
        {
            var tsuburetaSnow = this.heldBall;
            this.heldBall = null;
            tsuburetaSnow.Crash();
            MakeSnowBall(0, 1.5f);
        }

        // Only a ball big enough to knock back credits the thrower for a later kill.
        lastBlowPlayer = blowPlayer;
    }

    public void Destroy()
    {
        // Removes the whole fighter object. OnDestroy then disposes the state subscriptions.
        UnityEngine.Object.Destroy(this.gameObject);
    }

    public void HitSnowballToSnowball()
    {
        // Raises these two events for listeners of this fighter.
        OnHitSnowballToSnowball?.Invoke();
    }

    public void HitSnowballToEnemy()
    {
        OnHitSnowballToPlayer?.Invoke();
    }
}
