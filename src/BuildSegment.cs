/*
 * Fills a segment with one randomly chosen ground prefab and one background prefab, each raised
 * above the segment by its Y offset. Both are parented to the segment so they move and are
 * destroyed with it. Random.Range on ints excludes its maximum, so every array entry can be
 * chosen.
 */
using UnityEngine;

public class BuildSegment : MonoBehaviour
{
    public GameObject[] groundModule;
    public GameObject[] backgroundModule;

    public float groundPositionY = 3.3f;
    public float foreGroundPositionY = 3.3f;

    public void Build()
    {
        int randomIndex = Random.Range(0, (groundModule.Length));
        GameObject ground = Instantiate(groundModule[randomIndex], new Vector3(transform.position.x, transform.position.y + groundPositionY, transform.position.z), Quaternion.identity);
        ground.transform.parent = gameObject.transform;

        int randomIndex2 = Random.Range(0, (backgroundModule.Length));
        GameObject background = Instantiate(backgroundModule[randomIndex2], new Vector3(transform.position.x, transform.position.y + foreGroundPositionY, transform.position.z), Quaternion.identity);
        background.transform.parent = gameObject.transform;

    }
}
