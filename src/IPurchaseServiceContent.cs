/// <summary>
/// 利用者側の課金処理 (GameManager): 購入上限、商品ID一覧、サーバーへの購入登録と完了通知
/// </summary>
public interface IPurchaseServiceContent
{
	int GetPaymentTotal();
	int GetPaymentLimit();
	/// <summary>
	/// Product IDs, registration and completion are asynchronous: each call reports back through
	/// the callback it is given instead of returning a value.
	/// </summary>
	void GetProductIDList( PurchaseProductCallback callback );
	void PurchaseRegister( PurchaseProduct product, PurchaseRegisterCallback callback );
	void PurchaseComplete( PurchaseItem purchaseItem, PurchaseCompleteCallback callback );
	string base64EncodedPublicKey { get; }
}
