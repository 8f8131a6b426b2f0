/*
 * A boss that joins GameManager's list of bosses, loses health in Damage, counts a kill and
 * destroys itself when health falls to zero or below, and writes its facing, position, rotation,
 * health and id into the save data. While a save is loading, a boss without loaded set destroys
 * itself in Start and never joins the list.
 */
using UnityEngine;

public class Boss : MonoBehaviour
{
    public bool loaded;
    public int id; // for save system
    public int health = 500;
    public int headshotMultiplier = 2;
    public AudioClip headShotSound;

    private BossData data = new BossData();

    void Start()
    {
        // --- destroy this if it is loaded ---
        if (!loaded && GameManager.control.loading)
        {
            Destroy(gameObject);
            return;
        }

        GameManager.control.bosses.Add(this);
    }

    public void Damage(int damageAmount)
    {
        // A hit after the killing one changes nothing, so each boss is counted as killed only
        // once.
        if (health <= 0) return; // already killed

        health -= damageAmount;

        // --- the boss is killed ---
        if (health <= 0)
        {
            GameManager.control.playerData.bossesKilled++;
            Destroy(gameObject);
        }
    }

    public void PlaySound(AudioClip sound)
    {
        GetComponent<AudioSource>().clip = sound;
        GetComponent<AudioSource>().Play();
    }

    public void Save()
    {
        data.dirX = transform.localScale.x;

        data.posX = transform.position.x;
        data.posY = transform.position.y;
        data.posZ = transform.position.z;

        data.rotX = transform.rotation.x;
        data.rotY = transform.rotation.y;
        data.rotZ = transform.rotation.z;
        data.rotW = transform.rotation.w;

        data.health = health;
        data.id = id;

        GameManager.control.saveData.bosses.Add(data);
    }
}
