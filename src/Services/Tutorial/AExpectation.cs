using System;
using UnityEngine;

namespace Services.Tutorial
{
    /// <summary>
    /// Base class for any expectation type
    /// </summary>
    public abstract class AExpectation
    {
        /// <summary>
        /// Event occuring when expectation is completed
        /// </summary>
        public event Action Completed = () => { };
        
        /// <summary>
        /// Initialization entry point
        /// </summary>
        public abstract void Init();

        /// <summary>
        /// Destruction entry point
        /// </summary>
        public abstract void Destroy();

        /// <summary>
        /// Complete this expectation and invoke all event listeners
        /// </summary>
        protected void Complete()
        {
            // Completed begins with an empty delegate, so calling it with no subscribers never
            // throws a null reference.
            Debug.LogFormat("Expectation completed {0}", GetType());
            Completed();
        }
    }
}
