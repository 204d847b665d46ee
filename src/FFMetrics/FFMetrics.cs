// The framework's metrics namespace, imported by CrateDeliveryController. The game logs its
// metrics through SpidersMetrics and FFFlurry; nothing in this namespace is used.
namespace FFMetrics
{
}
