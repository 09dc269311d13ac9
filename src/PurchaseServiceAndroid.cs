/*
 * Unity component that forwards store requests to a Java plugin object and turns the plugin's
 * replies into PurchaseResultAndroid values. Each request stores the caller's delegate in the
 * single m_callback slot, then calls the plugin with this GameObject's name and the name of the
 * On… method that should receive the reply. That method parses the JSON, calls the delegate and
 * clears it. Because there is only one slot, a new request replaces a callback that is still
 * pending. An empty marker file under persistentDataPath records whether an unconsumed purchase
 * may exist: it is created before a purchase starts and synced with the plugin's inventory after
 * consume and query.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using MiniJSON;

public class PurchaseServiceAndroid : MonoBehaviour, IPurchaseServiceNative
{
	//
	//	state members
	//
    private AndroidJavaObject   m_plugin;
    private Action<PurchaseResult>  m_callback;

	//
	//	MonoBehavior members
	//
    private void Awake()
    {
        // The plugin is created in Awake, so requests made before this component has awakened find
        // m_plugin null and are skipped.
        m_plugin = new AndroidJavaObject( "jp.garvetra.kyoshin.plugin.PurchaseService" );
    }

    private void OnDestroy()
    {
		Terminate();
    }
	
	//
	//	IPurchaseServiceNative members
	//
    public bool IsSetup()
    {
        // Both checks ask the plugin, and both return false when it was never created.
        return m_plugin != null && m_plugin.Call<bool>( "isEnableService" );
    }

    public bool IsAvailableService()
    {
        return m_plugin != null && m_plugin.Call<bool>( "isAvailableService" );
    }

    public void Setup( string base64EncodedPublicKey, Action<PurchaseResult> callback )
    {
        var param = new Dictionary<string,object>();
        param.Add( "publicKey", base64EncodedPublicKey );

        m_callback = callback;

        // Passing this.name lets the plugin address its reply by name to this GameObject's
        // OnSetup.
        if( m_plugin != null ) m_plugin.Call( "startSetup", this.name, "OnSetup", Json.Serialize( param ) );
    }

    public void OnSetup( string json )
    {
        var res = new PurchaseResultAndroid( json );
        
        if( m_callback != null )
        {
            // Cleared before the call so one plugin reply fires the callback only once.
            var callback = m_callback;
            m_callback = null;
            callback( res );
        }
    }

    public void Terminate()
    {
        if( m_plugin != null ) m_plugin.Dispose();
    }

    public void RequestProducts( List<string> productList, Action<PurchaseResult> callback )
    {
        var param = new Dictionary<string,object>();
        param.Add( "products", productList );
        
        m_callback = callback;
        
        if( m_plugin != null ) m_plugin.Call( "requestProducts", this.name, "OnRequestProducts", Json.Serialize( param ) );
    }

    public void OnRequestProducts( string json )
    {
        var res = new PurchaseResultAndroid( json );

        // productList is null only when the reply had no products key; in that case the list is
        // fetched synchronously from the plugin instead.
        if( res.productList == null )
        {
            res.productList = GetProductList();
        }

        if( m_callback != null )
        {
            m_callback( res );
            m_callback = null;
        }
    }

    private List<PurchaseProduct> GetProductList()
    {
        // Returns an empty list when the plugin is missing, when it answers with nothing, or when
        // the JSON fails to parse.
        string json = string.Empty;
        
        var list = new List<PurchaseProduct>();
        
        if( m_plugin != null ) json = m_plugin.Call<string>( "getProducts" );
        
        if( !string.IsNullOrEmpty(json) )
        {
            try
            {
                var arr = Json.Deserialize( json ) as IList<object>;
                
                if( arr != null )
                {
                    foreach( var v in arr )
                    {
                        var prod = new PurchaseProduct();
                        prod.ImportOnAndroid( v as IDictionary<string, object> );
                        list.Add( prod );
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        return list;
    }

    public void LaunchPurchase( PurchaseProduct product, string nonce, Action<PurchaseResult> callback )
    {
        var param = new Dictionary<string,object>();
        param.Add( "productId", product.productID );
        param.Add( "nonce", nonce );

        m_callback = callback;

        if( m_plugin != null )
        {
            // The marker is written before the purchase starts, so an interrupted flow still
            // leaves it in place for the next HasInventory check.
            SetSimpleInventory();
            m_plugin.Call( "launchPurchase", this.name, "OnLaunchPurchase", Json.Serialize( param ) );
        }
    }

    public void OnLaunchPurchase( string json )
    {
        var res = new PurchaseResultAndroid( json );
        
        if( res.isSuccess )
        {
            // Only a successful purchase removes the marker; a failure or cancellation keeps it.
            UnsetSimpleInventory();
        }
        if( m_callback != null )
        {
            m_callback( res );
            m_callback = null;
        }
    }
    
    public void ConsumeProduct( PurchaseItem purchaseItem, Action<PurchaseResult> callback )
    {
        var param = new Dictionary<string,object>();
        param.Add( "token", purchaseItem.token );

        m_callback = callback;
        
        if( m_plugin != null ) m_plugin.Call( "consumeProduct", this.name, "OnConsumeProduct", Json.Serialize( param ) );
    }
    
    public void OnConsumeProduct( string json )
    {
        var res = new PurchaseResultAndroid( json );

        // Resyncs the marker from the plugin's inventory whether or not the consume succeeded; for
        // example, the marker is deleted when the list comes back empty.
        SetInventory( GetPurchaseList().Count > 0 );

        if( m_callback != null )
        {
            m_callback( res );
            m_callback = null;
        }
    }

    public bool HasInventory()
    {
        return File.Exists( InventoryFilePath );
    }

    private void SetInventory( bool exists )
    {
        // Touches the file only when its presence differs from the wanted state.
        if( HasInventory() != exists )
        {
            if( exists )
            {
                SetSimpleInventory();
            }
            else
            {
                UnsetSimpleInventory();
            }
        }
    }

    public void SetInventoryDebug( bool exists )
    {
        SetInventory( exists );
    }

    private void SetSimpleInventory()
    {
        // File.Create creates the file, or truncates it if it exists, and disposing the stream
        // releases the handle so the file can later be deleted.
        File.Create( InventoryFilePath ).Dispose();
    }

    private void UnsetSimpleInventory()
    {
        // File.Delete does not throw when the file is already gone.
        File.Delete( InventoryFilePath );
    }

    private static string InventoryFilePath
    {
        get { return Application.persistentDataPath + "/.PurchaseInventoryData"; }
    }

	public void QueryInventory( Action<PurchaseResult> callback )
    {
        m_callback = callback;
        
        // Unlike the other requests, this one sends no JSON parameters.
        if( m_plugin != null ) m_plugin.Call( "queryInventory", this.name, "OnQueryInventory" );

    }
    
    public void OnQueryInventory( string json )
    {
        var res = new PurchaseResultAndroid( json );
        
        if( res.isSuccess )
        {
            // Only a successful query updates the marker, so a failed one leaves it as it was.
            SetInventory( res.inventoryList != null && res.inventoryList.Count > 0 );
        }

        if( m_callback != null )
        {
            m_callback( res );
            m_callback = null;
        }
    }
    
    public List<PurchaseItem> GetPurchaseList()
    {
        string json = string.Empty;
        
        var res = new List<PurchaseItem>();
        
        // This is a synchronous call with the same empty-list fallbacks as GetProductList.
        if( m_plugin != null ) json = m_plugin.Call<string>( "getInventory" );
        
        if( !string.IsNullOrEmpty(json) )
        {
            try
            {
                var arr = Json.Deserialize( json ) as IList<object>;
                
                if( arr != null )
                {
                    foreach( var v in arr )
                    {
                        var item = new PurchaseItem();
                        item.ImportOnAndroid( v as IDictionary<string, object> );
                        res.Add( item );
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        return res;
    }
}
