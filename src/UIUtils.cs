using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Helpers for the UI's views.
/// </summary>
public static class UIUtils
{
	public static void ShowCosts(GameObject buttonGO, string costId)
	{
		CostVO cost = BaseVO.GetVO<CostVO>(costId);
		if (cost != null)
		{
			ShowCosts(buttonGO, cost.Food, cost.Wood, cost.Gold);
		}
	}

	/// <summary>
	/// Writes the amounts into the button's FoodCost, WoodCost and GoldCost labels; a zero amount
	/// hides its label.
	/// </summary>
	public static void ShowCosts(GameObject buttonGO, int food, int wood, int gold)
	{
		ShowCost(buttonGO, "FoodCost", food);
		ShowCost(buttonGO, "WoodCost", wood);
		ShowCost(buttonGO, "GoldCost", gold);
	}

	private static void ShowCost(GameObject buttonGO, string labelName, int amount)
	{
		GameObject label = Utils.FindGameObject(buttonGO, labelName);
		if (label != null)
		{
			label.GetComponent<Text>().text = amount.ToString();
			label.SetActive(amount > 0);
		}
	}
}
