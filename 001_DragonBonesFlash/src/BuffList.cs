using UnityEngine;
using System.Collections.Generic;

// DESC: The buffs on a unit; drops each one when it runs out
public class BuffList : MonoBehaviour
{
	public List<BuffBase> _list = new List<BuffBase>();

	void Update()
	{
		_list.RemoveAll(b => b == null || !b.Tick(Time.deltaTime));
	}

	public BuffBase GetBuffWithGenericName(string name)
	{
		return _list.Find(b => b != null && b.GenericName == name);
	}

	public float TotalHealth()
	{
		float total = 0;
		foreach (BuffBase b in _list) total += b.Health;
		return total;
	}

	public float TotalShield()
	{
		float total = 0;
		foreach (BuffBase b in _list) total += b.Shield;
		return total;
	}
}
