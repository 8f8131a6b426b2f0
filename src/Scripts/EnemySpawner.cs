/*
 * Spawn instantiates the enemy prefab at index _id, or at this spawner's id when -1 is passed,
 * plus an optional effect prefab. It then sets the enemy's cooldown and multiplies its health,
 * damage and speed before the enemy's Start applies difficulty scaling.
 */
using UnityEngine;

public class EnemySpawner : MonoBehaviour
{
    public int id;
    public int cooldown;
    public GameObject spawnPrefab;

    public int healthMultiplier = 1;
    public int damageMultiplier = 1;
    public int speedMultiplier = 1;

    public void Spawn(int _id = -1)
    {
        if ( _id == -1 ) _id = id;
        Enemy e = Instantiate(GameManager.control.enemyPrefabs[_id], transform.position, Quaternion.identity).GetComponent<Enemy>();
        if (spawnPrefab)
            Instantiate(spawnPrefab, transform.position, Quaternion.identity);
        e.cooldown = cooldown;
        e.health *= healthMultiplier;
        e.damage *= damageMultiplier;
        e.speed *= speedMultiplier;
    }
}
