/*
 * Describes one store product and copies it from either platform's dictionary. Android and iOS use
 * different key names for the same fields, and only the listed keys are read.
 */
using System;
using System.Collections.Generic;
using MiniJSON;

public class PurchaseProduct
{
    public int price;
    public string currency;
    public string title;
    public string description;
    public string productID;

    public void ImportOnAndroid(IDictionary<string,object> data)
    {
        if( data == null )
        {
            return;
        }

        foreach( var kv in data )
        {
            switch ( kv.Key )
            {
            case "priceNumber":
                // Convert.ToInt32 rounds a fractional price to the nearest even integer, so 1.5
                // gives 2 and 2.5 gives 2; a null value gives 0.
                price = Convert.ToInt32(kv.Value);
                break;
            case "currencyCode":
                currency = Convert.ToString(kv.Value);
                break;
            case "title":
                title = Convert.ToString(kv.Value);
                break;
            case "description":
                description = Convert.ToString(kv.Value);
                break;
            case "productId":
                productID = Convert.ToString(kv.Value);
                break;
            }
        }
    }

    /// <summary>
    /// Uses the same pattern as ImportOnAndroid with iOS key names; here the product key is spelled
    /// productID with a capital ID, unlike the Android key.
    /// </summary>
    public void ImportOnIos(IDictionary<string,object> data)
    {
        if (data == null)
        {
            return;
        }

        foreach (var kv in data)
        {
            switch (kv.Key)
            {
                case "productID":
                    productID = Convert.ToString(kv.Value);
                    break;
                case "localizedTitle":
                    title = Convert.ToString(kv.Value);
                    break;
                case "localizedDescription":
                    description = Convert.ToString(kv.Value);
                    break;
                case "price":
                    // Uses the same integer conversion as the Android priceNumber, so a price such
                    // as 0.99 becomes 1.
                    price = Convert.ToInt32(kv.Value);
                    break;
                case "currencyCode":
                    currency = Convert.ToString(kv.Value);
                    break;
            }
        }
    }
}
