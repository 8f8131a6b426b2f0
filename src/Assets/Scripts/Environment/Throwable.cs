/*
 * An object that joins GameManager's throwables and whose Save writes its position, rotation and
 * id into the save data; while a save is loading, one without loaded set destroys itself in Start
 * instead.
 */
using UnityEngine;

public class Throwable : MonoBehaviour
{
    public bool loaded;
    public int id; // for save system

    private ThrowableData data = new ThrowableData();

    void Start()
    {
        // --- destroy this if it is loaded ---
        if (!loaded && GameManager.control.loading)
        {
            Destroy(gameObject);
            return;
        }

        GameManager.control.throwables.Add(this);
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

        GameManager.control.saveData.throwables.Add(data);
    }
}
