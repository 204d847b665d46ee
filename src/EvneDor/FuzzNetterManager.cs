using System.Collections.Generic;
using UnityEngine;

namespace EvneDor
{
	/// <summary>
	/// Hands out the netters the game talks to its server with. Every netter points at
	/// ServerAddress ("host:port"), which the start sets from its --server option before the scene
	/// loads. Created on first use and kept across scene loads.
	/// </summary>
	public class FuzzNetterManager : MonoBehaviour
	{
		public const string DEFAULT_SERVER_ADDRESS = "127.0.0.1:5080";
		
		private static string s_ServerAddress = DEFAULT_SERVER_ADDRESS;
		
		private static FuzzNetterManager s_Instance;
		
		private AuthenticatedFuzzNetter m_DefaultFuzzNetter;
		
		private Dictionary<string, AuthenticatedFuzzNetter> m_NamedFuzzNetters = new Dictionary<string, AuthenticatedFuzzNetter>();
		
		/// <summary>
		/// Read when a netter is made, so set it before the first request.
		/// </summary>
		public static string ServerAddress
		{
			get { return s_ServerAddress; }
			set { s_ServerAddress = value; }
		}
		
		public static FuzzNetterManager Instance
		{
			get
			{
				if(s_Instance == null)
				{
					s_Instance = FindObjectOfType(typeof(FuzzNetterManager)) as FuzzNetterManager;
					if(s_Instance == null)
					{
						s_Instance = new GameObject("FuzzNetterManager").AddComponent<FuzzNetterManager>();
					}
				}
				return s_Instance;
			}
		}
		
		/// <summary>
		/// Names the folder of pre-cached data under PreCache (BuildConfig "ClientBuildType").
		/// </summary>
		public string ClientBuildType
		{
			get { return BuildConfig.GetData("ClientBuildType"); }
		}
		
		/// <summary>
		/// A null or empty name gives the default netter; any other name its own netter, made on
		/// first use.
		/// </summary>
		public AuthenticatedFuzzNetter this[string name]
		{
			get
			{
				if(string.IsNullOrEmpty(name))
				{
					if(m_DefaultFuzzNetter == null)
					{
						m_DefaultFuzzNetter = CreateFuzzNetter();
					}
					return m_DefaultFuzzNetter;
				}
				
				AuthenticatedFuzzNetter lFuzzNetter;
				if(!m_NamedFuzzNetters.TryGetValue(name, out lFuzzNetter))
				{
					lFuzzNetter = CreateFuzzNetter();
					m_NamedFuzzNetters[name] = lFuzzNetter;
				}
				return lFuzzNetter;
			}
		}
		
		public AuthenticatedFuzzNetter GetFuzzNetter()
		{
			return this[null];
		}
		
		void Awake()
		{
			if(s_Instance != null && s_Instance != this)
			{
				Destroy(this);
				return;
			}
			s_Instance = this;
			DontDestroyOnLoad(gameObject);
		}
		
		/// <summary>
		/// A request that gets no answer comes back to its callback as a FuzzNetNetworkAccessError,
		/// so callers fall back on their cached data.
		/// </summary>
		private AuthenticatedFuzzNetter CreateFuzzNetter()
		{
			return new AuthenticatedFuzzNetter(new List<string>() { s_ServerAddress },
			                                   new BasicFuzzNetter.Options() { networkErrorAsFuzzNetError = true });
		}
	}
}
