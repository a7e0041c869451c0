/*
 * Serializable settings for one difficulty level: cake sequences and indices, cake spawn timing,
 * power-up spawn chance, the next-level threshold and a helmet-versus-rocket ratio.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Difficulty
{
    public int difficultyLevel = 1;

    public List<CakeSequence> cakeSequence = new List<CakeSequence>();
    public List<int> cakes = new List<int>();

    public float spawnTimerCake = 0.0f;
    public float spawnChancePowerUps = 0.0f;

    public float nextDifficulty; // next difficulty at coins
    
    public float HelmetVsRocketRatio = 50;
}

[System.Serializable]
public class CakeSequence
{
    /// <summary>
    /// Each sequence entry pairs a duration with a cake direction, which defaults to undefined.
    /// </summary>
    [SerializeField]
    public int duration = 0;
    [SerializeField]
    public CakePiece.Direction direction = CakePiece.Direction.undefined;
}
