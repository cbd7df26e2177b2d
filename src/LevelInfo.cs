/*
 * Holds one level's setup, spawn points, ordered checkpoints, time limit and completion flag, plus
 * each AI car's spawn data.
 */
using UnityEngine;

public class LevelInfo : MonoBehaviour
{
    public Transform _playerSpawnPosition;

    public AISpawnInfo[] _aiVehicles;

    public Checkpoint[] _checkpoints;

    public float _levelTimeInSeconds;

    [HideInInspector]
    public bool _isCompleted;
}

[System.Serializable]
public struct AISpawnInfo
{
    public GameObject AiVehicleToSpawn;

    public Transform spawnPosition;

    /// <summary>
    /// Applied as maxspeed only when above zero.
    /// </summary>
    public float AiVehicleSpeed;
}
