// Stand-in for DOTween (DG.Tweening) and TouchScript: both are imported by src/ with `using`, nothing of them is used.
namespace DG.Tweening
{
}

namespace TouchScript
{
}
