using UnityEngine;

namespace FluffyUnderware.DevTools
{
    /// <summary>
    /// Lets a singleton absorb state from a second instance that loads after it.
    /// </summary>
    public interface IDTSingleton
    {

        /// <summary>
        /// Called by Awake, when the Singleton is already loaded
        /// </summary>
        /// <param name="newInstance">From new instance</param>
        void MergeDoubleLoaded(IDTSingleton newInstance);

    }

    /// <summary>
    /// Pooled objects get these callbacks when moved into or out of a pool.
    /// </summary>
    public interface IPoolable
    {
        /// <summary>
        /// Called before the object goes back into the pool; reset state here.
        /// </summary>
        void OnBeforePush();
        /// <summary>
        /// Called after the object leaves the pool, before it is reused.
        /// </summary>
        void OnAfterPop();
    }
}
