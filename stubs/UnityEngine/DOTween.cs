// Placeholder of the DOTween library (not served): the scripts import DG.Tweening but call nothing in it.
namespace DG.Tweening { public static class DOTween { } }
