/*
 * Holds one store purchase record and fills it from a dictionary parsed from the Android plugin's
 * JSON.
 */
using System;
using System.Collections.Generic;
using MiniJSON;

public class PurchaseItem
{
    public string orderId;
    public string itemType;
    public string signature;
    public int state;
    public string productID;
    public string nonce;
    public string receipt;
    public string token;
    
    public void ImportOnAndroid(IDictionary<string,object> data)
    {
        if( data == null )
        {
            return;
        }
        
        // Keys not listed below are ignored, and fields whose keys are absent keep their previous
        // values.
        foreach( var kv in data )
        {
            switch ( kv.Key )
            {
            case "orderId":
                // Convert.ToString turns a null JSON value into an empty string rather than null.
                orderId = Convert.ToString(kv.Value);
                break;
            case "itemType":
                itemType = Convert.ToString(kv.Value);
                break;
            case "signature":
                signature = Convert.ToString(kv.Value);
                break;
            case "state":
                // Convert.ToInt32 yields 0 for null and throws on a non-numeric string.
                state = Convert.ToInt32(kv.Value);
                break;
            // The JSON key is productId, and it is stored in the field productID.
            case "productId":
                productID = Convert.ToString(kv.Value);
                break;
            case "nonce":
                nonce = Convert.ToString(kv.Value);
                break;
            case "receipt":
                receipt = Convert.ToString(kv.Value);
                break;
            case "token":
                token = Convert.ToString(kv.Value);
                break;
            }
        }
    }
}
