/*
 * Per-channel noise filter query, and get and set for the enabled flag.
 */
namespace Automation.LordaVia
{
    internal interface INoiseFilterChannel
    {
        bool  IsNosFltSpted(int ch);
        bool  getNosFltEnabled(int ch);
        void  setNosFltEnabled(int ch, bool value);
    }
}
