// The framework's Unity plug-in namespace, imported by FFEmailGrabber; nothing in it is used.
namespace FFUnity
{
}
