// Stand-in for DOTween (DG.Tweening): the scripts import it but call nothing from it.
namespace DG.Tweening
{
}
