namespace Automation.LordaVia
{
    using System.ComponentModel;

    /// <summary>
    /// Allow the underlying property, such as a property that is typed as an enum,
    /// to be shown as a list in design time properties grid
    /// </summary>
    public interface IListableProperty
    {
        /// <summary>
        /// Get supported values for the property from the property's TypeDescriptor
        /// </summary>
        /// <param name="context">provided by the property's TypeDescriptor</param>
        /// <returns>an object array that stores all supported values</returns>
        object[] GetSupportedValues(ITypeDescriptorContext context);
    }
}
