/*
 * Starts the GUI fade into the named level when a Player-tagged collider enters this trigger, or
 * when GoToLevel is called directly.
 */
using UnityEngine;

public class NextLevel : MonoBehaviour
{
    public string level;
    public float fadeTime;
    public float fadeSmoothing;
    public Color fade = Color.black;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            GoToLevel();
        }
    }

    public void GoToLevel()
    {
        StartCoroutine(GameManager.gui.FadeTo(fadeTime, fadeSmoothing, fade, level));
    }
}
