using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sends the netters' POSTs one at a time, in the order they were spooled, and calls each back
/// with its finished WWW (a later frame, never during SendRequest). An endpoint is "host:port";
/// the URL is http://host:port followed by the path. When an endpoint fails the next one is
/// tried; the callback gets the last WWW.
/// </summary>
public class FuzzNetWWWSpool : MonoBehaviour
{
	private class SpooledRequest
	{
		public string[] endPointUrls;
		public string path;
		public byte[] data;
		public Dictionary<string, string> headers;
		public Action<WWW> callback;
	}
	
	private static FuzzNetWWWSpool s_Singleton;
	
	private Queue<SpooledRequest> m_Queue = new Queue<SpooledRequest>();
	
	private bool m_Sending = false;
	
	/// <summary>
	/// Created on first use, and kept across scene loads.
	/// </summary>
	public static FuzzNetWWWSpool Singleton
	{
		get
		{
			if(s_Singleton == null)
			{
				s_Singleton = FindObjectOfType(typeof(FuzzNetWWWSpool)) as FuzzNetWWWSpool;
				if(s_Singleton == null)
				{
					s_Singleton = new GameObject("FuzzNetWWWSpool").AddComponent<FuzzNetWWWSpool>();
				}
			}
			return s_Singleton;
		}
	}
	
	void Awake()
	{
		if(s_Singleton != null && s_Singleton != this)
		{
			Destroy(this);
			return;
		}
		s_Singleton = this;
		DontDestroyOnLoad(gameObject);
	}
	
	void OnDisable()
	{
		// The request being sent stays at the head of the queue; OnEnable sends it again.
		StopAllCoroutines();
		m_Sending = false;
	}
	
	void OnEnable()
	{
		SendNext();
	}
	
	public void SendRequest(string[] endPointUrls, string path, byte[] data, Dictionary<string, string> headers, Action<WWW> callback)
	{
		if(endPointUrls == null || endPointUrls.Length == 0)
		{
			Debug.LogError("[FuzzNetWWWSpool] No endpoint to send " + path + " to; the request is dropped.");
			return;
		}
		
		m_Queue.Enqueue(new SpooledRequest()
		{
			endPointUrls = endPointUrls,
			path = path,
			data = data,
			headers = headers,
			callback = callback
		});
		SendNext();
	}
	
	private void SendNext()
	{
		if(!m_Sending && m_Queue.Count > 0 && isActiveAndEnabled)
		{
			m_Sending = true;
			StartCoroutine(SendSpooledRequests());
		}
	}
	
	private IEnumerator SendSpooledRequests()
	{
		while(m_Queue.Count > 0)
		{
			SpooledRequest lRequest = m_Queue.Peek();
			WWW lWWW = null;
			
			for(int i = 0; i < lRequest.endPointUrls.Length; i++)
			{
				lWWW = new WWW(GetUrl(lRequest.endPointUrls[i], lRequest.path), lRequest.data, lRequest.headers);
				yield return lWWW;
				
				if(string.IsNullOrEmpty(lWWW.error))
				{
					break;
				}
				Debug.LogWarning("[FuzzNetWWWSpool] " + lWWW.url + ": " + lWWW.error);
			}
			
			m_Queue.Dequeue();
			
			// A throwing callback must not stop the requests spooled behind it.
			try
			{
				if(lRequest.callback != null)
				{
					lRequest.callback(lWWW);
				}
			}
			catch(Exception ex)
			{
				Debug.LogException(ex);
			}
		}
		m_Sending = false;
	}
	
	public static string GetUrl(string endPointUrl, string path)
	{
		string lUrl = endPointUrl.TrimEnd('/');
		if(lUrl.IndexOf("://") < 0)
		{
			lUrl = "http://" + lUrl;
		}
		return lUrl + path;
	}
}
