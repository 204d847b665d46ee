// GameController imports this namespace; no type of it is used.
namespace TrackingMonitor
{
}
