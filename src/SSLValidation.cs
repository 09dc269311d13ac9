using UnityEngine;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

public class SslValidation {
	
	private const string testMethod = "HEAD";
	private const int timeoutMS = 10000;
	
	AndroidJavaObject plugin;
	string httpsUri;
	System.Security.Cryptography.X509Certificates.X509Certificate certificate =null;
	int verified = 0;
	DateTime dtVerified;
	int status = 0;
	DateTime startTime;
	System.Net.HttpWebRequest request;
	WWW www;

	public bool AllowUntrustedCertificate;

	public SslValidation(string httpsUri)
	{
		verified = 0;
		status = 0;
		this.httpsUri = httpsUri;
		AllowUntrustedCertificate = false;
	}
	
	static Dictionary<string, SslValidation> instances = null;
	
	public static SslValidation getInstance(string httpsUri)
	{
		if (instances == null) {
			instances = new Dictionary<string, SslValidation>();
		}
		if (!instances.ContainsKey(httpsUri)) {
			instances[httpsUri] = new SslValidation(httpsUri);
		}
		return instances[httpsUri];
	}
	
	
	public void authUsingHttpsStart()
	{
		if( AllowUntrustedCertificate )
		{
			verified = 1;
			status = 1;
			startTime = DateTime.Now;
			dtVerified = DateTime.Now;
			return;
		}
		
		@Debug.Log("httpsUri:"+httpsUri);
		if( verified == 1 && DateTime.Now < dtVerified.AddDays(1.0) ) @Debug.Log("already verified");
		else if( verified == -1 && DateTime.Now < dtVerified.AddDays(1.0) ) @Debug.Log("already unverified");
		else
		{
			@Debug.Log("reset verified & status");
			verified = 0;
			status = 0;
			try
			{
				#if UNITY_ANDROID
				if (plugin == null)
				{
					plugin = new AndroidJavaObject("jp.garvetra.kyoshin.network.SslValidation", httpsUri);
					plugin.Set<int>("timeoutMS",timeoutMS);
					plugin.Set<string>("testMethod",testMethod);
					@Debug.Log("Create AndroidObject!!");
				}
				plugin.Call("httpsTest");
				#endif
			}
			catch (Exception ex)
			{
				@Debug.Log(ex);
			}
		}
	}

	public void checkTimer()
	{
	}
	
	public int getResult()
	{
		#if UNITY_ANDROID
		if (verified == 0 && plugin != null)
		{
			verified = plugin.Call<int>("getResult");
			if (verified != 0)
			{
				dtVerified = DateTime.Now;
			}
			@Debug.Log(plugin.Call<string>("getErrorMessage"));
			if (verified != 0)
			{
				// unity4.2 bug,http://issuetracker.unity3d.com/issues/plugins-android-native-crash-when-calling-disposed-javaobject-dot-call
				disposeAndroidObject();
			}
		}
		#endif
		@Debug.Log("getResult:"+verified);
		return verified;
	}
	
	public int getStatus()
	{
		#if UNITY_ANDROID
		if (status == 0 && plugin != null)
		{
			status = plugin.Call<int>("getStatus");
		}
		#endif
		
		return status;
	}
	
	public void disposeAndroidObject()
	{
		#if UNITY_ANDROID
		if (plugin != null)
	    {
	    	plugin.Dispose();
		    plugin = null;
		    @Debug.Log("Dispose AndroidObject!!");
	    }
		#endif
	}
}
