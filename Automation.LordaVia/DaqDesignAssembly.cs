namespace Automation.LordaVia
{
    /// <summary>
    /// Names the design-time assembly in Editor and Designer attributes, after the type name and a
    /// comma, e.g. "Automation.LordaVia.Design.BufferedDoDesigner," + DaqDesignAssembly.Name.
    /// </summary>
    internal static class DaqDesignAssembly
    {
        public const string Name = "Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0";
    }
}
