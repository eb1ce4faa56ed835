/*
 * Starts store purchases by product id and turns a paid result into an unlock through DebugEngine.
 * Each purchase first sends IAPPurchaseInProgress. Only when the store callback reports paid does
 * Unlock run, followed by IAPPurchaseSuccess. Restoring hands Unlock straight to the store, so
 * restored ids unlock the same way. Prices are the store's localized strings for the same ids.
 */
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Buys characters, the full game and consumables through the store. Only a paid purchase
/// unlocks anything.
/// </summary>
public class PurchaserIAP : MonoBehaviour
{
	private const string PRODUCT_FULL_GAME = "full_game";
	private const string PRODUCT_ALL_CHARACTERS = "all_characters";
	/// <summary>
	/// The number fills the placeholder, so consumable 3 becomes "consumable_3".
	/// </summary>
	private const string PRODUCT_CONSUMABLE = "consumable_{0}";

	public void BuyAllCharacters()
	{
		Buy(PRODUCT_ALL_CHARACTERS);
	}

	/// <summary>
	/// True when the purchase could not be started.
	/// </summary>
	public bool BuyIAPNonConsumable(string iapType)
	{
		// iapType reaches Unlock unchanged, so any id other than the full game, all characters or
		// one with the consumable prefix unlocks as a single non-consumable.
		return !Buy(iapType);
	}

	public void BuyFullGame()
	{
		Buy(PRODUCT_FULL_GAME);
	}

	public void RestorePurchases()
	{
		Store.RestoreTransactions(Unlock);
	}

	public void BuyConsumable(int consumableNum)
	{
		Buy(string.Format(PRODUCT_CONSUMABLE, consumableNum));
	}

	public string GetIAPConsumablePrice(int consumableNum)
	{
		return Store.GetLocalizedPrice(string.Format(PRODUCT_CONSUMABLE, consumableNum));
	}

	public string GetPriceStringForGameUnlock()
	{
		return Store.GetLocalizedPrice(PRODUCT_FULL_GAME);
	}

	public string GetPriceStringForNonConsumable(string iapType)
	{
		return Store.GetLocalizedPrice(iapType);
	}

	private bool Buy(string productId)
	{
		SendEvent(EventId.IAPPurchaseInProgress);
		// The return value only says whether the store started the purchase; whether it was paid
		// arrives later through the callback.
		return Store.InitiatePurchase(productId, paid =>
		{
			if (paid)
			{
				Unlock(productId);
				SendEvent(EventId.IAPPurchaseSuccess);
			}
		});
	}

	/// <summary>
	/// Consumables unlock nothing.
	/// </summary>
	private void Unlock(string productId)
	{
		if (productId == PRODUCT_FULL_GAME)
		{
			DebugEngine.Instance.UnlockFreeVersion();
		}
		else if (productId == PRODUCT_ALL_CHARACTERS)
		{
			DebugEngine.Instance.UnlockAllIAP();
		}
		else if (!productId.StartsWith("consumable_"))
		{
			DebugEngine.Instance.UnlockIAPNonConsumable(productId);
		}
	}

	private void SendEvent(EventId eventId)
	{
		// With no context or event manager, the event is silently dropped, so a store callback
		// arriving then sends nothing.
		if (Context.Me != null && Context.Me.EventManager != null)
		{
			Context.Me.EventManager.SendEvent(eventId);
		}
	}
}
