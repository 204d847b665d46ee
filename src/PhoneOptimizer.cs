/*
 * Chooses rendering quality. On Awake it switches to the quality level named Fast, if one exists.
 * AutoDetectQualitySetting classifies the device as slow from screen size, memory and core count.
 * isSlowDevice reports that detected value unless the player's QualityOverride is set to something
 * other than -1. Until detection has run, the detected value is the default false.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Script whose responsibility it is to look at the phone and try and optimze it 
/// accordingly. I.E set quality 
/// </summary>
public class PhoneOptimizer : MonoBehaviour
{

    #region Public static getters

    private static bool _isSlowDevice = false;
    public static bool isSlowDevice { get 
        { 
            // With no Player instance the override counts as -1, so the detected value is used.
            int qualityOverride = Player.instance == null ? -1 : Player.instance.data.GetInt("QualityOverride");

            if (qualityOverride == -1)
            {
                return _isSlowDevice;
            }
            else
            {
                return qualityOverride == 1;
            }

        } }
    #endregion



    void Awake()
    {
        SetQualityLevel("Fast");
    }

    public static void AutoDetectQualitySetting()
    {
        Debug.Log("Droid Metrics:\n" +
                "Proc count: " + SystemInfo.processorCount + "\n" +
                "System Memory: " + SystemInfo.systemMemorySize + "\n" +
                "Big Screen Dim: " + Mathf.Max(Screen.width, Screen.height) + "\n" +
                "Fill Rate: " + SystemInfo.graphicsPixelFillrate + "\n" +
                "Is Tablet: " + AndroidHelpers.IsAndroidTablet() + "\n" +
                "Screen Size: " + AndroidHelpers.GetScreenInches() + " inches\n" +
                "Graphics Chipset: " + SystemInfo.graphicsDeviceID + "(" + SystemInfo.graphicsDeviceName + ")\n" +
                "Graphics Vendor: " + SystemInfo.graphicsDeviceVendor + "(" + SystemInfo.graphicsDeviceVendorID + ")"
                );

        // Screens of 8 inches or more are slow only with at most 1024 of memory. A 5-inch screen
        // with 4 cores and 2048 of memory is fast. Anything under 4.5 inches is always slow.
        if(AndroidHelpers.GetScreenInches() >= 8)
        {
            _isSlowDevice = SystemInfo.systemMemorySize <= 1024;
        }
        else if(AndroidHelpers.GetScreenInches() >= 4.5f)
        {
            _isSlowDevice = SystemInfo.processorCount <= 2 || SystemInfo.systemMemorySize <= 1024;
        }
        else
        {
            _isSlowDevice = true;
        }
    }


    private void SetQualityLevel(string qualityLevelName)
    {
        // The value -1 marks no match, in which case the quality level is left unchanged; the name
        // comparison ignores case.
        int qualityLevel = -1;

        string[] names = QualitySettings.names;

        // Find out the Level Number
        for (int i = 0; i < names.Length; ++i)
        {
            if (names[i].Equals(qualityLevelName, StringComparison.OrdinalIgnoreCase))
            {
                qualityLevel = i;
                break;
            }
        }

        if (qualityLevel != -1)
        {
            QualitySettings.SetQualityLevel(qualityLevel);
        }

    }
}
