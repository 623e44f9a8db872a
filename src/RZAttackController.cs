/*
 * Drives Rogue Zahra's melee attacks from a named list of attack definitions. SetAttack finds an
 * attack by name, and StartAttack makes it active, applies its lunge and copies its target effects
 * into the sibling Hitbox. While an attack is active, FixedUpdate reapplies any knockback override
 * each physics step. Hit, PlayWhiff and Lunge read the active attack for landed hits, swing
 * effects and movement. EndAttack clears it and switches the collider off; activeAttack is -1 when
 * nothing runs, and GetActiveAttackInfo then returns null.
 */
using UnityEngine;

public class RZAttackController : MonoBehaviour {
    [System.Serializable]
    public class Attack {
        public string name;
        [Header("Target Effects")]
        public float damage;
        public float stunTime = 0.5f;
        public float knockbackTime;
        public Vector2 knockback = Vector2.zero;
        public bool knockbackFromCenter;
        public float airHang;
        public Vector2 airHangOffset = Vector2.zero;

        [Header("Rogue Zahra Effects")]
        public bool delayLunge;
        public Vector2 lunge = Vector2.zero;
        public float lungeTime;
        public float hitStop = 0.05f;
        public bool useGlobalHitstop = true;
        public Vector2 recoil = Vector2.zero;
        public float recoilTime;                    //Displacement time
        public bool dontRotate;

        [Header("Visuals and Sounds")]
        public string attackEffect = string.Empty;       //Linking to VFX list
        public string hitEffect = string.Empty;          //VFX & damage
    }

    public Attack[] attacks;

    [Header("Animation Overrides")]
    public bool isActive;
    public bool overrideKnockback;
    public Vector2 knockback = Vector2.zero;
    public float knockbackTime;
    private int activeAttack;
    /// <summary>
    /// Cached from RogueZahra.instance on the first FixedUpdate; the other methods use it without a
    /// null check.
    /// </summary>
    private RogueZahra zahra;
    private BoxCollider2D col;
    private Hitbox hitBox;

    [Header("Effects")]
    public string defaultEffect = string.Empty;
    public string defaultHit = string.Empty;

    void Awake() {
        col = GetComponent<BoxCollider2D>();
        hitBox = GetComponent<Hitbox>();
    }

    void FixedUpdate() {
        if (zahra == null) {
            zahra = RogueZahra.instance;
        }
        // Mirrors the hitbox on x to match her facing.
        transform.localScale = new Vector3(zahra.GetFacingRight() ? 1 : -1, 1, 1);
        if (isActive) {
            Tools.DrawBounds(col.bounds, Color.red);
            CheckOverrides();
        } else if (activeAttack != -1) {
            activeAttack = -1;
        }
    }

    public void SetAttack(string attack) {
        int index = -1;
        bool found = false;
        // Searches from the end, so when two attacks share a name the later one wins; an unknown
        // name does nothing.
        for (int i = attacks.Length - 1; !found && i >= 0; i--) {
            if (attacks[i].name == attack) {
                index = i;
                found = true;
            }
        }
        if (index != -1) {
            Debug.Log(attacks[index].name + " found.");
            StartAttack(index);
        }
    }

    private void StartAttack(int newAtk) {
        activeAttack = newAtk;
        isActive = true;

        // With delayLunge she is held at zero velocity for one second, and the lunge is left to
        // Lunge. Otherwise a positive lungeTime holds the lunge velocity for that long, and a
        // nonzero lunge with no time is set once.
        if (!GetActiveAttackInfo().delayLunge) {
            if (GetActiveAttackInfo().lungeTime > 0) {
                // x is mirrored by facing: lunge (6, 1) while facing left gives (-6, 1).
                zahra.HoldVel(new Vector2(GetActiveAttackInfo().lunge.x * (zahra.GetFacingRight() ? 1 : -1), GetActiveAttackInfo().lunge.y),
                               GetActiveAttackInfo().lungeTime);
            } else if (GetActiveAttackInfo().lunge != Vector2.zero) {
                zahra.GetRB().velocity = new Vector2(GetActiveAttackInfo().lunge.x * (zahra.GetFacingRight() ? 1 : -1), GetActiveAttackInfo().lunge.y);
            }
        } else {
            zahra.HoldVel(Vector2.zero, 1f);
        }
        UpdateHitbox();
    }

    public void EndAttack() {
        if (isActive) {
            Debug.Log("Ending " + GetActiveAttackInfo().name);
            isActive = false;
            activeAttack = -1;
            col.enabled = false;
        }
    }

    private void UpdateHitbox() {
        if (activeAttack != -1) {
            Attack curAtk = GetActiveAttackInfo();
            // Damage is floored to an int, so 2.9 becomes 2.
            hitBox.damage = Mathf.FloorToInt(curAtk.damage);
            hitBox.stunOverride = curAtk.stunTime;
            hitBox.knockback = curAtk.knockback;
            hitBox.launchTime = curAtk.knockbackTime;
            hitBox.knockbackFromCenter = curAtk.knockbackFromCenter;
            hitBox.hitStop = curAtk.hitStop;
            hitBox.isGlobalHitstop = curAtk.useGlobalHitstop;
        }
    }

    private void CheckOverrides() {
        // Runs every physics step while active, so these values replace whatever UpdateHitbox
        // copied from the attack.
        if (overrideKnockback) {
            hitBox.knockback = knockback;
            hitBox.launchTime = knockbackTime;
        }
    }

    #region Getters
    public bool GetActive() {
        return isActive;
    }

    public int GetActiveAttack() {
        return activeAttack;
    }

    public Attack GetActiveAttackInfo() {
        return GetAttackInfo(activeAttack);
    }

    public Attack GetAttackInfo(int index) {
        return index != -1 ? attacks[index] : null;
    }
    #endregion

    public void Hit(Hurtbox other) {
        if (!isActive) {
            return;
        }

        PhysObject phys = other.phys;
        if (phys != null) {
            // A launched target lighter than Heavy has its held velocity ended before this hit's
            // effects are applied.
            if (phys.GetLaunched() && phys.weight < PhysObject.Weight.Heavy) {
                phys.EndHoldVel();
            }

            // Air hang applies only when she is airborne and the target is lighter than Heavy. She
            // is held still for airHang seconds, and the target is held too if the attack has no
            // knockback.
            if (GetActiveAttackInfo().airHang > 0 && !zahra.GetGrounded() && phys.weight < PhysObject.Weight.Heavy) {
                zahra.HoldVel(Vector2.zero, GetActiveAttackInfo().airHang);
                if (GetActiveAttackInfo().knockback == Vector2.zero) {
                    phys.HoldVel(Vector2.zero, GetActiveAttackInfo().airHang);
                }
                if (phys is Enemy) {
                    Enemy enemy = (Enemy)phys;
                    if (!enemy.GetGrounded() && enemy.weight < PhysObject.Weight.Heavy) {
                        // Subtracting the collider offset puts the enemy's collider, not its
                        // pivot, at the hitbox centre plus airHangOffset, with that offset scaled
                        // by FacingMult.
                        enemy.transform.position = (Vector2)col.bounds.center + GetActiveAttackInfo().airHangOffset * zahra.FacingMult() - enemy.GetCol().offset;
                    }
                }
            }

            // The hit effect is placed on the target collider's point closest to her.
            zahra.effectTrigger.PlayEffect(GetActiveAttackInfo().hitEffect != string.Empty ? GetActiveAttackInfo().hitEffect : defaultHit,
                                            null,
                                            GetActiveAttackInfo().dontRotate ? Vector2.right : (zahra.FacingMult() * Vector2.right),
                                            phys.GetCol().bounds.ClosestPoint(zahra.transform.position));
        }

        // Recoil runs whether or not the target has a PhysObject. As with lunges, a positive
        // recoilTime holds the velocity; otherwise a nonzero recoil ends any hold and is set once.
        if (GetActiveAttackInfo().recoilTime > 0) {
            zahra.HoldVel(new Vector2(GetActiveAttackInfo().recoil.x * (zahra.GetFacingRight() ? 1 : -1), GetActiveAttackInfo().recoil.y),
                            GetActiveAttackInfo().recoilTime);
        } else if (GetActiveAttackInfo().recoil != Vector2.zero) {
            zahra.EndHoldVel();
            zahra.GetRB().velocity = new Vector2(GetActiveAttackInfo().recoil.x * (zahra.GetFacingRight() ? 1 : -1), GetActiveAttackInfo().recoil.y);
        }
    }

    public void PlayWhiff() {
        if (GetActiveAttackInfo() != null) {
            zahra.effectTrigger.PlayEffect(GetActiveAttackInfo().attackEffect != string.Empty ? GetActiveAttackInfo().attackEffect : defaultEffect, 
                                            zahra.gameObject, 
                                            GetActiveAttackInfo().dontRotate ? Vector2.right : (zahra.FacingMult() * Vector2.right));
        }
    }

    /// <summary>
    /// Unlike StartAttack, the one-shot branch ends any current hold before setting velocity, such
    /// as the one-second zero hold set for a delayLunge attack.
    /// </summary>
    public void Lunge() {
        //Apply lunge
        if (GetActiveAttackInfo() != null) {
            if (GetActiveAttackInfo().lungeTime > 0) {
                zahra.HoldVel(new Vector2(GetActiveAttackInfo().lunge.x * (zahra.GetFacingRight() ? 1 : -1), GetActiveAttackInfo().lunge.y),
                               GetActiveAttackInfo().lungeTime);
            } else if (GetActiveAttackInfo().lunge != Vector2.zero) {
                zahra.EndHoldVel();
                zahra.GetRB().velocity = new Vector2(GetActiveAttackInfo().lunge.x * (zahra.GetFacingRight() ? 1 : -1), GetActiveAttackInfo().lunge.y);
            }
        }
    }

    public Hitbox GetHitbox() {
        return hitBox;
    }
}
