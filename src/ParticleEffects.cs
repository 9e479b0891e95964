/*
 * Maps an effect kind, and for coin and wall effects a colour, to one of the particle systems
 * assigned in the inspector. GetParticleSystem returns a single system. GetParticleSystemArray
 * returns the whole drift array, but only for DRIFT. Any combination that is not matched gives
 * null.
 */
using UnityEngine;

public class ParticleEffects : MonoBehaviour
{
	public enum color
	{
		COIN_YELLOW,
		COIN_BLUE,
		COIN_RED,
		DIAMOND,
		/// <summary>
		/// The explicit 4 is the same value the enum would assign by itself, so the colours run
		/// from 0 to 5.
		/// </summary>
		WALL_RED = 4,
		WALL_BLUE
	}

	public enum effect
	{
		WALL_COLLISION,
		COIN_PICKUP,
		ITEM_PICKUP,
		MAGNET_PICKUP,
		DRIFT,
		RESURRECTION,
		JUMP_DUST,
		WATER_SPLASH,
		STAR,
		SWIM,
		DIVING,
		JUMP_FROM_WATER,
		FALL_INTO_WATER,
		CHANGE_LANE_WATER_LEFT,
		CHANGE_LANE_WATER_RIGHT,
		ELECTRIFY,
		BREATHE,
		WATER_DROPS,
		WARMUP_DRIFT
	}

	public ParticleSystem[] coinPickUp;

	public ParticleSystem itemPickUp;

	public ParticleSystem magnetPickUp;

	public ParticleSystem[] drift;

	public ParticleSystem warmupDrift;

	public ParticleSystem resurrection;

	public ParticleSystem jumpDust;

	public ParticleSystem waterSplash;

	public ParticleSystem[] wallCollision;

	public ParticleSystem star;

	public ParticleSystem swim;

	public ParticleSystem diving;

	public ParticleSystem jumpFromWater;

	public ParticleSystem fallIntoWater;

	public ParticleSystem[] changeLaneWater;

	public ParticleSystem electrify;

	public ParticleSystem breathe;

	public ParticleSystem waterDrops;

	/// <summary>
	/// The colour defaults to WALL_BLUE, so a wall collision with no colour gets wallCollision[0].
	/// A coin pickup with no colour matches no coin case, breaks out and returns null.
	/// wallCollision and changeLaneWater need at least two entries, and coinPickUp needs four.
	/// </summary>
	public ParticleSystem GetParticleSystem(effect effectType, color _color = color.WALL_BLUE)
	{
		switch (effectType)
		{
		case effect.WALL_COLLISION:
			switch (_color)
			{
			case color.WALL_RED:
				return wallCollision[1];
			case color.WALL_BLUE:
				return wallCollision[0];
			}
			break;
		case effect.COIN_PICKUP:
			switch (_color)
			{
			case color.COIN_YELLOW:
				return coinPickUp[0];
			case color.COIN_BLUE:
				return coinPickUp[1];
			case color.COIN_RED:
				return coinPickUp[2];
			case color.DIAMOND:
				return coinPickUp[3];
			}
			break;
		case effect.ITEM_PICKUP:
			return itemPickUp;
		case effect.MAGNET_PICKUP:
			return magnetPickUp;
		// Only the first drift system comes back here; GetParticleSystemArray returns all of them.
		case effect.DRIFT:
			return drift[0];
		case effect.RESURRECTION:
			return resurrection;
		case effect.JUMP_DUST:
			return jumpDust;
		case effect.WATER_SPLASH:
			return waterSplash;
		case effect.STAR:
			return star;
		case effect.SWIM:
			return swim;
		case effect.DIVING:
			return diving;
		case effect.JUMP_FROM_WATER:
			return jumpFromWater;
		case effect.FALL_INTO_WATER:
			return fallIntoWater;
		case effect.CHANGE_LANE_WATER_LEFT:
			return changeLaneWater[0];
		case effect.CHANGE_LANE_WATER_RIGHT:
			return changeLaneWater[1];
		case effect.ELECTRIFY:
			return electrify;
		case effect.BREATHE:
			return breathe;
		case effect.WATER_DROPS:
			return waterDrops;
		case effect.WARMUP_DRIFT:
			return warmupDrift;
		}
		return null;
	}

	public ParticleSystem[] GetParticleSystemArray(effect effectType)
	{
		if (effectType != effect.DRIFT)
		{
			return null;
		}
		return drift;
	}
}
