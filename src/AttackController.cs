using UnityEngine;

/// <summary>
/// The player's melee attacks: picks an attack from the button and stick direction, drives the
/// Hitbox on this child of the Player with its values, and applies lunge and recoil to the Player.
/// </summary>
public class AttackController : MonoBehaviour
{
    public enum Direction { Any, Neutral, Side, Up, Down }

    [System.Serializable]
    public class Attack
    {
        public string name;
        public string anim = string.Empty;  //Animator state; the name when empty
        [Header("Input")]
        public int button;                  //0-3 press X/Y/L/R, 4-7 release, 8/9 X/Y held release
        public Direction direction;
        public bool onGround = true;
        public bool inAir = true;
        public int beatCost;                //Beat segments spent to start it

        [Header("Target Effects")]
        public float damage = 1;
        public float stunTime = -1;
        public Vector2 knockback = Vector2.zero;
        public float knockbackTime;
        public bool knockbackFromCenter;
        public float hitStop = 0.05f;
        public bool useGlobalHitstop = true;

        [Header("Player Effects")]
        public bool delayLunge;             //Lunge waits for the Lunge animation event
        public Vector2 lunge = Vector2.zero;
        public float lungeTime;
        public Vector2 recoil = Vector2.zero;
        public float recoilTime;

        [Header("Visuals and Sounds")]
        public string attackEffect = string.Empty;
        public string hitEffect = string.Empty;
        public string whiffSound = string.Empty;
    }

    public Attack[] attacks;
    public string defaultEffect = string.Empty;
    public string defaultHit = string.Empty;

    private int activeAttack = -1;
    private bool recovering;
    private bool airLungeReady = true;
    private Player player;
    private Collider2D col;
    private Hitbox hitBox;

    void Awake()
    {
        player = GetComponentInParent<Player>();
        col = GetComponent<Collider2D>();
        hitBox = GetComponent<Hitbox>();
    }

    void FixedUpdate()
    {
        // Mirrors the hitbox so attack offsets follow the facing direction.
        transform.localScale = new Vector3(player.FacingMult(), 1, 1);
    }

    /// <summary>
    /// Starts the first attack that fits the button, stick direction, position and beat; an
    /// attack can only follow another once that one is recovering.
    /// </summary>
    public bool CheckAttack(int button, Vector2 dir)
    {
        if (GetActive() && !recovering)
        {
            return false;
        }
        Direction stick = dir.magnitude < 0.5f ? Direction.Neutral : Mathf.Abs(dir.x) >= Mathf.Abs(dir.y) ? Direction.Side : dir.y > 0 ? Direction.Up : Direction.Down;
        bool grounded = player.CheckPosState(Player.PositionState.Grounded);
        for (int i = 0; i < attacks.Length; i++)
        {
            Attack atk = attacks[i];
            if (atk.button == button && (atk.direction == Direction.Any || atk.direction == stick) && (grounded ? atk.onGround : atk.inAir)
                && player.UseBeat(GetCost(atk)))
            {
                if (dir.x != 0)
                {
                    player.SetFacingRight(dir.x > 0);
                }
                StartAttack(i);
                return true;
            }
        }
        return false;
    }

    private int GetCost(Attack atk)
    {
        // Energy Efficent brings the three-segment cost down to two.
        if (atk.beatCost > 2 && UpgradeManager.instance != null && UpgradeManager.instance.CheckEquipped("Energy Efficent"))
        {
            return 2;
        }
        return atk.beatCost;
    }

    private void StartAttack(int newAtk)
    {
        activeAttack = newAtk;
        recovering = false;
        player.SetActState(Player.ActionState.Attacking);
        Attack atk = GetActiveAttackInfo();
        if (!atk.delayLunge)
        {
            Lunge();
        }
        hitBox.damage = atk.damage;
        hitBox.stunOverride = atk.stunTime;
        hitBox.knockback = atk.knockback;
        hitBox.launchTime = atk.knockbackTime;
        hitBox.knockbackFromCenter = atk.knockbackFromCenter;
        hitBox.hitStop = atk.hitStop;
        hitBox.isGlobalHitstop = atk.useGlobalHitstop;
        hitBox.hitEffect = atk.hitEffect != string.Empty ? atk.hitEffect : defaultHit;
        hitBox.ResetHitList();
        // The hitbox is live from the start of the attack until recovery begins.
        col.enabled = true;
    }

    /// <summary>
    /// Animation event: the active frames are over; the attack can now be interrupted.
    /// </summary>
    public void StartRecovery()
    {
        if (GetActive())
        {
            recovering = true;
            col.enabled = false;
        }
    }

    /// <summary>
    /// Ends the attack and returns the player from Attacking to Idle or Falling.
    /// </summary>
    public void EndAttack()
    {
        if (GetActive())
        {
            activeAttack = -1;
            recovering = false;
            col.enabled = false;
            if (player.CheckActState(Player.ActionState.Attacking))
            {
                player.SetActState(player.CheckPosState(Player.PositionState.Grounded) ? Player.ActionState.Idle : Player.ActionState.Falling);
            }
        }
    }

    public bool CanInterupt()
    {
        return !GetActive() || recovering;
    }

    public void ResetAirLunge(bool ready)
    {
        airLungeReady = ready;
    }

    /// <summary>
    /// Pushes the player along the attack's lunge; in the air only once until landing or hooking
    /// an anchor gives the air lunge back.
    /// </summary>
    public void Lunge()
    {
        Attack atk = GetActiveAttackInfo();
        if (atk == null || atk.lunge == Vector2.zero)
        {
            return;
        }
        if (!player.CheckPosState(Player.PositionState.Grounded))
        {
            if (!airLungeReady)
            {
                return;
            }
            airLungeReady = false;
        }
        Push(atk.lunge, atk.lungeTime);
    }

    public void PlayWhiff()
    {
        Attack atk = GetActiveAttackInfo();
        if (atk != null)
        {
            if (atk.whiffSound != string.Empty)
            {
                SoundManager.Play(atk.whiffSound);
            }
            player.effectTrigger.PlayEffect(atk.attackEffect != string.Empty ? atk.attackEffect : defaultEffect, player.gameObject, player.FacingMult() * Vector2.right);
        }
    }

    /// <summary>
    /// Called by the Player when one of its hitboxes lands; the launch hitbox also routes here,
    /// so hits outside an attack are ignored.
    /// </summary>
    public void Hit(Hurtbox other)
    {
        Attack atk = GetActiveAttackInfo();
        if (atk != null && atk.recoil != Vector2.zero)
        {
            Push(atk.recoil, atk.recoilTime);
        }
    }

    // A positive time holds the velocity for that long; otherwise it is set once.
    private void Push(Vector2 vel, float time)
    {
        vel.x *= player.FacingMult();
        if (time > 0)
        {
            player.HoldVel(vel, time);
        }
        else
        {
            player.SetVel(vel, true);
        }
    }

    public string GetAnim()
    {
        Attack atk = GetActiveAttackInfo();
        return atk == null ? string.Empty : atk.anim != string.Empty ? atk.anim : atk.name;
    }

    public bool GetActive()
    {
        return activeAttack != -1;
    }

    public Attack GetActiveAttackInfo()
    {
        return activeAttack != -1 ? attacks[activeAttack] : null;
    }
}
