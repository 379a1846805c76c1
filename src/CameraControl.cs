/*
 * Keeps a top-down orthographic camera over the player. It eases both position and zoom every
 * physics step, and the mouse wheel scales the zoom within 5 to 50.
 */
using UnityEngine;

public class CameraControl : MonoBehaviour
{
    Transform player;
    private float zoom = 10f;
    private float zoomSpeed = 0.5f;

    // Use this for initialization
    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player").transform;
        transform.position = player.position + Vector3.up * zoom;
    }

    void FixedUpdate()
    {
        // A wheel value of 0.1 multiplies zoom by 0.95, so scrolling forward zooms in.
        zoom *= (-Input.GetAxis("Mouse ScrollWheel") * zoomSpeed + 1f);
        zoom = Mathf.Clamp(zoom, 5, 50);

        camera.orthographicSize = Mathf.Lerp(camera.orthographicSize, zoom, 0.1f);

        if (player)
        {
            Vector3 targetPosition;
            targetPosition = new Vector3(player.position.x, transform.position.y, player.position.z);
            transform.position = Vector3.Lerp(transform.position, targetPosition, 0.1f);
        }
    }
}
