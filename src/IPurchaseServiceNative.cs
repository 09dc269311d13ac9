/*
 * Abstracts the store's billing calls: setup, product queries, purchase, consumption and
 * inventory. The asynchronous operations report through an Action<PurchaseResult> callback.
 * IsSetup, IsAvailableService, HasInventory and GetPurchaseList answer immediately.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// ストア側の課金処理 (PurchaseServiceAndroid)
/// </summary>
public interface IPurchaseServiceNative
{
	bool IsSetup();
	bool IsAvailableService();
	void Setup( string base64EncodedPublicKey, Action<PurchaseResult> callback );
	void Terminate();
	void RequestProducts( List<string> productList, Action<PurchaseResult> callback );
	void LaunchPurchase( PurchaseProduct product, string nonce, Action<PurchaseResult> callback );
	void ConsumeProduct( PurchaseItem purchaseItem, Action<PurchaseResult> callback );
	bool HasInventory();
	void QueryInventory( Action<PurchaseResult> callback );
	List<PurchaseItem> GetPurchaseList();
}
