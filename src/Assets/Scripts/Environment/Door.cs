using System.Collections.Generic;
using UnityEngine;

public class Door : MonoBehaviour
{
    public bool open; // whether the door is open
    public bool locked; // whether the door needs a key
    public bool special; // whether the door needs a special / boss key
    public bool requireDeadBoss; // whether the door stays shut while a boss lives
    public bool disabled; // whether the door stays shut
    public GameObject dark; // the darkness behind the closed door
    public List<Sprite> sprites; // index 2 is the open door

    private DoorData data = new DoorData();

    void Start()
    {
        GameManager.control.doors.Add(this);
    }

    public void Save()
    {
        data.index = transform.GetSiblingIndex();
        data.open = open;
        data.locked = locked;
        data.disabled = disabled;
        data.special = special;
        data.requireDeadBoss = requireDeadBoss;

        GameManager.control.saveData.doors.Add(data);
    }

    /// <param name="player">whether the player opens it - only the player can unlock a door</param>
    public void Open(bool player)
    {
        if (open || disabled) return;
        if (requireDeadBoss && GameManager.control.bosses.Exists(boss => boss != null)) return;

        // --- a locked door takes one of the player's keys ---
        if (locked)
        {
            if (!player) return;

            if (special && GameManager.control.playerData.specialKeys > 0) GameManager.control.playerData.specialKeys--;
            else if (!special && GameManager.control.playerData.keys > 0) GameManager.control.playerData.keys--;
            else return;

            locked = false;
        }
        // --- a locked door takes one of the player's keys ---

        open = true;
        dark.SetActive(false);
        foreach (Collider2D c in GetComponents<Collider2D>())
        {
            c.enabled = false;
        }
        GetComponent<SpriteRenderer>().sortingLayerName = "Background";
        GetComponent<SpriteRenderer>().sprite = sprites[2];
    }
}
