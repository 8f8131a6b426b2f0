using UnityEngine;

public class BlastDoor : MonoBehaviour
{
    public bool open; // whether the door is open
    public float retractedLength; // the length of the retracted door
    public float extendedLength; // the length of the extended door

    private BlastDoorData data = new BlastDoorData();

    void Start()
    {
        GameManager.control.blastDoors.Add(this);
    }

    public void Save()
    {
        data.index = transform.GetSiblingIndex();
        data.open = open;

        GameManager.control.saveData.blastDoors.Add(data);
    }
}
