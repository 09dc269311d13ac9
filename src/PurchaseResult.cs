/*
 * Outcome of one store operation: a result code plus whichever purchase, product list or inventory
 * list the platform reply carried.
 */
using System.Collections.Generic;
using UnityEngine;

public class PurchaseResult
{
	protected PurchaseResultCode        m_resultCode;

	public PurchaseItem 				purchaseItem;
	public List<PurchaseProduct>        productList;
    public List<PurchaseItem>           inventoryList;
	
	/// <summary>
	/// For subclasses that set the code after parsing.
	/// </summary>
	protected PurchaseResult()
	{
	}
	
	public PurchaseResult( PurchaseResultCode resultCode )
	{
		m_resultCode = resultCode;
	}

	public bool isSuccess
	{
        get { return m_resultCode == PurchaseResultCode.OK; }
    }

    public PurchaseResultCode resultCode
    {
        get { return m_resultCode; }
        set { m_resultCode = value; }
    }

    public int inventoryItemNum
    {
        get
        {
            // Reports 0 when the reply had no inventory list.
            return inventoryList != null ? inventoryList.Count : 0;
        }
    }
}
