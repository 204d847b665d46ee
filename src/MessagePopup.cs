/*
 * Holds welcome and advert messages loaded from XML and picks one to show. One of the two Init
 * methods fills the shared static message list. GetWelcomeMessage and TriggerAdvert then filter
 * that list by the isAdvert flag and by each message's conditions, all of which must pass. They
 * pick a match at random, falling back to a built-in Welcome message when nothing qualifies.
 * TriggerAdvert also records its pick in activeAdvert and hands the frame, text, cost and ids to
 * the advert screen. MessagePopup adds nothing to UISlideCard.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;
using System.Globalization;

public class MessagePopup : UISlideCard
{
}

public class MessagesDatabase
{
    /// <summary>
    /// Prefixes on an advert's itemID that tell TriggerAdvert to price it as a spider or as a store
    /// item; both are stripped to get the id.
    /// </summary>
    public const string SPIDER_TAG  = "SPIDER:";
    public const string ITEM_TAG    = "ITEM:";

    private const string DEFAULT_TITLE      = "Welcome";
    private const string DEFAULT_CONTENT    = "Collect exciting new spiders, discover new species and learn fascinating facts about these arachnids.\nEarn or purchase gold and gems to buy your spider's food and obtain more exotic species of spider.";
    private const string DEFAULT_FRAME      = "normal";
    private const bool DEFAULT_IS_ADVERT    = false;

    private const string UPDATE_CHECK_KEY = "WM_UpdateCheck";
    private const string UPDATE_CHECK_VALUE = "Pogostick";
    /// <summary>
    /// An eligible non-advert message whose title contains this tag is returned at once instead of
    /// a random pick. Nothing here strips the tag from the title.
    /// </summary>
    public const string FORCE_TAG = "#FORCE_IF_ELIGABLE#";
    public const string SALE_WELCOME_OVERRIDE = "WelcomeScreenOverride";

    public static WelcomeMessage activeAdvert;
    /// <summary>
    /// Null until an Init method loads. Each successful load replaces the whole list, and a failed
    /// string load sets it back to null.
    /// </summary>
    private static List<WelcomeMessage> _messages;

    [Serializable]
    public class WelcomeMessage
    {
        public string id;
        public string title;
        public string content;
        public string frame;
        public bool isAdvert;
        /// <summary>
        /// Defaults to empty so that the StartsWith checks in TriggerAdvert don't meet null when
        /// the XML omits this field.
        /// </summary>
        public string itemID = string.Empty;
        
        public WelcomeScreenCondition[] conditions;

        public WelcomeMessage() { }

        /// <summary>
        /// Gives the message a single Tutorial condition of "none", which passes only while the
        /// tutorial is incomplete. GetElligibleMessages returns such a message as its fallback
        /// without checking it.
        /// </summary>
        public WelcomeMessage(string wmTitle, string wmContent, string wmFrame, bool advert)
        {
            isAdvert    = advert;
            title       = wmTitle;
            content     = wmContent;
            frame       = wmFrame;
            conditions  = new WelcomeScreenCondition[] { new WelcomeScreenCondition(WelcomeScreenCondition.ConditionType.Tutorial, "none") };

        }

        /// <summary>
        /// Conditions combine with AND, and the first failing one returns false. Null or empty
        /// conditions mean always eligible. Types with no case here, LaunchCount and
        /// SpiderUnlocked, never fail.
        /// </summary>
        public bool IsMessageEligible()
        {
            if (conditions == null || conditions.Length == 0)
            {
                return true;
            }

            SpiderData tmpData = null;
            for (int i = 0; i < conditions.Length; i++)
            {
                switch (conditions[i].condition)
                {
                    case WelcomeScreenCondition.ConditionType.Tutorial:
                        // Data "complete", in any case, requires a finished tutorial; every other
                        // value, such as "none", requires an unfinished one.
                        if (conditions[i].data.Equals("complete", StringComparison.OrdinalIgnoreCase))
                        {
                            if (!User.Instance.GetBool("TutorialComplete"))
                            {
                                return false;
                            }
                        }
                        else
                        {
                            if (User.Instance.GetBool("TutorialComplete"))
                            {
                                return false;
                            }
                        }
                        break;
                    case WelcomeScreenCondition.ConditionType.ItemNotPurchased:
                        // Only GoldDoubler and ProPack are checked, against the CoinDoubler and
                        // SpiderWrangler flags; any other data passes.
                        if (conditions[i].data.Equals("GoldDoubler", StringComparison.OrdinalIgnoreCase))
                        {
                            if (User.Instance.GetBool("CoinDoubler"))
                            {
                                return false;
                            }
                        }
                        else if (conditions[i].data.Equals("ProPack", StringComparison.OrdinalIgnoreCase))
                        {
                            if (User.Instance.GetBool("SpiderWrangler"))
                            {
                                return false;
                            }
                        }
                        break;
                    case WelcomeScreenCondition.ConditionType.SpiderNotPurchased:
                        string tmp;
                        // Data is a setting key holding a spider's JSON; a missing or bought
                        // spider makes the message ineligible.
                        User.Instance.GetSetting(conditions[i].data, out tmp);
                        tmpData = JsonUtility.FromJson<SpiderData>(tmp);
                        if (tmpData == null)
                        {
                            return false;
                        }
                        if (tmpData.m_IsBought)
                        {
                            return false;
                        }
                            break;
                    case WelcomeScreenCondition.ConditionType.UserHasGems:
                        try
                        {
                            // Data is a minimum gem count; for example, "50" fails when the user
                            // has 49. Non-numeric data throws and counts as ineligible.
                            int tmpInt = int.Parse(conditions[i].data);
                            if (User.Instance.GetInt("Gems") < tmpInt)
                            {
                                return false;
                            }
                        }
                        catch
                        {
                            
                            return false;
                        }
                        break;
                    case WelcomeScreenCondition.ConditionType.Date:
                        // Data is start-end in dd/MM/yyyy form. A five-character dd/MM part gets
                        // the current year appended before parsing.
                        string start = conditions[i].data.Split('-')[0];
                        string end = conditions[i].data.Split('-')[1];
                        if (start.Length == 5)
                        {
                            start = start + "/" + DateTime.Now.Year.ToString();
                        }
                        if (end.Length == 5)
                        {
                            end = end + "/" + DateTime.Now.Year.ToString();
                        }
                        try
                        {
                            DateTime startTime = DateTime.ParseExact(start, "dd/MM/yyyy", CultureInfo.InvariantCulture);
                            DateTime endTime = DateTime.ParseExact(end, "dd/MM/yyyy", CultureInfo.InvariantCulture);

                            // Both bounds are exclusive and parse to midnight. The message is
                            // therefore eligible from just after the start day begins until the
                            // end day begins, and the end day itself is excluded.
                            if (DateTime.Now > startTime && DateTime.Now < endTime)
                            {

                            }
                            else
                            {
                                return false;
                            }
                        }
                        catch
                        {
                            // An unparseable date makes the message ineligible instead of letting
                            // the exception escape.
                            return false;
                        }
                        break;
                }
            }

            return true;
        }
    }
    [Serializable]
    public class WelcomeScreenCondition
    {
        public enum ConditionType
        {
            Tutorial,
            LaunchCount,
            SpiderNotPurchased,
            SpiderUnlocked,
            ItemNotPurchased,
            Date,
            UserHasGems
        }

        public ConditionType condition;
        public string data;

        public WelcomeScreenCondition() { }

        public WelcomeScreenCondition(ConditionType type  ,string conditionData)
        {
            condition = type;
            data = conditionData;
        }
    }

    public static void InitMessagesFromFile(string file)
    {
        // A missing file leaves any messages already loaded in place.
        if (!File.Exists(file))
        {
            DebugLogError("Unable to locate message file: " + file);
            return;
        }
        
        _messages = new List<WelcomeMessage>(XmlStorage.Load(file, typeof(WelcomeMessage[]), new Type[] { typeof(WelcomeScreenCondition) }) as WelcomeMessage[]);

        DebugLog("Loaded " + _messages.Count + " messages.");
    }

    public static void InitMessagesFromString(string xmlString)
    {
        
        DebugLog("Loading welcome messages from string");
        // An empty string keeps the previous list. A load that yields no array sets the list to
        // null, after which only the default message is offered.
        if (!string.IsNullOrEmpty(xmlString))
        {
            WelcomeMessage[] loaded = XmlStorage.LoadFromString(xmlString, typeof(WelcomeMessage[]), new Type[] { typeof(WelcomeScreenCondition) }) as WelcomeMessage[];
            _messages = loaded == null ? null : new List<WelcomeMessage>(loaded);
            if (_messages == null)
            {
                DebugLog("Failed to load message data from xml string.");
            }
            else
            {
                DebugLog("Loaded " + _messages.Count + " messages.");
            }
        }
        else
        {
            DebugLogError("String is null or empty.");
        }
        DebugLog("MessageDatabase.InitMesagesFromString() complete.");
    }

    public static WelcomeMessage GetWelcomeMessage()
    {
        return GetElligibleMessages(false);
    }

    /// <summary>
    /// Picks an eligible advert, keeps it as the one the advert screen's purchase button buys, and
    /// shows it: a spider's price in gems, an item's store price.
    /// </summary>
    public static void TriggerAdvert()
    {
        // With no eligible advert this is the default Welcome message. Its empty itemID matches
        // neither prefix, so there is no spider, no item and an empty cost.
        activeAdvert = GetElligibleMessages(true);
        bool isSpider = activeAdvert.itemID.StartsWith(SPIDER_TAG);
        // Both prefixes are removed; for example, "SPIDER:abc" gives isSpider true and id "abc".
        string id = activeAdvert.itemID.Replace(SPIDER_TAG, string.Empty).Replace(ITEM_TAG, string.Empty);
        SpiderInfoDatabase.SpiderInfo spider = isSpider ? SpiderInfoDatabase.GetSpiderInfo(id) : null;
        StoreHelper.StoreItem item = activeAdvert.itemID.StartsWith(ITEM_TAG) ? StoreHelper.GetItem(id) : null;
        // A spider's price has "pr" removed, an item uses its store price string, and anything
        // else shows no cost.
        string cost = spider != null ? spider.price.Replace("pr", string.Empty) : item != null ? item.priceString : string.Empty;

        DebugLog("Advert selected: " + activeAdvert.title);
        ScaleformMovie.instance.TriggerAdvertScreen(activeAdvert.frame, activeAdvert.title, activeAdvert.content, cost,
            item != null && item.currency == StoreHelper.Currency.Real, isSpider, id);
    }

    /// <summary>
    /// Keeps non-null messages whose isAdvert matches the request and that pass IsMessageEligible,
    /// then picks one uniformly at random. Random.Range's upper bound is exclusive, so with 3
    /// candidates the index is 0, 1 or 2. A null list or no candidate yields a new default Welcome
    /// message.
    /// </summary>
    private static WelcomeMessage GetElligibleMessages(bool adverts)
    {
        
        List<WelcomeMessage> messages = new List<WelcomeMessage>();

        List<string> items = new List<string>();

        #region Filter for advert type and eligiblity
        for (int i = 0; _messages != null && i < _messages.Count; i++)
        {
            if (_messages[i] == null)
            {
                continue;
            }

            // && binds tighter than ||, so this skips any message whose advert flag differs from
            // the request.
            if (adverts && !_messages[i].isAdvert || !adverts && _messages[i].isAdvert)
            {
                continue;
            }

            if (_messages[i].IsMessageEligible())
            {
                if (!adverts)
                {
                    // Only non-adverts can be forced, and the first forced one in list order wins
                    // over the random pick.
                    if (_messages[i].title.Contains(FORCE_TAG))
                    {
                        return _messages[i];
                    }

                    messages.Add(_messages[i]);
                    continue;
                }

                
                if (items.Count > 0)
                {
                    if (items.Contains(_messages[i].itemID.Replace(ITEM_TAG, string.Empty)) || items.Contains(_messages[i].itemID.Replace(SPIDER_TAG, string.Empty)))
                    {
                        messages.Add(_messages[i]);                        
                    }
                }
                else
                {                    
                    messages.Add(_messages[i]);                    
                }
            }
        }
        #endregion

        if (messages.Count == 0)
        {
            return new WelcomeMessage(DEFAULT_TITLE, DEFAULT_CONTENT, DEFAULT_FRAME, DEFAULT_IS_ADVERT);
        }        

        return messages[UnityEngine.Random.Range(0, messages.Count)];
    }

    /// <summary>
    /// No eligibility check runs here. It returns the first message whose id matches ignoring case,
    /// or null when none does.
    /// </summary>
    private static WelcomeMessage GetMessageIfEligibleByID(string messageID)
    {
        for (int i = 0; i < _messages.Count; i++)
        {
            if (_messages[i].id.Equals(messageID, StringComparison.OrdinalIgnoreCase))
            {
                return _messages[i];
            }
        }

        return null;
    }

    public static void DebugLog(string lMessage)
    {
    }

    public static void DebugLogWarning(string lMessage)
    {
    }

    public static void DebugLogError(string lMessage)
    {
    }
}
