/*
 * Runs an explosion from this object's position, by default once on Start. It finds every 2D
 * collider within explosionRadius and pushes any that has a Rigidbody2D. It then works out
 * distance-scaled damage and routes it to the component picked by the collider's tag.
 */
using UnityEngine;

public class Explosion : MonoBehaviour {

	public AnimationCurve damageDissapation;
	public bool explodeOnStart = true;

	public int explosionForce = 25000;
	public int explosionRadius = 10;
	public int damage = 50;

	void Start(){
		if(explodeOnStart) Explode();
	}

	public void Explode(){
		Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, explosionRadius);
		foreach(Collider2D collider in colliders){

			if(collider.GetComponent<Rigidbody2D>() != null)collider.attachedRigidbody.AddExplosionForce(explosionForce, transform.position, explosionRadius);

			// Distance is scaled to 0..1 of the radius, and the curve's value removes that share
			// of damage. For example, with damage 50 and a curve value of 0.4 at half radius, the
			// hit is 50 - 20 = 30. The cast drops any fraction.
			int dmg = (int)(damage - (damageDissapation.Evaluate(Vector2.Distance(transform.position, collider.transform.position) / explosionRadius) * damage));

			if(collider.tag == "Enemy"){
				collider.GetComponent<Enemy>().Damage(dmg);
			} else if(collider.tag == "Boss"){
				// Bosses and Destroyables take 1.25 times the damage, cast down, so 30 becomes 37.
				collider.GetComponent<Boss>().Damage((int)(dmg * 1.25f));
			} else if(collider.tag == "DeadBoss"){
				// The coroutine runs on this Explosion, so it stops if this object is disabled or
				// destroyed.
				StartCoroutine(collider.GetComponent<DeadBoss>().Die(true));
			} else if(collider.tag == "EnemyBullet"){
				collider.GetComponent<EnemyBullet>().Die();

			} else if(collider.tag == "Destroyable"){
				collider.GetComponent<Destroyable>().Damage((int)(dmg * 1.25f));

			} else if(collider.tag == "Head"){
				// A Head collider passes damage, times headshotMultiplier, to its parent's Enemy.
				// If there is none, it goes to the parent's Boss.
				if(collider.transform.parent.GetComponent<Enemy>() != null){
					Debug.Log("Headshot Enemy");
					collider.gameObject.transform.parent.GetComponent<Enemy>().Damage(dmg * collider.gameObject.transform.parent.GetComponent<Enemy>().headshotMultiplier);
					collider.gameObject.transform.parent.GetComponent<Enemy>().PlaySound(collider.gameObject.transform.parent.GetComponent<Enemy>().headShotSound);
				} else {
					Debug.Log("Headshot Boss");
					collider.gameObject.transform.parent.GetComponent<Boss>().Damage(dmg * collider.gameObject.transform.parent.GetComponent<Boss>().headshotMultiplier);
					collider.gameObject.transform.parent.GetComponent<Boss>().PlaySound(collider.gameObject.transform.parent.GetComponent<Boss>().headShotSound);
				}
				
			} else if(collider.tag == "Player"){
				collider.GetComponent<Player2D>().Damage(dmg);
			}
		}
	}
}
