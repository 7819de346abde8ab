/*
 * Impedance choices: Ipd1Momh is 0 and Ipd50omh is 1.
 */
namespace Automation.LordaVia
{
    public enum AiImpedanceType
    {
        Ipd1Momh,
        Ipd50omh,
    }
}
