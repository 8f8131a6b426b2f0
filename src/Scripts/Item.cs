using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Registers itself in GameManager.control.items so Save can write it. sprites needs at least one
/// entry.
/// </summary>
public class Item : MonoBehaviour
{
    public bool loaded;
    public int id; // for save system

    public List<Sprite> sprites;

    [Multiline]
    public string itemName;

    public int sound;

    public bool disabled; // if true, the item can not be picked up

    // pick-up variables
    public bool destroyOnPickup = true; // whether the item should be destroyed when picked up

    private ItemData data = new ItemData();

    /// <summary>
    /// While a save is loading, Items placed in the scene remove themselves. Only those with loaded
    /// set stay and register.
    /// </summary>
    private void Start()
    {
        // --- destroy this if it is loaded ---
        if (!loaded && GameManager.control != null && GameManager.control.loading)
        {
            Debug.Log(loaded + " " + GameManager.control + " " + GameManager.control.loading);

            Destroy(gameObject);
            return;
        }

        // --- destroy this if it is loaded ---

        // --- add this object to gamemanager list ---
        GameManager.control.items.Add(this);
        // --- add this object to gamemanager list ---

        // --- sets the sprite ---
        GetComponent<SpriteRenderer>().sprite = sprites[0];
        // --- sets the sprite ---
    }

    /// <summary>
    /// The same data instance is appended on every call. Save clears the list beforehand, so each
    /// Item appears once.
    /// </summary>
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
        data.itemName = itemName;

        data.disabled = disabled;
        data.destroyOnPickup = destroyOnPickup;

        GameManager.control.saveData.items.Add(data);
    }
}
