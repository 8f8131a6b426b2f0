using UnityEngine;

public class Player2D : MonoBehaviour
{
    private bool dead;

    void Start()
    {
        // --- hands the player to the game manager ---
        GameManager.control.player = gameObject;

        // --- stands where the saved game left the player ---
        if (GameManager.control.loading)
        {
            transform.position = GameManager.control.playerPos;
        }

        // --- keeps the player data of the level's start, for restarting the level ---
        GameManager.control.SavePlayerData();
    }

    public void Damage(int damageAmount)
    {
        GameManager.control.playerData.health -= damageAmount;

        // --- dies once when there is no health left ---
        if (GameManager.control.playerData.health <= 0 && !dead)
        {
            dead = true;
            GameManager.control.StartCoroutine(GameManager.control.Die());
        }
    }
}
