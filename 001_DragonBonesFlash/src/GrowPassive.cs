/*
 * A growth node tied to a GrowShoot Source. Source must be set before Start, because Start reads
 * Source.GrowthDuration as the node's lifetime. The node counts down every frame and destroys
 * itself, and OnDestroy asks Source for a small burst while GameStage exists. Box-collider
 * contacts remove older nodes that carry another Id, damage and knock back each Enemy-tagged
 * object once, and, when BulletIntercept is set, remove bullets whose source is tagged Enemy.
 */
using UnityEngine;
using System.Collections.Generic;


public class GrowPassive : MonoBehaviour {
	public GrowShoot Source = null;
	public float Id;
	public float Age = 0f;
	
	private float _timeout = 1.5f;
	
	private List<GameObject> _targets;
	
	// Use this for initialization
	void Start ()
	{
		Age = Time.realtimeSinceStartup;
		
		_targets			= new List<GameObject>();
		
		_timeout = Source.GrowthDuration;
	}
	
	// Update is called once per frame
	void Update ()
	{
		_timeout -= Time.deltaTime;
		if (_timeout <= 0f)
		{
			Destroy(gameObject);
		}
	}

	void OnDestroy()
	{
		if (Source != null && GameObject.Find("GameStage") != null)
			Source.explodeParticle(gameObject, 0.25f);
	}


	void OnTriggerEnter2D (Collider2D other)
	{
		BoxCollider2D i_col = other as BoxCollider2D;
		
		if (i_col == null) {
			return;
		}
		
		GrowPassive i_GrowPassive = i_col.GetComponent<GrowPassive>();
		Entity i_Entity = i_col.gameObject.GetComponent<Entity>();
		Bullet i_bullet = i_col.gameObject.GetComponent<Bullet>();
		
		// Age is the real time at Start, so the newer of two nodes destroys the older one.
		if (i_GrowPassive != null && i_GrowPassive.Id != Id && i_GrowPassive.Age < Age)
		{
			Destroy(i_col.gameObject);
		}
		
		// _targets keeps each enemy from taking this node's fixed 1 damage more than once.
		if (i_col.gameObject.tag == "Enemy" && !_targets.Contains(i_col.gameObject)) {
			// Hit enemy turret, add to array, apply damage
			_targets.Add(i_col.gameObject);
			
			Source.DoKnockback(gameObject, i_col.gameObject, Source.KnockbackForce, Source.KnockbackForce, 0.1f);
			
			if (i_Entity != null)
			{
				i_Entity.TakeDamage(1, null, Source.gameObject);
				Source.explodeParticle(gameObject, 1f);
			}
		}
		
		// Kill nearby nodes
		if (Source.BulletIntercept)
		{
			if (i_bullet != null)
			{
				// Check if hit unit of opposing team, don't kill nodes
				if (i_bullet.Source != null && i_bullet.Source.gameObject.tag == "Enemy")
				{
					Destroy(i_col.gameObject);
				}
			}
		}
	}
}
