/*
 * Writes one product's formatted price, wrapped in the prepend and append text, into this object's
 * UILabel when the manager refreshes prices. If no entry has this exact ProductID, the label is
 * left unchanged.
 */
using UnityEngine;

public class IAB_PriceHandler : MonoBehaviour
{
	UILabel SelfUILabel;

	public string PrependString;
	public string AppendString;

	public string ProductID;

	public void UpdateIABPrices()
	{
		if (SelfUILabel == null)
		{
			SelfUILabel = GetComponent<UILabel>();
		}

		for (int i = 0; i < IAB_Manager.Instance.ItemList.Count; i++)
		{
			if (IAB_Manager.Instance.ItemList[i].IsProductID(ProductID))
			{
				SelfUILabel.text = PrependString + IAB_Manager.Instance.ItemList[i].FormattedPrices + AppendString;
				return;
			}
		}
	}
}
