/*
 * On Start, registers itself as GameManager.control.objectLoader and, when a save is being loaded
 * outside endless mode, runs a coroutine that writes saved state back onto its own children. Each
 * saved entry finds its child by sibling index. Doors get their open, locked, disabled, special
 * and boss flags. Pre-placed objects get their position and rotation. Blast doors get their open
 * state. After the frame ends, the coroutine hands off to environmentLoader.LoadScene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class ObjectLoader : MonoBehaviour
{

    // Start is called before the first frame update
    void Start()
    {
        GameManager.control.objectLoader = this;
        Debug.Log(GameManager.control.loading + " on " + gameObject.name);
        if (GameManager.control.loading && !GameManager.control.endlessMode)
        {
            StartCoroutine(LoadScene());
        }
    }

    public IEnumerator LoadScene()
    {
        for (int i = 0; i < GameManager.control.saveData.doors.Count; i++)
        {
            DoorData door = GameManager.control.saveData.doors[i];
            // door.index is used as a child index under this object, so the child order must match
            // the one that was saved; an index past the child count throws.
            var currentDoor = transform.GetChild(door.index).gameObject;

            // Sets open state
            currentDoor.GetComponent<Door>().open = door.open;
            // An open door has its dark overlay hidden, every Collider2D on it disabled, and its
            // sprite moved to the Background layer and swapped to the third entry of sprites.
            if (currentDoor.GetComponent<Door>().open)
            {
                currentDoor.GetComponent<Door>().dark.SetActive(false);
                for (int o = 0; o < currentDoor.GetComponents<Collider2D>().Length; o++)
                {
                    currentDoor.GetComponents<Collider2D>()[o].enabled = false;
                }
                currentDoor.GetComponent<SpriteRenderer>().sortingLayerName = "Background";
                currentDoor.GetComponent<SpriteRenderer>().sprite = currentDoor.GetComponent<Door>().sprites[2];
            }

            // Sets locked state
            currentDoor.GetComponent<Door>().locked = door.locked;

            // Sets disabled state
            currentDoor.GetComponent<Door>().disabled = door.disabled;

            // Sets special state
            currentDoor.GetComponent<Door>().special = door.special;

            // Sets boss state
            currentDoor.GetComponent<Door>().requireDeadBoss = door.requireDeadBoss;
        }

        Debug.Log("Loaded Doors");

        // Find and position all items in the correct position
        for (int i = 0; i < GameManager.control.saveData.objects.Count; i++)
        {
            ObjectData ob = GameManager.control.saveData.objects[i];
            // Entries flagged as instantiated are skipped, since ObjectPos.Save files those
            // objects in instantiatedObjects rather than under a fixed child.
            if (ob.instantiated)
                continue;
            var current = transform.GetChild(ob.index).gameObject;
            current.transform.position = new Vector3(ob.posX, ob.posY, ob.posZ);
            // Rotation is rebuilt from the raw x, y, z, w components that ObjectPos.Save stored.
            current.transform.rotation = new Quaternion(ob.rotX, ob.rotY, ob.rotZ, ob.rotW);
        }

        Debug.Log("Loaded Other Objects");

        for (int i = 0; i < GameManager.control.saveData.blastDoors.Count; i++)
        {
            BlastDoorData b = GameManager.control.saveData.blastDoors[i];
            var current = transform.GetChild(b.index).gameObject;

            // Sets open state
            current.GetComponent<BlastDoor>().open = b.open;
            if (current.GetComponent<BlastDoor>().open)
            {
                var size = current.GetComponent<SpriteRenderer>().size;
                // Inside this branch open is true, so the ternary yields extendedLength and only
                // the sprite's height changes.
                size.y = !current.GetComponent<BlastDoor>().open ? current.GetComponent<BlastDoor>().retractedLength : current.GetComponent<BlastDoor>().extendedLength;
                current.GetComponent<SpriteRenderer>().size = size;
            }
        }

        Debug.Log("Loaded Blast Doors");

        // Wait until end of frame before finishing
        yield return new WaitForEndOfFrame();

        // The environment loader starts only after doors, objects and blast doors are restored.
        StartCoroutine(GameManager.control.environmentLoader.LoadScene());
    }
}
