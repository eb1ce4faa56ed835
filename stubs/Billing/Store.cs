// Stand-in for the app store's billing (Unity IAP): every purchase answers unpaid and prices are empty;
// only a test's own call to ApproveNextPurchase lets one purchase be paid. Nothing is ever restored.
using System;

namespace UnityEngine.Purchasing
{
	public static class Store
	{
		static bool approveNext;

		/// <summary>For a test only: the next purchase is paid.</summary>
		public static void ApproveNextPurchase() => approveNext = true;

		public static string GetLocalizedPrice(string productId) => string.Empty;

		/// <summary>Starts a purchase; the answer comes through onResult. Returns whether it started.</summary>
		public static bool InitiatePurchase(string productId, Action<bool> onResult)
		{
			bool paid = approveNext;
			approveNext = false;
			Console.WriteLine("Store: purchase " + productId + (paid ? " paid" : " not paid"));
			onResult(paid);
			return true;
		}

		public static void RestoreTransactions(Action<string> onRestored)
		{
			Console.WriteLine("Store: nothing to restore");
		}
	}
}
