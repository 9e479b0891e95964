/*
 * A physics prize object caches its components and start position, can snap back to that position,
 * and rolls random rewards from tuning values on the GameManager singleton. Init must run before
 * Reset, because Reset uses the cached Rigidbody and initPos. CalculatePrizeReward sets amount for
 * coin, diamond and cosmetic prizes. CalculateSubType acts only on presents: it either draws an
 * unowned cosmetic from the shop list or picks a power-up kind along with subTypeAmount.
 */
using UnityEngine;

public class HookPrize : MonoBehaviour {

	public enum prizeType
	{
		NONE,
		COSMETIC,
		PRESENT,
		COIN,
		DIAMOND
	}

	public enum prizeSubType
	{
		NONE,
		BOOST,
		SUPERBOOST,
		DOUBLE_COINS,
		BOMB,
		REVIVE,
		COSMETIC
	}

	public prizeType type;

	//Cached vars
	[HideInInspector]
	public GameObject go;
	[HideInInspector]
	public Transform mTransform;
	[HideInInspector]
	public Rigidbody rigid;

	//Prize vars
	[HideInInspector]
	public int amount;

	//Present exclusive
	[HideInInspector]
	public prizeSubType subType;
	[HideInInspector]
	public int subTypeAmount;
	[HideInInspector]
	public Cosmetic cosmeticPrize;

	//Private vars
	Vector3 initPos;

	public void Init()
	{
		go = gameObject;
		mTransform = transform;
		rigid = GetComponent<Rigidbody>();
		initPos = transform.localPosition;
	}

	public void Reset()
	{
		// Gravity stays off while the velocity is cleared and the position is restored, and is
		// then turned back on.
		rigid.useGravity = false;
		rigid.velocity = Vector3.zero;
		transform.localPosition = initPos;
		rigid.useGravity = true;
	}

	public void CalculatePrizeReward()
	{
		int calculatedAmount = 0;
		float actualProbability = 0f;

		// PRESENT and NONE match no case, so their amount stays 0.
		switch (type) 
		{
			case prizeType.COIN:
				actualProbability = Random.value;
				// coinGoodGroup works as the chance of the good range. For example, 0.3 sends
				// about 30% of rolls to coinGoodGroupProc.
				if(actualProbability < GameManager.SharedInstance().coinGoodGroup)
				{
					// Random.Range with float bounds returns a float, and the cast truncates it.
					calculatedAmount = (int)Random.Range(GameManager.SharedInstance().coinGoodGroupProc.x,GameManager.SharedInstance().coinGoodGroupProc.y);									
				}
				else
				{
					calculatedAmount = (int)Random.Range(GameManager.SharedInstance().coinBadGroupProc.x,GameManager.SharedInstance().coinBadGroupProc.y);
				}
				break;
			case prizeType.DIAMOND:
				actualProbability = Random.value;
				if(actualProbability < GameManager.SharedInstance().diamondGoodGroup)
				{
					calculatedAmount = (int)Random.Range(GameManager.SharedInstance().diamondGoodGroupProc.x,GameManager.SharedInstance().diamondGoodGroupProc.y);									
				}
				else
				{
					calculatedAmount = (int)Random.Range(GameManager.SharedInstance().diamondBadGroupProc.x,GameManager.SharedInstance().diamondBadGroupProc.y);
				}
				break;
			case prizeType.COSMETIC:
				calculatedAmount = 1;
				break;
		}

		// An amount of 1249 gives 12.49, which rounds to 12 and becomes 1200. An amount of 1250
		// gives 12.5, which RoundToInt also rounds to the even 12. Amounts below 50 become 0.
		if(type == prizeType.COIN)
		{
			//Make the amount multiple of 100
			float hundreds = (float)calculatedAmount/100;
			hundreds = Mathf.RoundToInt(hundreds);
			calculatedAmount = (int)(hundreds*100);
		}

		amount = calculatedAmount;
	}

	public void CalculateSubType()
	{
		if(type != prizeType.PRESENT)
		{
			return;
		}
		//Initialize cosmetic
		cosmeticPrize = null;
		subType = prizeSubType.NONE;

		//Calculate type based on probability
		float actualProbability = 0f;
		//Get actual probability
		actualProbability = Random.value;
		// presentGroupProc.x and .y split one roll into three bands. A roll exactly equal to x
		// goes to the bad range.
		if(actualProbability < GameManager.SharedInstance().presentGroupProc.x)
		{
			// Outfits owned since the list was made (loaded or bought) are dropped first.
			ShopManager.instance.cosmeticsNoPremiumNotOwned.RemoveAll(c => c.owned);
			if(GameManager.SharedInstance().cosmeticHookPrizesEver < GameManager.SharedInstance().hookManager.maxCosmeticPrizesEver && ShopManager.instance.cosmeticsNoPremiumNotOwned.Count > 0)
			{
				subType = prizeSubType.COSMETIC;
				int randomIndex = Random.Range(0,ShopManager.instance.cosmeticsNoPremiumNotOwned.Count);
				if(randomIndex < ShopManager.instance.cosmeticsNoPremiumNotOwned.Count)
				{
					cosmeticPrize = ShopManager.instance.cosmeticsNoPremiumNotOwned[randomIndex];
					// The chosen cosmetic is removed from the list, so later presents cannot offer
					// it again.
					ShopManager.instance.cosmeticsNoPremiumNotOwned.RemoveAt(randomIndex);
					subTypeAmount = 1;
				}
				else
				{
					//Backup plan if cosmetics list is empty
					subTypeAmount = (int)Random.Range(GameManager.SharedInstance().presentGoodGroupProc.x,GameManager.SharedInstance().presentGoodGroupProc.y);
				}
			}
			else
			{
				subTypeAmount = (int)Random.Range(GameManager.SharedInstance().presentGoodGroupProc.x,GameManager.SharedInstance().presentGoodGroupProc.y);
			}
		}
		else if(actualProbability > GameManager.SharedInstance().presentGroupProc.x && actualProbability < GameManager.SharedInstance().presentGroupProc.y)
		{
			subTypeAmount = (int)Random.Range(GameManager.SharedInstance().presentGoodGroupProc.x,GameManager.SharedInstance().presentGoodGroupProc.y);
		}
		else
		{
			subTypeAmount = (int)Random.Range(GameManager.SharedInstance().presentBadGroupProc.x,GameManager.SharedInstance().presentBadGroupProc.y);
		}

		// Every present that did not get a cosmetic receives a power-up kind. A fresh roll is
		// split into five bands of width 0.2, so a roll of 0.45 gives DOUBLE_COINS.
		if(actualProbability > GameManager.SharedInstance().presentGroupProc.x || (actualProbability <= GameManager.SharedInstance().presentGroupProc.x && subType != prizeSubType.COSMETIC))
		{
			actualProbability = Random.value;
			if(actualProbability <= 0.2f)
			{
				subType = prizeSubType.BOMB;
			}
			else if(actualProbability > 0.2f && actualProbability <= 0.4f)
			{
				subType = prizeSubType.BOOST;
			}
			else if(actualProbability > 0.4f && actualProbability <= 0.6f)
			{
				subType = prizeSubType.DOUBLE_COINS;
			}
			else if(actualProbability > 0.6f && actualProbability <= 0.8f)
			{
				subType = prizeSubType.REVIVE;
			}
			else 
			{
				subType = prizeSubType.SUPERBOOST;
			}
		}
	}

}
