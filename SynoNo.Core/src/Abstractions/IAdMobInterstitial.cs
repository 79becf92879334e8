/*
 * Declares one operation: show an ad for a unit, then call back when it closes.
 */
namespace SynoNo.Core.Abstractions
{
    public interface IAdMobInterstitial
    {
        void Show(string adUnit, System.Action closed);
    }
}
