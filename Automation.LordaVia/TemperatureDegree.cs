using System;

namespace Automation.LordaVia
{
    /// <summary>
    /// Temperature scale that AdxTranslateTemperatureScale converts a Celsius value to. The code names no value.
    /// </summary>
    public enum TemperatureDegree
    {
    }
}
