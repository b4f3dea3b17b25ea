/*
 * Moves a background layer by a fraction of each frame's camera movement and wraps it forward when
 * it leaves the view. A target x collects camera steps times parallaxScale, and SmoothDamp eases
 * the layer towards it; e.g. a camera step of +10 with a scale of -0.3 moves the target by -3.
 * Once the layer's right edge passes the camera's left edge, the layer is placed one width to the
 * right of nextBg. Reset returns the camera and the layer to their Awake positions and measures
 * again.
 */
using UnityEngine;

public class parallaxScroll : MonoBehaviour
{
    Vector3 cameraPreviousPosition;

    float bgWidth;
    float nextBgPos;

    float bgRightEdge;

    Camera cam;
    float camWidth;

    float camLeftEdge;

    public GameObject nextBg;

    Vector3 CamInitPosition;
    Vector3 ThisInitPosition;

    public float smoothTime = .1f;
    private Vector3 velocity = Vector2.zero;
    public float parallaxScale = -.3f;
    // Where the layer is heading; SmoothDamp eases towards it, and it keeps every frame's step.
    float targetX;

    void Awake()
    {
        cam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();

        CamInitPosition = cam.transform.position;
        ThisInitPosition = transform.position;

        ButtonOnClick.OnReset += OnReset;
    }

    void Start()
    {
        OnLoad();
    }

    void OnLoad()
    {
        cameraPreviousPosition = cam.transform.position;
        targetX = transform.position.x;

        // Width in world units: rect width times the x scale.
        bgWidth = gameObject.GetComponent<RectTransform>().rect.width * gameObject.transform.localScale.x;

        float camHeight = 2f * cam.orthographicSize;
        camWidth = camHeight * cam.aspect;
    }

    void OnReset()
    {
        cam.transform.position = CamInitPosition;
        transform.position = ThisInitPosition;

        OnLoad();
    }

    void LateUpdate()
    {
        float parallaxMove = (cam.transform.position.x - cameraPreviousPosition.x) * parallaxScale;
        targetX += parallaxMove;

        Vector3 target = new Vector3(
            targetX, 
            transform.position.y,
            transform.position.z);

        transform.position = Vector3.SmoothDamp(
            transform.position, target, ref velocity, smoothTime, Mathf.Infinity, Time.deltaTime);

        // Stored after use, so the next frame sees only that frame's camera step.
        cameraPreviousPosition = cam.transform.position;

        bgRightEdge = transform.position.x + (bgWidth / 2);

        camLeftEdge = cam.transform.position.x - (camWidth / 2);

        if (bgRightEdge <= camLeftEdge)
        {
            float newPositionX = nextBg.transform.position.x + bgWidth;
            // The target shifts by the same jump, so smoothing does not pull the layer back.
            targetX += newPositionX - transform.position.x;
            transform.position = new Vector3(newPositionX, transform.position.y, 0);                
        }
    }
}
