using System;

namespace FluffyUnderware.DevTools
{
    /// <summary>
    /// Specifies if and how a Value's input can be clamped
    /// </summary>
    public enum DTValueClamping
    {
        /// <summary>
        /// No Clamping
        /// </summary>
        None, 
        /// <summary>
        /// Value can be minimally Min
        /// </summary>
        Min,
        /// <summary>
        /// Value can be maximally Max
        /// </summary>
        Max,
        /// <summary>
        /// Value can be within Min and Max
        /// </summary>
        Range
    }

    /// <summary>
    /// Parsing the containing class
    /// </summary>
    /// <remarks>
    /// When parsing, the Attributes 'Path' property should contain the path of the property,
    /// e.g. 'Options.Data' for a class Options having a field Data.
    /// </remarks>
    public interface IDTGroupParsingAttribute
    {
        /// <summary>
        /// Dotted member path used to reach the parsed property from its containing class.
        /// </summary>
        string Path { get; }
    }
}
