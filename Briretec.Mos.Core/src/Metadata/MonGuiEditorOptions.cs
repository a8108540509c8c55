using System;

namespace Briretec.Mos.Core.Metadata
{
    /// <summary>
    /// Sets specific editors 
    /// </summary>
    [Flags]
    public enum MonGuiEditorOptions
    {
        /// <summary>
        /// The editor will be resolved by default strategy
        /// </summary>
        Standard =      0b00,
        /// <summary>
        /// A radio buttons editor that comprises the set of values provided
        /// </summary>
        RadioButtons =  0b01,
        /// <summary>
        /// A combobox that lists all provided values which can be binded to a various sources
        /// </summary>
        ComboBox =      0b10,
        /// <summary>
        /// The custom editor will be resolved by a specified type
        /// </summary>
        Custom =        ComboBox | RadioButtons,
        Optional =      0b100,
        Advanced =      0b1000,

        // The names the metadata tables of the other parts use for the same options.
        None =          Standard,
        Combobox =      ComboBox,
        CustomEdit =    Custom
    }
}
