/*
 * Serializable record of one store product: its ID, description and formatted price text, matched
 * by exact string comparison in IsProductID.
 */
using UnityEngine;

[System.Serializable]
public class IABInventory
{
	public string ProductID;
	public string ProductDescription;
	public string FormattedPrices;

	public IABInventory(string InProductID, string InProductDescription, string InFormattedPrice)
	{
		ProductID = InProductID;
		ProductDescription = InProductDescription;
		FormattedPrices = InFormattedPrice;
	}

	public bool IsProductID(string InProductID)
	{
		return InProductID == ProductID;
	}
}
