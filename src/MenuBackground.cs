/*
 * Scrolls a menu background endlessly by moving this object left and recycling two canvas-sized
 * images. Both images are sized to the canvas and placed side by side in a queue. When the front
 * image has moved a full image width left of where it started, it jumps two widths forward and
 * goes to the back of the queue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuBackground : MonoBehaviour
{
    [SerializeField]
    private float MovingSpeed = 30f;

    [SerializeField]
    private GameObject Image1;
    [SerializeField]
    private GameObject Image2;
    [SerializeField]
    private Canvas MenuCanvas;

    Queue<GameObject> images;
    float width;

    private Vector3 GlobalStartingPosition;
    private float GlobalImageWidth;
    void Start()
    {
        float MenuCanvasHeight = MenuCanvas.transform.GetComponent<RectTransform>().rect.height;
        float MenuCanvasWidth = MenuCanvas.transform.GetComponent<RectTransform>().rect.width;

        Image1.GetComponent<RectTransform>().sizeDelta = new Vector2(MenuCanvasWidth, MenuCanvasHeight);
        Image2.GetComponent<RectTransform>().sizeDelta = new Vector2(MenuCanvasWidth, MenuCanvasHeight);

        images = new Queue<GameObject>();
        width = Image1.GetComponent<RectTransform>().sizeDelta.x;

        GlobalStartingPosition = Image1.transform.position;
        images.Enqueue(Image1);

        Image2.transform.localPosition = Image1.transform.localPosition + new Vector3(width, 0, 0);
        // Image width in world units, measured from the placed images, since the local width is in
        // canvas units.
        GlobalImageWidth = Image2.transform.position.x - GlobalStartingPosition.x;
        images.Enqueue(Image2);
    }

    // Update is called once per frame
    void Update()
    {
        transform.position -= new Vector3(MovingSpeed * Time.deltaTime, 0);

        if (images.Peek().transform.position.x <= GlobalStartingPosition.x - GlobalImageWidth)
        {
            GameObject background = images.Dequeue();

            // Two widths, e.g. from local 0 to 2160 when width is 1080, puts this image just past
            // the other one.
            background.transform.localPosition += new Vector3(width * 2, 0, 0);
            images.Enqueue(background);
        }
    }



}
