/*
 * Each frame, checks the distance to the player against a limit. The limit is either distance or,
 * when useCameraSize is set, twice the camera's orthographic size plus 2 (size 5 gives 12). Out of
 * range, the object is destroyed in endless mode; otherwise its sprite is hidden and its
 * Rigidbody2D made kinematic. Back in range, both are restored.
 */
using UnityEngine;

public class Optimiser : MonoBehaviour
{

    /// <summary>
    /// Keeps the hide and restore steps from repeating on every frame.
    /// </summary>
    private bool disabled = false;

    public float distance = 20f;
    public bool useCameraSize = true;
    // Update is called once per frame
    void Update()
    {
        if ((Vector3.Distance(transform.position, GameManager.control.player.transform.position) > distance && !useCameraSize) ||
                (useCameraSize && Vector3.Distance(transform.position, GameManager.control.player.transform.position) > Camera.main.orthographicSize * 2 + 2))
        {
            if (GameManager.control.endlessMode)
                Destroy(gameObject);
            else if (!disabled)
            {
                GetComponent<SpriteRenderer>().enabled = false;
                GetComponent<Rigidbody2D>().isKinematic = true;
                disabled = true;
            }
        }
        else
        {
            if (disabled)
            {
                GetComponent<SpriteRenderer>().enabled = true;
                GetComponent<Rigidbody2D>().isKinematic = false;
                disabled = false;
            }
        }
    }
}
