// Stand-in for Scaleform (Autodesk Scaleform for Unity): SFDisplayInfo, the display properties of a Flash display
// object, read and written through Value.GetDisplayInfo/SetDisplayInfo.
namespace Scaleform
{
    public struct SFDisplayInfo
    {
        public double Y;
    }
}
