/*
 * Spawns a bar sprite at the object's position plus offset, parents it to the object, and every
 * frame sets that sprite's width to healthDisplay times sizeMultiplier.
 */
using UnityEngine;

public class HealthBar : MonoBehaviour
{
    public float healthDisplay;
    private SpriteRenderer sprite;
    public GameObject healthPrefab;
    private GameObject health;

    public float sizeMultiplier = 1.0f;

    public Vector3 offset = new Vector3(0.0f, 2.0f, 0.0f);

    private void Awake()
    {
        health = Instantiate(healthPrefab, transform.position + offset, new Quaternion(0, 0, 0, 0));
        sprite = health.GetComponent<SpriteRenderer>();

        health.transform.SetParent(transform);
    }

    private void Update()
    {
        Vector2 size = sprite.size;

        // For example, healthDisplay 50 and sizeMultiplier 0.02 give a width of 1; the height
        // stays as set.
        size.x = healthDisplay * sizeMultiplier;

        sprite.size = size;
    }
}
