/*
 * ScriptableObject asset holding tuning values. These cover the global speed gain per score and a
 * speed cap, min/max speed ranges for slow, medium and fast cakes, power-up hit, stack, duration
 * and speed settings, and the list of difficulty levels.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameData : ScriptableObject
{
    [Header("Global Settings")]
    public float GlobalAddSpeedPerScore;
       
    public float GlobalMaxCakeSpeed;
    
    [Header("Cake Settings")]
    public float cakeSlowSpeedMin, cakeSlowSpeedMax;

	public float cakeMediumSpeedMin, cakeMediumSpeedMax;

	public float cakeFastSpeedMin, cakeFastSpeedMax;

    [Header("PowerUp Settings")]

    public int invincibilityHits = 1;
    public int superJumpStartStacksNumber = 1;
    public int superJumpStacksNumber = 1;

    public float invincibilityDuration;
    public float invincibilitySpeedMin, invincibilitySpeedMax;

    public float superJumpSpeedMin, superJumpSpeedMax;

    [SerializeField]
    public List<Difficulty> difficultiesList = new List<Difficulty>();
}
