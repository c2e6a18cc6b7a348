using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;


namespace torneTec.Visualization.Instruments
{
    // this custom converter gives dynamic visiblity to only certain properties in the grid
    /// <summary>
    /// The property filter markup
    /// </summary>
    public class ExpandableObjectConverterOpElt : ExpandableObjectConverter
    {
        /// <summary>
        /// The Get properties markup
        /// </summary>
        /// <param name="context">The context</param>
        /// <param name="value">The value</param>
        /// <param name="attributes">The attributes</param>
        /// <returns>The filtered properties, or null</returns>
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            // This stays null unless the value is a MultiStateDisplayOpElt, so any other value
            // gets null back instead of the base collection.
            PropertyDescriptorCollection propertyDescriptorCollection = null;
            PropertyDescriptorCollection basePropertyDescriptorCollection = base.GetProperties(context, value, attributes);

            // The base collection is fetched first because it is the source list the filter copies
            // from; the filter never adds descriptors of its own.
            MultiStateDisplayOpElt opElt = value as MultiStateDisplayOpElt;
            List<PropertyDescriptor> filteredPropertyDescriptors = new List<PropertyDescriptor>();
            // A display mode outside the four cases below adds nothing, so the grid gets an empty
            // collection for such a mode.
            if (opElt != null)
            {
                // get the display mode
                torneTec.Common.Automation.Enums.MultiStateDisplayModeConstants displaymode = opElt.DisplayMode;

                // loop through all the parameters to visble the right ones
                foreach (PropertyDescriptor propertyDescriptor in basePropertyDescriptorCollection)
                {
                    // Remove the property (i.e. dont't add to the Array) if we find
                    // one of the following properties...
                    switch (displaymode)
                    {
                    // LED-only mode hides the global, text and default-state groups and
                    // DefaultText, and keeps LedSettings and DefaultColor. For example, a base
                    // list of GlobalSettings, LedSettings, TextSettings, DefaultColor and
                    // DefaultText becomes LedSettings and DefaultColor.
                    case torneTec.Common.Automation.Enums.MultiStateDisplayModeConstants.MultiStateDisplayModeLed:
                        // Names are matched exactly as strings, so renaming a property on
                        // MultiStateDisplayOpElt silently makes it visible in every mode.
                        switch (propertyDescriptor.Name)
                        {
                            case "GlobalSettings":
                            case "TextSettings":
                            case "DefaultState":
                            case "DefaultText":
                                break;
                            default:
                                //display if property name matches none of the above
                                filteredPropertyDescriptors.Add(propertyDescriptor);
                                break;
                        }
                        break;
                    // Text-only mode mirrors the LED-only case: LedSettings and DefaultColor go,
                    // and TextSettings and DefaultText remain.
                    case torneTec.Common.Automation.Enums.MultiStateDisplayModeConstants.MultiStateDisplayModeText:
                        switch (propertyDescriptor.Name)
                        {
                            case "GlobalSettings":
                            case "LedSettings":
                            case "DefaultState":
                            case "DefaultColor":
                                break;
                            default:
                                //display if property name matches none of the above
                                filteredPropertyDescriptors.Add(propertyDescriptor);
                                break;
                        }
                        break;
                    // GlobalSettings, DefaultText and DefaultColor stay listed here, since this
                    // mode shows both the LED and the text.
                    case torneTec.Common.Automation.Enums.MultiStateDisplayModeConstants.MultiStateDisplayModeLedAndText:
                        switch (propertyDescriptor.Name)
                        {
                            case "LedSettings":
                            case "TextSettings":
                            case "DefaultState":
                                break;
                            default:
                                //display if property name matches none of the above
                                filteredPropertyDescriptors.Add(propertyDescriptor);
                                break;
                        }
                        break;
                    // This is the only mode that keeps DefaultState, and it hides both default
                    // values.
                    case torneTec.Common.Automation.Enums.MultiStateDisplayModeConstants.MultiStateDisplayModeCustom:
                        switch (propertyDescriptor.Name)
                        {
                            case "TextSettings":
                            case "LedSettings":
                            case "DefaultText":
                            case "DefaultColor":
                                break;
                            default:
                                //display if property name matches none of the above
                                filteredPropertyDescriptors.Add(propertyDescriptor);
                                break;
                        }
                        break;
                    }
                }

                // initalize a new PropertyDescriptorCollection
                PropertyDescriptor[] arrayPropertyDescriptors = new PropertyDescriptor[filteredPropertyDescriptors.Count];
                {
                    // Transform the Generic List into a basic Array (needed for the Constructor below)
                    for (int index = 0; index < filteredPropertyDescriptors.Count; index++)
                    {
                        // The copy keeps the base collection's order, so the grid lists the
                        // remaining properties in their original sequence.
                        arrayPropertyDescriptors[index] = filteredPropertyDescriptors[index];
                    }

                    // Create the new collection with filtered properties (based on our custom filter implementation)
                    propertyDescriptorCollection = new PropertyDescriptorCollection(arrayPropertyDescriptors);
                }
            }
            // The caller gets the filtered collection, or null when the value was not a
            // MultiStateDisplayOpElt.
            return propertyDescriptorCollection;
        }
    }
}
