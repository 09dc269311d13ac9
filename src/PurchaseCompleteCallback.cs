/// <summary>
/// サーバーへの購入完了通知の完了
/// </summary>
public delegate void PurchaseCompleteCallback( bool success );
