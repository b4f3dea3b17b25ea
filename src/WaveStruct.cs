/*
 * Serializable data record pairing a start beat with an array of enemy integers.
 */
using UnityEngine;

[System.Serializable]
public struct WaveStruct
{
    public int startBeat;
    public int[] enemies;
}
