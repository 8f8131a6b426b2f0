/*
 * Moves each layer sideways by the camera's x movement since the last frame, scaled by the layer's
 * negated z, and eases it there with Lerp. For example, at z = -2 the scale is 2, so a camera step
 * of +1 gives a target 2 units left. A positive z gives a negative scale, so that layer moves with
 * the camera instead.
 */
using UnityEngine;

public class Parallaxing : MonoBehaviour
{
    
    public Transform[] layers;
    private float[] scales;
    public float smoothing = 1f;

    private Transform cam;
    private Vector3 previousCamPos;

    /// <summary>
    /// The camera is cached here so Start can read its position.
    /// </summary>
    private void Awake() {
        cam = Camera.main.transform;
    }

    // Start is called before the first frame update
    void Start()
    {
        previousCamPos = cam.position;
        scales = new float[layers.Length];
        for (int i = 0; i < layers.Length; i++)
        {
            scales[i] = layers[i].position.z * -1;
        }
    }

    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < layers.Length; i++)
        {
            Vector3 targetPos;
            float parallax = (previousCamPos.x - cam.position.x) * scales[i];
            float backgroundTargetPosX = layers[i].position.x + parallax;
            targetPos = new Vector3(backgroundTargetPosX, layers[i].position.y, layers[i].position.z);
            // smoothing * Time.deltaTime sets the fraction of the gap closed each frame.
            layers[i].position = Vector3.Lerp(layers[i].position, targetPos, smoothing * Time.deltaTime);
        }
        // Storing this frame's position makes the next frame's parallax use only new movement.
        previousCamPos = cam.position;
    }
}
