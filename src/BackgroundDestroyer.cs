/*
 * Destroys its GameObject once its x position plus offset reaches the camera's left edge, checked
 * each frame. The camera width is worked out from the orthographic size and aspect on Start and
 * again on reset; e.g. size 5 at 16:9 gives a width of about 17.8.
 */
using UnityEngine;

public class BackgroundDestroyer : MonoBehaviour
{
    Camera cam;
    float camWidth;

    public float offset = 10f;
    void Awake()
    {
        cam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();

        ButtonOnClick.OnReset += OnReset;
        
    }

    void Start()
    {
        OnLoad();
    }

    void OnLoad()
    {
        float camHeight = 2f * cam.orthographicSize;
        camWidth = camHeight * cam.aspect;
    }

    void OnReset()
    {
        OnLoad();
    }

    void OnDestroy()
    {
        ButtonOnClick.OnReset -= OnReset;
    }

    // Update is called once per frame
    void Update()
    {
        float camLeftEdge = cam.transform.position.x - camWidth / 2;
        if(gameObject.transform.position.x + offset <= camLeftEdge)
        {
            Destroy(gameObject);
        }
    }
}
