/// <summary>
/// サーバーへの購入登録の完了 (nonce handed on to the store)
/// </summary>
public delegate void PurchaseRegisterCallback( bool success, string nonce );
