/*
 * Keeps the resource HUD text boxes in step with resource change events, writing either a fixed
 * limitless label or the current amount over the main player's cap.
 */
using UnityEngine.UI;

public class ScreenResourceHUDController : ScreenControllerBase
{
	private const string STRING_INFINITE = "limitless";

	public override void Initialize()
	{
		RegisterTextBox("GoldValue");
		RegisterTextBox("FoodValue");
		RegisterTextBox("WoodValue");
		Show(true);
	}

	public override void RegisterEvents()
	{
		ObserveEvent(EventId.ResourceAmountChanged);
	}

	public override void OnEvent(EventId eventid, GameEvent args)
	{
		if (eventid != EventId.ResourceAmountChanged)
		{
			return;
		}
		string resourceTextbox = GetResourceTextbox(args.ResourceType);
		string text = string.Empty;
		// Game modes without resource limits show the label whatever the amount; otherwise, with a
		// main player, an amount of 40 and a max of 100 reads 40/100, and with neither the box is
		// set to an empty string.
		if (Context.Me.GameplayManager.GameModeObject != null && !Context.Me.GameplayManager.GameModeObject.HasLimitedResources())
		{
			text = "limitless";
		}
		else if (Context.Me.PlayerContextManager.GetMainPlayer() != null)
		{
			text = string.Format("{0}/{1}", args.IntValue, Context.Me.PlayerContextManager.GetMainPlayer().ResourceManager.GetResourceMax(args.ResourceType));
		}
		textBoxDictionary[resourceTextbox].text = text;
	}

	/// <summary>
	/// Maps each handled resource type to one of the three text box names registered in Initialize.
	/// </summary>
	private string GetResourceTextbox(ResourceType resourceType)
	{
		string result = string.Empty;
		switch (resourceType)
		{
		case ResourceType.Food:
			result = "FoodValue";
			break;
		case ResourceType.Wood:
			result = "WoodValue";
			break;
		case ResourceType.Stone:
			result = "GoldValue";
			break;
		}
		return result;
	}
}
