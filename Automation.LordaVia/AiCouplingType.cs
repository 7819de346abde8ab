/*
 * Input coupling choices: ACCoupling is 0 and DCCoupling is 1.
 */
namespace Automation.LordaVia
{
    public enum AiCouplingType
    {
        ACCoupling,
        DCCoupling,
    }
}
