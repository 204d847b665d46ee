// Stand-in for the Google Play Games plugin's native layer as IClientImpl.cs and TokenClient.cs name it:
// Native.PInvoke.PlatformConfiguration (a return type only) and the namespaces Native.Cwrapper and OurUtils,
// which those files import but take nothing from.
namespace GooglePlayGames.Native.PInvoke
{
    public class PlatformConfiguration
    {
    }
}

namespace GooglePlayGames.Native.Cwrapper
{
}

namespace GooglePlayGames.OurUtils
{
}
