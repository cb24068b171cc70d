// Stand-in for the DirectShow DMO interop: only its namespace, which the engine imports and takes
// nothing from (a namespace is only seen through a type in it).
namespace DirectShowLib.DMO
{
    internal static class Namespace
    {
    }
}
