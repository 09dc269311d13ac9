/*
 * Parses the Android plugin's JSON reply into a PurchaseResult, setting OK only when the reply's
 * result flag is true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

public class PurchaseResultAndroid : PurchaseResult
{
    public PurchaseResultAndroid( string json )
    {
        // An empty reply returns early without calling SetData, which leaves the code at its
        // default rather than CommandFailed.
        if( string.IsNullOrEmpty(json) )
        {
            return;
        }
        // Parse and conversion errors are swallowed, so a malformed reply produces a result
        // holding whatever SetData had set before it failed.
        try
        {
            SetData( Json.Deserialize(json) as IDictionary<string, object> );
        }
        catch (System.Exception)
        {
        }
    }

	public PurchaseResultAndroid( IDictionary<string, object> data )
	{
		SetData(data);
	}

    public void SetData(IDictionary<string, object> data)
    {
        if( data == null ) 
        {
            return;
        }

        bool result = false;
        object value;

        // A missing result key counts as false, so the code becomes CommandFailed.
        if (data.TryGetValue("result", out value))
        {
            result = Convert.ToBoolean(value);
        }

        if (data.TryGetValue("purchase", out value))
        {
            purchaseItem = new PurchaseItem();
            purchaseItem.ImportOnAndroid( value as IDictionary<string, object>);
        }

        if (data.TryGetValue("products", out value))
        {
            // The list is created whenever the key exists, even if its value is not an array, so
            // productList is null only when the key is absent; OnRequestProducts checks for that
            // null.
            productList = new List<PurchaseProduct>();

            IList<object> list = value as IList<object>;

            if( list != null ) 
            {
                foreach( var v in list )
                {
                    PurchaseProduct product = new PurchaseProduct();
                    product.ImportOnAndroid( v as IDictionary<string, object> );
                    productList.Add ( product );
                }
            }
        }
        if (data.TryGetValue("inventory", out value))
        {
            inventoryList = new List<PurchaseItem>();

            IList<object> list = value as IList<object>;
            
            if( list != null ) 
            {
                foreach( var v in list )
                {
                    PurchaseItem product = new PurchaseItem();
                    product.ImportOnAndroid( v as IDictionary<string, object> );
                    inventoryList.Add( product );
                }
            }
        }
        
        m_resultCode = result ? PurchaseResultCode.OK : PurchaseResultCode.CommandFailed;
    }
}
