using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A thrown grenade, landmine or bomb. When a car runs into it, it explodes where it lies and
/// blows up every cop within the game's rocketSplashRadius.
/// </summary>
public class Item : MonoBehaviour
{
	public float armDelay = 0.5f;

	bool consumed;
	float armedTime;

	/// <summary>
	/// Called when dropped. The player's own car, which drops it where it is, can't set it off
	/// until armDelay has passed; cops can at once.
	/// </summary>
	public void Init()
	{
		consumed = false;
		armedTime = Time.time + armDelay;
	}

	public void Consume(bool byPlayer)
	{
		if (consumed || (byPlayer && Time.time < armedTime))
		{
			return;
		}
		consumed = true;

		Game game = Game.instance;
		Game.PlayExplosionEffect(transform.position);

		// Collected first, as Explode takes each cop out of game.ghosts.
		List<Ghost> victims = new List<Ghost>();
		foreach (Ghost ghost in game.ghosts)
		{
			if (ghost && Vector3.Distance(ghost.transform.position, transform.position) <= game.rocketSplashRadius)
			{
				victims.Add(ghost);
			}
		}
		foreach (Ghost ghost in victims)
		{
			ghost.Explode();
		}

		game.items.Remove(gameObject);
		TrashMan.despawn(gameObject);
	}
}
