/*
 * BillingHelper extends the billing plugin so that each purchase result (Android completion, iOS
 * completion, cancel or error) first runs the base handler and is then passed to a delegate set
 * through its setters. BillingManager, a singleton MonoBehaviour, adds one helper to its own
 * GameObject on first use and, in StartRun, points the helper's four delegates at its own
 * handlers. StartRun must run before results arrive. A purchase begins with StartBillingAndroid or
 * StartBillingIOS, which call StartBuy and keep the caller's callbacks in static fields. Each
 * handler invokes its stored callback once and then clears it, and a cancel is reported through
 * the error callback.
 */
using System;
using UnityEngine;
using UnityClassExtentions;

/// <summary>
/// Androidの課金処理定義取得クラス
/// </summary>
public class BillingHelper : SydaBex.BillingPlugin
{
    protected Action<string> OnError;
    protected Action<string> OnCancel;
    protected Action<string, string, string> OnCompleteAndroid;
    protected Action<string, string> OnCompleteIOS;

    public void SetOnError(Action<string> OnError)
    {
        this.OnError = OnError;
    }
    public void SetOnCancel(Action<string> OnCancel)
    {
        this.OnCancel = OnCancel;
    }
    public void SetOnCompleteAndroid(Action<string,string,string> OnCompleteAndroid)
    {
        this.OnCompleteAndroid = OnCompleteAndroid;
    }
    public void SetOnCompleteIOS(Action<string, string> OnCompleteIOS)
    {
        this.OnCompleteIOS = OnCompleteIOS;
    }

    public override void OnCompletePurchaseAndroid(string historyId,string signedData,string signeture)
    {
        base.OnCompletePurchaseAndroid(historyId, signedData, signeture);
        // The null check lets a result arrive safely when no listener has been set.
        if (OnCompleteAndroid != null) OnCompleteAndroid(historyId, signedData, signeture);
    }
    public override void OnCompletePurchaseIOS(string historyId, string receipt)
    {
        base.OnCompletePurchaseIOS(historyId, receipt);
        if (OnCompleteIOS != null) OnCompleteIOS(historyId, receipt);
    }

    public override void OnCancelPurchase(string historyId)
    {
        base.OnCancelPurchase(historyId);
        if(OnCancel != null) OnCancel(historyId);
    }
    public override void OnErrorPurchase(string data)
    {
        base.OnErrorPurchase(data);
        if(OnError != null) OnError(data);
    }
}

/// <summary>
/// 課金処理管理クラス
/// </summary>
public class BillingManager : SingletonMonoBehaviour<BillingManager>
{
    protected BillingHelper _billingHelper;
    /// <summary>
    /// These are static, so only one pending purchase is tracked, and a second StartBilling call
    /// replaces the callbacks of the first.
    /// </summary>
    protected static Action<string, string, string> _OnCompleteAndroid;
    protected static Action<string, string> _OnCompleteIOS;
    protected static Action<string> _OnError;

    public BillingHelper billingHelper {
        get
        {
            // The component is created lazily and reused while the field stays set.
            if(_billingHelper == null)
            {
                _billingHelper = gameObject.AddComponent<BillingHelper>();
            }
            return _billingHelper;
        }
    }

    public override void StartRun()
    {
        base.StartRun();
        billingHelper.SetOnError(OnError);
        billingHelper.SetOnCancel(OnCancel);
        billingHelper.SetOnCompleteAndroid(OnCompleteAndroid);
        billingHelper.SetOnCompleteIOS(OnCompleteIOS);
    }

    public static void StartBillingAndroid(string productId,string historyId, Action<string, string, string> OnComplete, Action<string> OnError)
    {
        // With no manager instance the call does nothing, and neither callback will ever run.
        if (instance != null)
        {
            instance.billingHelper.StartBuy(productId,historyId);
            _OnCompleteAndroid = OnComplete;
            _OnError = OnError;
        }
    }

    public static void StartBillingIOS(string productId, string historyId, Action<string, string> OnComplete, Action<string> OnError)
    {
        if (instance != null)
        {
            instance.billingHelper.StartBuy(productId, historyId);
            _OnCompleteIOS = OnComplete;
            _OnError = OnError;
        }
    }

    protected void OnError(string error)
    {
        if(_OnError != null)
        {
            _OnError(error);
            // Clearing makes the callback one-shot. An error or cancel clears only _OnError, so
            // the stored completion callback stays until a completion arrives or a new
            // StartBilling call replaces it.
            _OnError = null;
        }
    }

    protected void OnCancel(string historyId)
    {
        if(_OnError != null)
        {
            _OnError("cancel : historyId");
            _OnError = null;
        }
    }

    protected void OnCompleteAndroid(string historyId,string signedData,string signeture)
    {
        if (_OnCompleteAndroid != null)
        {
            _OnCompleteAndroid(historyId,signedData,signeture);
            _OnCompleteAndroid = null;
        }
    }

    protected void OnCompleteIOS(string historyId, string receipt)
    {
        if (_OnCompleteIOS != null)
        {
            _OnCompleteIOS(historyId, receipt);
            _OnCompleteIOS = null;
        }
    }
}
