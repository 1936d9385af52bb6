using UnityEngine;

namespace FluffyUnderware.DevTools
{
    /// <summary>
    /// Message type
    /// </summary>
    public enum DTMessageType
    {
        /// <summary>
        /// None is the default value for an unset message type.
        /// </summary>
        None,
        Info,
        Warning,
        Error
    }
}
