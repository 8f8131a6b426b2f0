/*
 * A breakable object: it joins GameManager's destroyables, loses health in Damage and is destroyed
 * at zero or below, and Save writes its position, rotation, id and health into the save data.
 * While a save is loading, one without loaded set destroys itself in Start.
 */
using UnityEngine;

public class Destroyable : MonoBehaviour
{
    public bool loaded;
    public int id; // for save system
    public int health = 100;

    private DestroyableData data = new DestroyableData();

    void Start()
    {
        // --- destroy this if it is loaded ---
        if (!loaded && GameManager.control.loading)
        {
            Destroy(gameObject);
            return;
        }

        GameManager.control.destroyables.Add(this);
    }

    public void Damage(int damageAmount)
    {
        health -= damageAmount;

        if (health <= 0) Destroy(gameObject);
    }

    public void Save()
    {
        data.posX = transform.position.x;
        data.posY = transform.position.y;
        data.posZ = transform.position.z;

        data.rotX = transform.rotation.x;
        data.rotY = transform.rotation.y;
        data.rotZ = transform.rotation.z;
        data.rotW = transform.rotation.w;

        data.id = id;
        data.health = health;

        GameManager.control.saveData.destroyables.Add(data);
    }
}
