/*
 * Sends metrics events to Flurry through the Prime31 plugin. Init starts a Flurry session from the
 * key passed under INIT_PARAM_KEY. LogEvent forwards an event by name with up to ten string
 * parameters, and LogTransaction turns a purchase into a LogEvent call named Transaction. The
 * category argument is not read here, and pause and dispose do nothing.
 */
using System.Collections.Generic;
using Prime31;

namespace BrivaRo
{
    namespace Metrics
    {
        public class FlurryAnalyticsModule : MetricsModule
        {
            /// Is the expected key in the 'Init' dictionary.
            public const string INIT_PARAM_KEY = "FlurryKey";

            public override void Init(Dictionary<string, object> lInitParams = null)
            {
                // Set Flurry environment.
                if (lInitParams != null && lInitParams.ContainsKey(INIT_PARAM_KEY))
                {
					// A value that is not a string yields null here, and that null is what reaches
					// startSession.
					string key = lInitParams[INIT_PARAM_KEY] as string;
                    MetricsManager.Log("Initializing Flurry");
                    FlurryAnalytics.startSession(key, false);
                }
                else
                {
                    MetricsManager.Log(string.Format(
                        "[FlurryAnalyticsModule] " +
                        "Unable to initialize Flurry Analytics, must supply an init parameter with the key '{0}'", 
                        INIT_PARAM_KEY));
                }
            }

            /// <summary>
            /// Logs the event a certain way for each environment, 'name' is case-sensitive. See the 'LogEvent' method
            /// of the 'MetricsManager' class for more details.
            /// </summary>
            public override void LogEvent(string lCategory, string lName, Dictionary<string, object> lParams)
            {
                // Null and empty dictionaries both take the call without parameters.
                if (lParams == null || lParams.Count == 0)
                {
                    FlurryAnalytics.logEvent(lName, false);
                }
                else
                {
                    // An event with more than ten parameters is logged locally and dropped
                    // entirely, not trimmed.
                    if (lParams.Count > 10)
                    {
                        MetricsManager.Log("[FlurryAnalyticsModule] Max parameters for flurry (10) exceeded for event:"
                            + lName + " Parameter count:" + lParams.Count);
                        return;
                    }

                    var flurryParams = new Dictionary<string, string>();

                    foreach (var p in lParams)
                    {
                        // Values that are not strings become null. Add cannot meet a duplicate key
                        // because the source dictionary cannot hold one.
                        flurryParams.Add(p.Key, p.Value as string);
                    }
                    FlurryAnalytics.logEvent(lName, flurryParams, false);
                }
            }

            /// <summary>
            /// Logs transactions as a Flurry event.
            /// </summary>
            public override void LogTransaction(string lCategory, string lProductId, decimal lPrice, string lCurrency, string lReceipt, string lSignature)
            {
                // Price is turned into text first because LogEvent keeps only string values, so
                // for example 0.99m is sent as its current-culture text. Receipt and signature are
                // not sent.
                LogEvent(lCategory, "Transaction", new Dictionary<string, object>()
                { 
                    {"Product", lProductId}, {"Currency", lCurrency}, {"Price", lPrice.ToString()}
                });
            }

			public override void ApplicationPaused(bool lPausedState){}
			public override void Dispose (){}
        }
    }
}
