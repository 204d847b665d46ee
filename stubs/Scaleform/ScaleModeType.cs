// Stand-in for Scaleform (Autodesk Scaleform for Unity): ScaleModeType, how a movie's stage is fitted to its viewport.
namespace Scaleform
{
    public enum ScaleModeType
    {
        SM_ShowAll
    }
}
