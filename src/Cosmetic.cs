/*
 * Holds the data for one shop cosmetic (its type, localization term, sprite, price, resource path,
 * ownership and gift flags, and linked character) and turns it into a localized display name or a
 * spawned scene object.
 */
using UnityEngine;
using System;

[Serializable]
public class Cosmetic
{
	public ShopManager.cosmetic type;
	public string titleTerm;
	public Sprite sprite;
	public Price price;
	public string resourceName;
	public bool giftFb;
	public bool owned;
	/// <summary>
	/// The NONE default is replaced by the constructor and only remains when an instance is created
	/// without it, such as through serialization.
	/// </summary>
	public PlayerController.character associatedChar = PlayerController.character.NONE;

	public Cosmetic(PlayerController.character character, ShopManager.cosmetic _type, string _title, Price _price, Sprite spr, string _resourceName, bool _owned = false, bool _giftFb = false)
	{
		associatedChar = character;
		type = _type;
		titleTerm = _title;
		sprite = spr;
		price = _price;
		resourceName = _resourceName;
		owned = _owned;
		giftFb = _giftFb;
	}

	public string GetName()
	{
        return I2.Loc.ScriptLocalization.Get(titleTerm);
	}

	public GameObject InstantiateCosmetic()
	{
        // A null or empty resource path falls back to a fixed placeholder prefab, so a scene
        // object is still created.
        if (resourceName != null && !resourceName.Equals(string.Empty))
        {
            return (GameObject)GameObject.Instantiate(Resources.Load(resourceName));
        }
        else
        {
            return (GameObject)GameObject.Instantiate(Resources.Load("Characters/NotAvalaible"));
        }
	}
}
