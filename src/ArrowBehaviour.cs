using UnityEngine;

public class ArrowBehaviour : MonoBehaviour
{
    [SerializeField]
    private float AnimationSpeed = 150.0f;
    [SerializeField]
    private float MovingDistance = 50.0f;
    private int MovingDirection;
    private float DistanceMoved;

    void Start()
    {
        this.MovingDirection = 1;
        this.DistanceMoved = 0.0f;
    }

    void Update ()
    {
        // Speed uses the unscaled frame time, so the arrow keeps the same pace whatever the frame
        // rate and still moves while the tutorial has time paused.
        float distanceMoved = this.AnimationSpeed * Time.unscaledDeltaTime * this.MovingDirection;

        this.transform.localPosition += new Vector3(0.0f, distanceMoved);
        this.DistanceMoved += distanceMoved;

        // The arrow bobs back and forth, turning once it has moved MovingDistance in one
        // direction.
        if (Mathf.Abs(this.DistanceMoved) >= this.MovingDistance)
        {
            this.DistanceMoved = 0.0f;
            this.MovingDirection *= -1;
        }
    }
}
