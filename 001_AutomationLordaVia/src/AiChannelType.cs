/*
 * Channel arrangement choices with implicit values 0 to 3, starting at AllSingleEnded.
 */
namespace Automation.LordaVia
{
    public enum AiChannelType
    {
        AllSingleEnded,
        AllDifferential,
        AllSeDiffAdj,
        MixedSeDiffAdj,
    }
}
