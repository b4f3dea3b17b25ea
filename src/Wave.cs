/*
 * Instantiates one wave's enemies at construction, one per beat starting at startBeat, then hands
 * them out in order through HasNext and Next, which walk the list once with no rewind.
 */
using UnityEngine;

public class Wave
{
    /// <summary>
    /// Shared marker compared by reference; a slot holding it stays empty but still takes up a
    /// beat.
    /// </summary>
    public static readonly GameObject EMPTY_ENEMY = new GameObject();

    public int startingBeat;
    private GameObject[] enemies;
    private int wavePause;

    private int index;

    public Wave (int startBeat, GameObject[] enemyList, int wavePause)
    {
        this.startingBeat = startBeat;
        this.wavePause = wavePause;
        this.enemies = new GameObject[enemyList.Length];

        // Set postions of the enemies
        Vector3 offset = new Vector3(startingBeat * GameManager.instance.distance, 0.0f, 0.0f);


        GameObject tile = UIManager.instance.glowTile;
        // Example: start beat 8 and spacing 2 put the glow tile at x 14 and the enemy slots at 16,
        // 18 and 20, with the offsets added to the prefabs' own positions.
        Vector3 newTilePos = new Vector3(offset.x - (GameManager.instance.distance), tile.transform.position.y, tile.transform.position.z);
        GameObject.Instantiate(tile, newTilePos, Quaternion.identity);

        for (int i = 0; i < enemyList.Length; ++i )
        {
            
            if (enemyList[i] == Wave.EMPTY_ENEMY)
            {
                enemies[i] = Wave.EMPTY_ENEMY;
            }
            else
            {
                enemies[i] = GameObject.Instantiate(enemyList[i]);
                enemies[i].transform.position += offset;
            }
            
            offset += new Vector3(GameManager.instance.distance, 0.0f, 0.0f);
            
        }
    }

    public bool HasNext()
    {
        return index < enemies.Length;
    }

    public GameObject Next()
    {
        return enemies[index++];
    }

    public GameObject[] GetEnemies()
    {
        return enemies;
    }

    public int GetWavePause()
    {
        return wavePause;
    }
}
