/*
 * Base for games-service backends: each virtual does nothing until a platform subclass overrides
 * it, and _achievementID, filled by subclasses, maps game achievement keys to platform IDs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GSInterface
{
	protected 	GamesServicesManager 			_manager;
	protected	Dictionary<string, string>		_achievementID;

	public void SetManager(GamesServicesManager manager)
	{
		this._manager = manager;
	}

	public virtual void Initialize()
	{
		return;
	}

	public virtual void Authenticate(Action<bool> didAuthenticate)
	{
		return;
	}

	public virtual void SignOut()
	{
		return;
	}

	public virtual void IncrementAchievement(string id)
	{
		return;
	}

	public virtual void SyncAchievements()
	{
		return;
	}

	public virtual void OpenNativeAchievements()
	{
		return;
	}
}
