// Stand-in for the DOTween tweening library. The scripts only import its namespace and call
// nothing in it, so the namespace holds a single placeholder type.
namespace DG.Tweening
{
    internal static class Placeholder
    {
    }
}
