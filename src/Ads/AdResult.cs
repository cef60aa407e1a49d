/*
 * Outcomes a shown ad can end with, and the callback receiving one.
 */
namespace TORVEVIK.UnityToolkit.Ads
{
    public enum AdResult
    {
        Finished,
        Skipped,
        Failed
    }

    public delegate void AdCallback(AdResult result);
}
