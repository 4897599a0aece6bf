/*
 * Returns GamesServicesManager.Instance through a static Manager property, read again on every
 * access.
 */
using UnityEngine;

public class GameServicesService {
	public static GamesServicesManager Manager { get{ return GamesServicesManager.Instance; } }
}
