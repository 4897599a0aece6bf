/*
 * Runs the boss's phases off its health share. Phase 1 relies on the SMG, which starts active. At
 * 80% the shotgun takes over and movement follows the target. At 60% platform teleports are added
 * and the SMG returns. At 33% the boss runs from the target and fires missiles. Each step raises
 * the force field and stops the old weapon at once. The new weapon starts 2 s later, and only if
 * the phase hasn't moved on by then. Any damage also reveals the boss life bar and points it at
 * this boss.
 */
using UnityEngine;

public class XMaleBossPhases : MonoBehaviour
{
    private void Awake()
    {
        this.Phase = 1;
        this._entity = base.gameObject.GetComponent<Entity>();
        this._forcefield = base.gameObject.GetComponent<BossForceField>();
        this._movement = base.gameObject.GetComponent<XMaleBossAI>();
        this._guns = base.gameObject.GetComponent<XMaleBossSMG>();
        this._shots = base.gameObject.GetComponent<XMaleBossShotgun>();
        this._missiles = base.gameObject.GetComponent<XMaleBossMissile>();
        // The death-drop component is added here rather than being required on the object.
        base.gameObject.AddComponent<BossDeathDrops>();
    }

    private void Start()
    {
        // Finds the life bar by name under CanvasUI and hides it until the boss first takes
        // damage.
        this._bossLife = GameObject.Find("CanvasUI").transform.Find("BossLife").gameObject;
        this._bossLife.SetActive(false);
        base.gameObject.GetComponent<Entity>().EntityOnHealthDamage += this.EntityOnHealthDamage;
        base.gameObject.GetComponent<Entity>().EntityOnShieldDamage += this.EntityOnShieldDamage;
        base.gameObject.GetComponent<Entity>().EntityOnDeath += this.EntityOnDeath;
    }

    private void Update()
    {
    }

    public void EntityOnShieldDamage(Bullet bullet)
    {
        this._bossLife.SetActive(true);
        this._bossLife.GetComponent<BossLifeHandler>().SetTarget(base.gameObject);
    }

    public void EntityOnHealthDamage(Bullet bullet)
    {
        this._bossLife.SetActive(true);
        this._bossLife.GetComponent<BossLifeHandler>().SetTarget(base.gameObject);
        // The three checks run in order within one call. A single hit from above 80% to below 33%
        // therefore passes through every phase, and the delayed Phase checks leave only the
        // missiles to start.
        if (this.Phase == 1 && this._entity.GetPercHealth() <= 0.8f)
        {
            this.Phase++;
            this._forcefield.Activate(true);
            this._guns.Activate(false);
            this._movement.WillFollow = true;
            this._movement.WillRun = false;
            // The delayed call is tied to this object, so the cancel in EntityOnDeath drops any
            // pending weapon start.
            LeanTween.delayedCall(base.gameObject, 2f, delegate ()
            {
                if (this.Phase == 2)
                    this._shots.Activate(true);
            });
        }
        if (this.Phase == 2 && this._entity.GetPercHealth() <= 0.6f)
        {
            this.Phase++;
            this._forcefield.Activate(true);
            this._movement.WillPlatform = true;
            this._shots.Activate(false);
            LeanTween.delayedCall(base.gameObject, 2f, delegate ()
            {
                if (this.Phase == 3)
                    this._guns.Activate(true);
            });
        }
        // 0.33333334 is the float nearest to one third.
        if (this.Phase == 3 && this._entity.GetPercHealth() <= 0.33333334f)
        {
            this.Phase++;
            this._forcefield.Activate(true);
            this._movement.RangeToTarget = 5f;
            this._movement.WillRun = true;
            this._movement.WillFollow = false;
            this._guns.Activate(false);
            LeanTween.delayedCall(base.gameObject, 2f, delegate ()
            {
                if (this.Phase == 4)
                    this._missiles.Activate(true);
            });
        }
    }

    public void EntityOnDeath(Bullet bullet)
    {
        LeanTween.cancel(base.gameObject);
        base.enabled = false;
    }

    /// <summary>
    /// Runs from 1 to 4 and only increases.
    /// </summary>
    public int Phase;

    private Entity _entity;

    private BossForceField _forcefield;

    private XMaleBossAI _movement;

    private XMaleBossSMG _guns;

    private XMaleBossShotgun _shots;

    private XMaleBossMissile _missiles;

    private GameObject _bossLife;
}
