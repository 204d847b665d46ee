// Stand-in for the DisplayMetricsAndroid snippet: DisplayMetricsAndroid, Android's display metrics. The pixel size is
// the Screen's; the density is a phone's at that size (xhdpi, 320 dots per inch on both axes).
using UnityEngine;

public class DisplayMetricsAndroid
{
    private const float Dpi = 320f;

    public static int WidthPixels
    {
        get { return Screen.width; }
    }

    public static int HeightPixels
    {
        get { return Screen.height; }
    }

    public static float XDPI
    {
        get { return Dpi; }
    }

    public static float YDPI
    {
        get { return Dpi; }
    }
}
