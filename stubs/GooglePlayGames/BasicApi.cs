// Stand-in for the Google Play Games plugin's BasicApi types that the plugin pieces in src/GooglePlayGames
// name (IClientImpl, TokenClient, Invitation.cs, EventVisibility.cs): CommonStatusCodes, ResponseStatus, PlayerStats,
// Multiplayer.Invitation, Events.IEvent. No member of them is used, so they hold none.
namespace GooglePlayGames.BasicApi
{
    public enum CommonStatusCodes
    {
    }

    public enum ResponseStatus
    {
    }

    public class PlayerStats
    {
    }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class Invitation
    {
    }
}

namespace GooglePlayGames.BasicApi.Events
{
    public interface IEvent
    {
    }
}
