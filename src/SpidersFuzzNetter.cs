/*
 * Passes endpoint URLs to BasicFuzzNetter and overrides HTTP error handling with an empty body.
 */
using EvneDor;
using System.Collections.Generic;
using UnityEngine;

public class SpidersFuzzNetter : BasicFuzzNetter {
  public SpidersFuzzNetter(List<string> endPointUrls) : base(endPointUrls)
  {
  }

  public override void HandleHTTPError(WWW www){
  }
}
