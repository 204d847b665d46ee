/// <summary>
/// The FuzzNet namespace the older habitat scripts import; the network classes themselves live in EvneDor.
/// </summary>
namespace FuzzNet
{
}
