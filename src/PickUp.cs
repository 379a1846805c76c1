/*
 * Gives its effect to the Player-tagged object once that object comes within one unit while alive,
 * then removes itself.
 */
using UnityEngine;

public class PickUp : MonoBehaviour {
	public enum PickUpType {
		Ammo,
		Life
	};

	public PickUpType type;
	public Player.Weapon weaponType;
	public int val;
	Transform player;
	// Use this for initialization
	void Start () {
		player = GameObject.FindGameObjectWithTag("Player").transform;
	}
	
	// Update is called once per frame
	void Update () {
		Player p = player.GetComponent<Player>();
		if ((player.position - transform.position).magnitude < 1 && p.GetLife() > 0) {
			if (type == PickUpType.Life && p.GetLife() < p.GetLifeMax()) {
				p.Heal(val);
			} else if (type == PickUpType.Life) {
				// Life pickups stay in the world while the player is at full life.
				return;
			}
			switch (type) {
			case PickUpType.Ammo :
				p.AddAmmo(weaponType, val);
				break;
			}
			Destroy(gameObject);
		}
	}
}
