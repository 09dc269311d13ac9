/// <summary>
/// 課金処理の結果コード (the default value is not OK: a result never filled in is a failure)
/// </summary>
public enum PurchaseResultCode
{
	Error,				// エラー
	OK,					// 成功
	ErrorClient,		// 利用者側の処理に失敗
	CommandFailed,		// ストアの処理に失敗
	InstanceNotFound,	// PurchaseService が無い
	SetupRequire,		// セットアップされていない
	HasInventory,		// 未消費のアイテムがある
	UnknownProduct,		// 不明な商品
	PaymentOver,		// 購入上限を超える
}
