/*
 * Replaces the scene's two delivery crates with the special crate belonging to the current spider
 * bundle. SwapCrates resets the shared overrideCrate name to "Regular" and, when the spider is
 * special and its bundle has a crate, hands that crate's name to _InternalSwap. _InternalSwap
 * loads the matching AR prefab from Resources and moves its primary and secondary crates into the
 * slots of crate1 and crate2. _overrideScale is set when the bundle is named ToySpider, compared
 * case-insensitively, and cleared when no prefab loads.
 */
using UnityEngine;

using System;

public class ARCrateSwapper : BaseObject
{
    public DeliveryCrate3 crate1;
    public DeliveryCrate2 crate2;

    /// <summary>
    /// Set in CustomStart and _InternalSwap from the bundle name; cleared when a swap finds no
    /// prefab.
    /// </summary>
    private bool _overrideScale = false;

    /// <summary>
    /// Static, so it is shared by every instance and readable without a reference; it holds the
    /// name of the crate last chosen.
    /// </summary>
    public static string overrideCrate;

    protected override void CustomStart()
    {
        base.CustomStart();

        if(GameController.Instance.m_Bundle != null)
        {
            if(GameController.Instance.m_Bundle.name.Equals("ToySpider", StringComparison.InvariantCultureIgnoreCase))
            {
                _overrideScale = true;
            }
        }
    }

    public void SwapCrates()
    {
        // Reset before the checks so that a non-special spider, or a bundle without a crate,
        // leaves "Regular" here instead of an earlier swap's name.
        ARCrateSwapper.overrideCrate = "Regular";

        if (SpiderDataController.Instance.m_SpiderData != null)
        {
            if (SpiderDataController.Instance.m_SpiderData.m_IsSpecial)
            {
                if(GameController.Instance.m_Bundle.m_Crate != null)
                {
                    _InternalSwap(GameController.Instance.m_Bundle.m_Crate.name);
                }
            }
        }
    }

    void _InternalSwap(string crateType)
    {
        ARCrateSwapper.overrideCrate = crateType;

        // The path is the crate name plus "AR" under Crates, so a crate named Box loads
        // Crates/BoxAR; a failed load leaves newCrateGroup null and takes the else branch.
        GameObject cratePrefab = Resources.Load("Crates/" + crateType + "AR", typeof(GameObject)) as GameObject;
        GameObject newCrateGroup = cratePrefab != null ? (GameObject)GameObject.Instantiate(cratePrefab) : null;

        if (newCrateGroup != null)
        {
            newCrateGroup.transform.parent = GameObject.FindWithTag("MainGame").transform;
            DeliveryCrate3 c1 = newCrateGroup.transform.FindChild("Crate_Primary").GetComponent<DeliveryCrate3>();
            if (c1 == null)
            {
                Debug.LogError("Failed to locate child of type DeliveryCrate3");
            }
            // The parent is set before localPosition and localScale are copied, because both are
            // relative to the parent and would otherwise place the crate in the wrong frame.
            c1.transform.parent = crate1.transform.parent;
            c1.transform.localPosition = crate1.transform.localPosition;
            c1.transform.localScale = crate1.transform.localScale;
            // The field is reassigned after the old crate is destroyed, so code that later reads
            // crate1, such as ARDeliveryTarget, reaches the new crate.
            Destroy(crate1.gameObject);
            crate1 = c1;

            DeliveryCrate2 c2 = newCrateGroup.transform.FindChild("Crate_Secondary").GetComponent<DeliveryCrate2>();
            if (c2 == null)
            {
                Debug.LogError("Failed to locate child of type DeliveryCrate2");
            }
            c2.transform.parent = crate2.transform.parent;
            c2.transform.localPosition = crate2.transform.localPosition;
            c2.transform.localScale = crate2.transform.localScale;
            Destroy(crate2.gameObject);
            crate2 = c2;

            if(GameController.Instance.m_Bundle != null)
            {
                if(GameController.Instance.m_Bundle.name.Equals("ToySpider", StringComparison.InvariantCultureIgnoreCase))
                {
                    _overrideScale = true;
                }
            }
        }
        else
        {
            _overrideScale = false;
        }
    }

    protected override void CustomLateUpdate()
    {
        base.CustomLateUpdate();
    }
}
