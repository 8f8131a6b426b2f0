/*
 * Tracks one object's transform for saving. On Start it registers itself in
 * GameManager.control.objects, unless a load is running and it is an instantiated object not
 * flagged as loaded, in which case it destroys itself. Save copies its id, sibling index, position
 * and rotation into one ObjectData and adds it to instantiatedObjects or objects.
 */
using UnityEngine;

public class ObjectPos : MonoBehaviour
{
    public bool loaded;
    public bool instantiated;
    public int id;


    /// <summary>
    /// Save fills and adds this same instance each time it is called.
    /// </summary>
    ObjectData data = new ObjectData();

    // Start is called before the first frame update
    void Start()
    {
        if (!loaded && GameManager.control.loading && instantiated)
        {
            Destroy(gameObject);
            return;
        }
        GameManager.control.objects.Add(this);
    }

    public void Save()
    {
        data.id = id;
        // The sibling index is what ObjectLoader later passes to GetChild.
        data.index = transform.GetSiblingIndex();
        data.posX = transform.position.x;
        data.posY = transform.position.y;
        data.posZ = transform.position.z;
        data.rotX = transform.rotation.x;
        data.rotY = transform.rotation.y;
        data.rotZ = transform.rotation.z;
        data.rotW = transform.rotation.w;
        data.instantiated = instantiated;

        if (instantiated)
        {
            GameManager.control.saveData.instantiatedObjects.Add(data);
        }
        else
        {
            GameManager.control.saveData.objects.Add(data);
        }
    }
}
