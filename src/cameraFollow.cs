/*
 * Eases the camera each LateUpdate towards a point cameraOffset units ahead of the player on x,
 * using SmoothDamp with the stored velocity. The smoothed y is discarded and the camera's y is set
 * to 0. The position at the start of a new game is recorded and restored on reset.
 */
using UnityEngine;

public class cameraFollow : MonoBehaviour
{
    public Transform player;

    private Vector3 InitCameraPosition;

    public float xMargin = 1f;
    public float yMargin = 1f;
    public float smoothTime = 0.3f;

    /// <summary>
    /// SmoothDamp reads and updates this value, so it must persist between frames for the easing to
    /// stay smooth.
    /// </summary>
    public Vector2 velocity = Vector2.zero;

    public float cameraOffset = 2f;

    private void Awake()
    {
        ButtonOnClick.OnPlayNewGame += Init;
        ButtonOnClick.OnReset += OnReset;
    }

    void Init()
    {        
        InitCameraPosition = transform.position;
    }

    void OnReset()
    {
        transform.position = InitCameraPosition; 
    }

    bool CheckXMargin()
    {
        return Mathf.Abs(transform.position.x - player.position.x) > xMargin;
    }

    bool CheckYMargin()
    {
        return Mathf.Abs(transform.position.y - player.position.y) > yMargin;
    }

    void LateUpdate()
    {
        TrackPlayer();
    }

    void TrackPlayer()
    {
        Vector2 targetPos;
        Vector2 target = new Vector2(transform.position.x, transform.position.y);
        Vector2 newPosition = new Vector2(player.position.x + cameraOffset, player.position.y);
            
        targetPos = Vector2.SmoothDamp(target, newPosition, ref velocity, smoothTime, Mathf.Infinity, Time.deltaTime);

        transform.position = new Vector3(targetPos.x, 0, transform.position.z);

        
    }
}
