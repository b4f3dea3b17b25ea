/*
 * Extends the ground: when a segment tagged groundSegment enters this trigger, it fills that
 * segment with modules and spawns the next segment at the position of the segment's first child.
 * On reset every tagged segment is destroyed and one reference segment is created.
 */
using UnityEngine;

public class BackgroundSpawner : MonoBehaviour
{
    [SerializeField] private GameObject referenceBgSegment;

    public GameObject groundSegment;
    void Awake()
    {
        ButtonOnClick.OnReset += OnReset;
    }

    void OnReset()
    {
        GameObject[] gos = GameObject.FindGameObjectsWithTag("groundSegment");

        foreach (GameObject go in gos)
            Destroy(go);

        Instantiate(referenceBgSegment);
    }

    void OnTriggerEnter2D(Collider2D target)
    {
        if (target.CompareTag("groundSegment"))
        {
            target.gameObject.GetComponent<BuildSegment>().Build();
            Vector3 targetPosition = target.transform.GetChild(0).transform.position;

            Instantiate(groundSegment, targetPosition, Quaternion.identity);
        }
    }
}
