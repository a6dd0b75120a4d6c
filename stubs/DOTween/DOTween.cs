// Stands in for DOTween (DG.Tweening): the game names the namespace in usings only. A namespace
// with no type is not written into the assembly, so the static DOTween class (empty) keeps it.
namespace DG.Tweening
{
    public static class DOTween
    {
    }
}
