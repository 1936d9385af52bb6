using FluffyUnderware.Curvy.Utils;
using UnityEngine;

namespace FluffyUnderware.Curvy.Generator
{
    /// <summary>
    /// Access to Path data from outside
    /// </summary>
    public interface IOnRequestPath : IOnRequestProcessing
    {
        /// <summary>
        /// The actual Path length
        /// </summary>
        float PathLength { get; }

        /// <summary>
        /// true if Path is closed
        /// </summary>
        bool PathIsClosed { get; }
    }

    /// <summary>
    /// With this interface a CGModule can be asked for its processing results from outside
    /// </summary>
    public interface IOnRequestProcessing
    {
        /// <summary>
        /// Get the requested Slot's Data
        /// </summary>
        /// <param name="requestedBy">Slot making the request</param>
        /// <param name="requestedSlot">Slot to request Data from</param>
        /// <param name="requests">desired datasets</param>
        CGData[] OnSlotDataRequest(CGModuleInputSlot requestedBy, CGModuleOutputSlot requestedSlot, params CGDataRequestParameter[] requests);
    }

    /// <summary>
    /// Implemented by modules that can take input from outside the generator graph rather than only
    /// from connected slots.
    /// </summary>
    public interface IExternalInput
    {
        /// <summary>
        /// True if this input can be edited in place; callers should check it before offering such
        /// editing.
        /// </summary>
        bool SupportsIPE { get; }
    }
}
