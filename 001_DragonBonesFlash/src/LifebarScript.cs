using UnityEngine;

// The small life bar of each entity: its bars follow the entity's health and shield and its text
// shows them. It starts hidden; Entity shows it once the entity is hurt, or for players.
public class LifebarScript : MonoBehaviour
{
	public GameObject HealthBar;
	public GameObject ShieldBar;
	public TextMesh DisplayText;

	private Entity _entity;

	public void Init()
	{
		_entity = gameObject.transform.parent.GetComponent<Entity>();
		SetVisible(false);
	}

	public void RefreshDisplayText(int health, int shield)
	{
		if(DisplayText != null)
			DisplayText.text = shield > 0 ? health + "+" + shield : health.ToString();
		if(_entity == null)
			return;
		if(HealthBar != null)
			GOMacros.SetScale(HealthBar, _entity.GetPercHealth(), 1, 1);
		if(ShieldBar != null)
			GOMacros.SetScale(ShieldBar, _entity.GetPercShield(), 1, 1);
	}

	public void SetVisible(bool visible)
	{
		GOMacros.SetVisible(gameObject, visible);
	}
}
