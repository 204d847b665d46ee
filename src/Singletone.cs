/*
 * Gives each subclass type T a lazily found static instance. The first read of instance searches
 * the scene for a T; if none exists, it creates a new GameObject named after the type, with a T
 * added.
 */
using UnityEngine;

//-------------------------------------------------------------------------------
// Singletone class
//-------------------------------------------------------------------------------
public abstract class Singletone<T> : EventDispatcher 
  where T : MonoBehaviour
{
	private static T _instance = null;
  //Allow subclasses to override constructor to use private if desired
  protected Singletone(){}

	public static T instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = (T)FindObjectOfType(typeof(T)) as T;
				if(_instance == null)
				{
				  _instance = new GameObject().AddComponent<T>();
				  _instance.gameObject.name = _instance.GetType().Name;
				}
			}
			return _instance;
		}
	}
	
	public static bool IsDestroyed
	{
		get
		{
			return (_instance == null) ? true : false;
		}
	}

}
