// Stand-in for the SydaBex native plugins (store billing and remote push): no store, no push service.
using System.Collections.Generic;
using UnityEngine;

namespace SydaBex
{
	/// <summary>
	/// Asks the device for its push token; the answer comes through OnGetDeviceToken on a later frame.
	/// </summary>
	public class RemotePushNotificationPlugin : MonoBehaviour
	{
		public void GetDeviceToken()
		{
			string token = "token-" + SystemInfo.deviceUniqueIdentifier;
			PluginRunner.Post(() =>
			{
				if (this != null)
				{
					OnGetDeviceToken(token);
				}
			});
		}

		public virtual void OnGetDeviceToken(string deviceToken)
		{
		}
	}

	/// <summary>
	/// The store. Every purchase is answered as not paid (OnCancelPurchase on a later frame), except
	/// the one purchase a test has asked to complete with CompleteNextPurchaseForTest.
	/// </summary>
	public class BillingPlugin : MonoBehaviour
	{
		static readonly object gate = new object();
		static string[] nextPurchase;
		static readonly HashSet<string> pending = new HashSet<string>();

		/// <summary>Test hook of the stand-in: the next StartBuy completes once with this signed data.</summary>
		public static void CompleteNextPurchaseForTest(string signedData, string signature)
		{
			lock (gate)
			{
				nextPurchase = new[] { signedData, signature };
			}
		}

		public void StartBuy(string productId, string historyId)
		{
			string[] complete;
			lock (gate)
			{
				complete = nextPurchase;
				nextPurchase = null;
			}
			PluginRunner.Post(() =>
			{
				if (this == null)
				{
					return;
				}
				if (complete != null)
				{
					OnCompletePurchaseAndroid(historyId, complete[0], complete[1]);
				}
				else
				{
					OnCancelPurchase(historyId);
				}
			});
		}

		/// <summary>Forgets a finished purchase the store was still keeping.</summary>
		public void ClearTransaction(string receiptId)
		{
			lock (gate)
			{
				pending.Remove(receiptId);
			}
		}

		public virtual void OnCompletePurchaseAndroid(string historyId, string signedData, string signature)
		{
			lock (gate)
			{
				pending.Add(historyId);
			}
		}

		public virtual void OnCompletePurchaseIOS(string historyId, string receipt)
		{
			lock (gate)
			{
				pending.Add(historyId);
			}
		}

		public virtual void OnCancelPurchase(string historyId)
		{
		}

		public virtual void OnErrorPurchase(string data)
		{
		}
	}
}
