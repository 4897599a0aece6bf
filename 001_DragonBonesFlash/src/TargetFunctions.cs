/*
 * Provides GameObject extension methods used for targeting. They find a child sprite's offset,
 * choose target layers by the Enemy or Player tag, and judge whether a collider may be targeted.
 * They also test whether an angle lies inside the facing arc, and whether the nearest raycast hit
 * toward a target is a target rather than an obstacle.
 */
using UnityEngine;

public static class TargetFunctions {
	// A quarter turn in radians, the rotation between a bullet's sprite and its flight
	public const float PA90 = Mathf.PI / 2;
	// Converts radians to degrees
	public const float Rad2Deg = 180.0f / Mathf.PI;

	//====================
	// Calculates the spriteOffset for a gameObject, given that its sprite is
	// defined in a child of it.
	public static Vector2 getSpriteOffset( this GameObject go ) {
		if (go == null) { return new Vector2( 0, 0 ); }
		SpriteRenderer spr = go.GetComponentInChildren<SpriteRenderer>();
		if (spr != null && spr.gameObject != go) {
            Vector2 ret = new Vector2( spr.gameObject.transform.localPosition.x, spr.gameObject.transform.localPosition.y );
            // When the sprite sits one level deeper, the intermediate parent's local offset is
            // added; only that single extra level is counted.
            if( spr.gameObject.transform.parent != go.transform ){
                ret.x += spr.gameObject.transform.parent.localPosition.x;
                ret.y += spr.gameObject.transform.parent.localPosition.y;
            }
			return ret;
		} else return new Vector2( 0, 0 );
	}
	
	//====================
	// Calculates the layer mask for all possible targets of a gameObject
	public static int getTargetMask(this GameObject go) {
		if (go.tag == "Enemy") {
			return 1 << LayerMask.NameToLayer("Players");
		} else if (go.tag == "Player") {
			return 1 << LayerMask.NameToLayer("Enemies");
		}
		return 0;
	}
	
	//====================
	// Checks if the collider is a valid target for the gameObject
	public static bool isValidTarget(this GameObject go, Collider2D target, bool intercept) {
		if (target == null) { return false; }
		// Only BoxCollider2D colliders can ever count as targets.
		bool collidedBox = target != null && (target as BoxCollider2D );
		if (go.tag == "Enemy" ) {
			return collidedBox 
                && target.gameObject.tag == "Player" ;
		} else if (go.tag == "Player") {
			Bullet b = target.gameObject.GetComponent<Bullet>();
			bool isAliveP = ( target.gameObject.GetComponent<Entity>() != null ) && (target.gameObject.GetComponent<Entity>().enabled);
			// An enemy-fired bullet counts only when intercept is true, and it must still pass the
			// BoxCollider2D check above.
			bool isAttackingBullet = target.gameObject.tag == "Enemy" || ((b != null && b.Source != null && b.Source.tag == "Enemy") && intercept);
			collidedBox = collidedBox && (isAliveP || isAttackingBullet);
			return collidedBox;
		}
		return false;
	}
	
	//====================
	// Checks if the angle to a certain object is within the valid zone
	public static bool isValidAngle( this GameObject go, float angleDeg, float angleArc ) {
		// Mirrors the angle when the sprite is flipped, e.g. 30 becomes 210, so the arc is always
		// measured from the facing side.
		if (go.GetComponentInChildren<SpriteRenderer>().flipX) {
				angleDeg += 180;
				if (angleDeg > 360) { angleDeg -= 360; }
		}
		// angle difference
		if (angleDeg < 0) { angleDeg += 360; }
		// Example: with arc 20, angles above 350 or below 10 pass, an arc centred on 0 degrees.
		return (angleDeg > 360.0f - angleArc * 0.5f) || (angleDeg < 0.0f + angleArc * 0.5f);
	}

	
	
	//====================
	// ck if line of sight is clear between two objdects
	public static bool checkLineOfSight( this GameObject go, Collider2D c, Vector2 source, float angle, float length) {
		int obstacleMask = 1 << LayerMask.NameToLayer("Destructibles");
			obstacleMask |= 1 << LayerMask.NameToLayer("Obstacles" );

		// Target layers join the mask so a target hit can be told apart from an obstacle hit.
		obstacleMask |= getTargetMask( go );
		RaycastHit2D[] rayc;
		rayc = Physics2D.RaycastAll( 
		//                    origin, 
			                         source, 
		//                    direction, 
			                         new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad) * length, Mathf.Sin(angle * Mathf.Deg2Rad) * length), 
		//                    max distance, 
			                         length, 
		//                    mask
			                         obstacleMask
			);	
		// No hit at all along the ray counts as no line of sight.
		if (rayc.Length == 0) { return false; }
		
		bool retvalue = false;
		int i = 0;
		// RaycastAll results come ordered by distance, so only the nearest hit is checked: sight
		// is clear when that hit is not on an obstacle or destructible layer.
		while ( (i < 1) && (i < rayc.Length) ) {
			retvalue = retvalue	|| 
				!(rayc[i].collider.gameObject.layer == LayerMask.NameToLayer("Destructibles")) &&
				!(rayc[i].collider.gameObject.layer == LayerMask.NameToLayer("Obstacles" ))
				;
			i = i + 1;
		}
		return retvalue;
	}
}
