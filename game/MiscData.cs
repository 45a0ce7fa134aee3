/*
 * Shared enums for enemy tiers, terrain shader level, water quality, color channels and potions,
 * plus a serializable dialogue line.
 */
using UnityEngine;

[System.Serializable]
public enum EnemyType{SMALL, BIG, BOSS, FINAL_BOSS};
public enum TerrainShaderLod {POM, PM, SIMPLE, CLASSIC};
public enum WaterQuality {High = 2, Medium = 1, Low = 0};
public enum ColorChannels {R, G, B, A};
[System.Serializable]
public enum PotionType{HEALTH, MANA}

[System.Serializable]
public struct SpeakLine{
	public bool isHero; 
	public string text; 
}
