/*
 * Loads a spider's roster or crate texture from Resources at "Spiders/<name>/...". If the named
 * spider has none, it tries once with a fallback folder. The texture goes to the caller's callback
 * before the method returns.
 */
using UnityEngine;

public class SpiderResources : SingletonMonoBehaviour<SpiderResources> 
{
	private const string DEFAULT_SPIDER = "Debug";
	private const string RESOURCE_PATH = "Spiders";

	public SpiderResources()
	{
	}

	public void GetRosterImage(string lSpider, System.Action<Texture2D> lCallback)
	{
		if (lCallback != null)
		{
			Texture2D tex = Resources.Load<Texture2D>(RESOURCE_PATH + "/" + lSpider + "/Roster");

			// The default-name check ends the recursion after one fallback. If "Debug" has no
			// roster image either, the callback receives null.
			if (!lSpider.Equals(DEFAULT_SPIDER) && tex == null)
			{
				GetRosterImage(DEFAULT_SPIDER, lCallback);
			}
			else
			{
				lCallback(tex);
			}
		}
		else
		{
			throw new System.ArgumentNullException("Must supply a callback method for GetSpiderTexture");
		}
	}

	public void GetBoxImage(string lSpider, bool lIsLocked, System.Action<Texture2D> lCallback)
	{
		if (lCallback != null)
		{
			Texture2D tex = null;

			if (lIsLocked)
				tex = Resources.Load<Texture2D>(RESOURCE_PATH + "/" + lSpider + "/CrateSepia");
			else
				tex = Resources.Load<Texture2D>(RESOURCE_PATH + "/" + lSpider + "/Crate");

			// The locked flag carries into the fallback, so a missing "Foo/CrateSepia" tries
			// "Generic/CrateSepia" rather than the unlocked crate.
			if (!lSpider.Equals("Generic") && tex == null)
			{
				GetBoxImage("Generic", lIsLocked, lCallback);
			}
			else
			{
				lCallback(tex);
			}
		}
		else
		{
			throw new System.ArgumentNullException("Must supply a callback method for GetSpiderTexture");
		}
	}
}
