using System.Collections;
using UnityEngine;

public class DeadBoss : MonoBehaviour
{
    /// <param name="exploded">whether an explosion blew the remains apart - then they go at once</param>
    public IEnumerator Die(bool exploded)
    {
        if (!exploded) yield return new WaitForSeconds(1.0f);

        Destroy(gameObject);
    }
}
