using UnityEngine;

public static class Rigidbody2DExtension
{
	// pushes the body away from the explosion - less with distance, not at all beyond its radius
	public static void AddExplosionForce(this Rigidbody2D body, float explosionForce, Vector3 explosionPosition, float explosionRadius){
		Vector2 direction = body.transform.position - explosionPosition;
		float falloff = 1 - direction.magnitude / explosionRadius;
		if(falloff <= 0) return;
		body.AddForce(direction.normalized * explosionForce * falloff);
	}
}
