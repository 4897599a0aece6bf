/*
 * Enemy door that reacts when its vision locks onto a target standing inside a Rooms-layer
 * collider: it tells that room to enable its doors and asks EnemyScoutSpawn to summon scouts.
 * Losing vision, dying or being destroyed sends the room the unlocked state. Health and shield
 * grow with the level scale before the entity is reset.
 */
using UnityEngine;

[RequireComponent(typeof(VisionMesh))] //auto attach VisionMesh script
public class AlarmDoor : MonoBehaviour {
    private bool _isLocked = false;
    private GameObject _target;
    private GameObject _currentRoom;

	void Awake () {

	}

	void Start () {
        //when a door dies in the levels, the rooms should open up
        Entity entity = this.gameObject.GetComponent<Entity> ();
		// Example: LevelScale 7 gives floor(7/3) = 2, so health rises by 6 and shield by 4; scales
		// below 3 add nothing.
		entity.health += (int)( Mathf.Floor (GameManager.Instance.LevelScale () / 3f) * 3f ); //3, 6, 9
		entity = this.gameObject.GetComponent<Entity> ();
		entity.shield += (int)( Mathf.Floor (GameManager.Instance.LevelScale () / 3f) * 2f ) ; //2, 4, 6

        this.gameObject.GetComponent<Entity> ().ResetEntity ();    //to have proper full health at the start.

        this.gameObject.GetComponent<Entity>().EntityOnDeath += new Entity.EntityDamageEvent(EntityOnDeath);
	}

	void Update () {
 
	}

    void OnDestroy()
    {
        //send a message to the door to set to unlock
        OnVisionLost();
    }

    void EntityOnDeath(Bullet bullet)
    {
        _isLocked = false;
        sendDoorMessage();
    }

    void OnVisionLocked(GameObject target) {
        // Looks for a collider on the Rooms layer at the target's position.
        Collider2D room = Physics2D.OverlapPoint(target.transform.position, 1 << LayerMask.NameToLayer ("Rooms"));       //overlap location of target

		if (room != null) {                                                                 //find rooms with non-null pos
			_isLocked = true;                                                               //lock doors if that's the case

			//save our last bit of data so we can set it later on when the player leaves the building if our door happens to die.
			_target = target;
            _currentRoom = room.gameObject;                                   //save location of current room
			sendDoorMessage ();
			gameObject.GetComponent<EnemyScoutSpawn>().Summon(_target, room);
		}
    }

    void OnVisionLost() {
        _isLocked = false;
        sendDoorMessage();
	}

	void sendDoorMessage() {
        // No room is recorded until a lock succeeds, so earlier unlock calls do nothing.
        // DontRequireReceiver prevents an error if the room has no SetDoorsEnabled.
        if (_currentRoom != null)
        {
            _currentRoom.SendMessage("SetDoorsEnabled", _isLocked, SendMessageOptions.DontRequireReceiver);           //set it only on the proper room where the door is at
        }

	}
}
