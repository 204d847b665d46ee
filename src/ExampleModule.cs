/*
 * A metrics module skeleton. Each override is empty except LogEvent, which only checks the
 * parameter count and reports rejected events through MetricsManager.Log.
 */
using System.Collections.Generic;
using System.Linq;
using BrivaRo.Metrics;

public class ExampleModule : MetricsModule
{
    public override void Init(Dictionary<string, object> lInitParams)
    {
    }

    /// <summary>
    /// Unity Events should have a max of 10 parameters and at least one non-null parameter.
    /// </summary>
    public override void LogEvent(string lCategory, string lName, Dictionary<string, object> lParams)
    {
        // Count is never negative, so any non-null dictionary of zero to ten entries lands here
        // and nothing is sent. The final else is reached only when lParams is null.
        if (lParams != null && lParams.Count >= 0 && lParams.Count <= 10)
        {
            
        }
        else if (lParams != null && lParams.Count > 10)
        {
            MetricsManager.Log("[ExampleModule] Unable to log event '" + lName + "', limited to 10 parameters per event.");
        }
        else
        {
            MetricsManager.Log("[ExampleModule] Unable to log event '" + lName + "', unity events must contain at" +
                " least one non-null parameter.");
        }
    }

    public override void LogTransaction(string lCategory, string lProductId, decimal lPrice, string lCurrency, string lReceipt, string lSignature)
    {
    }

    public override void ApplicationPaused(bool lPausedState)
    {
    }

    public override void Dispose()
    {
    }
}
