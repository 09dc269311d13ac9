using System.Collections.Generic;

/// <summary>
/// 商品ID一覧の取得完了 (null when the request failed)
/// </summary>
public delegate void PurchaseProductCallback( List<string> productIDList );
