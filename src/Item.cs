using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A thrown grenade, landmine or bomb. When a car runs into it, it explodes where it lies and
/// blows up every cop within the game's rocketSplashRadius.
/// </summary>
public class Item : MonoBehaviour
{
	/// <summary>
	/// Called when dropped: it falls onto the road, where it lies until a car runs into it.
	/// </summary>
	public void Init()
	{
		Vector3 position = transform.position;
		position.y = 0;
		transform.position = position;
	}

	public void Consume(bool byPlayer)
	{
		Game game = Game.instance;
		Game.PlayExplosionEffect(transform.position);

		// Collected first, as Explode takes each cop out of game.ghosts.
		List<Ghost> victims = new List<Ghost>();
		foreach (Ghost ghost in game.ghosts)
		{
			if (Vector3.Distance(ghost.transform.position, transform.position) <= game.rocketSplashRadius)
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
