using UnityEngine;

public class Noise : MonoBehaviour
{
    // --- Noise ---
    private Vector3 shakeOffset; // offset 1 -> Used for camera shake
    private Vector3 shake; // offset 2 -> When this is subtracted from the last frames one, it shows the difference in noise to calculate the shake amount
    private Vector3 lastShake; // offset 3 -> Retrieved this frame, and set as the last frame next frame
    // --- Noise ---

    public Vector3 positionShakeAmount; // how much the object will physically move on screen during the shake
    public Vector3 rotationShakeAmount;
    void Start()
    {
        // Each axis reads its own noise row, so the axes do not move in step. The int overload
        // gives whole numbers from -100 to 99.
        shakeOffset.x = Random.Range(-100, 100);
        shakeOffset.y = Random.Range(-100, 100);
        shakeOffset.z = Random.Range(-100, 100);
    }

    void Update()
    {
        // PerlinNoise gives roughly 0 to 1, so the target offset is up to 0.5 times screenShake.
        // Subtracting the offset already applied leaves only this frame's change. A target of 0.3
        // with 0.2 already applied gives 0.1.
        shake.x = Mathf.PerlinNoise(Time.time * 5, shakeOffset.x) / 2 * GameManager.control.screenShake - lastShake.x;
        shake.y = Mathf.PerlinNoise(Time.time * 5, shakeOffset.y) / 2 * GameManager.control.screenShake - lastShake.y;
        shake.z = Mathf.PerlinNoise(Time.time * 5, shakeOffset.z) / 2 * GameManager.control.screenShake - lastShake.z;

        Vector3 theShake = new Vector3(shake.x * positionShakeAmount.x, shake.y * positionShakeAmount.y, shake.z * positionShakeAmount.z);

        transform.position += theShake;
        transform.rotation *= Quaternion.Euler(shake.x * rotationShakeAmount.x, shake.y * rotationShakeAmount.y, shake.z * rotationShakeAmount.z);

        // lastShake is the total offset applied so far. When screenShake reaches 0, the next frame
        // subtracts all of it and returns the object to its place.
        lastShake += shake;
    }
}
