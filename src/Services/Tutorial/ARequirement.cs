namespace Services.Tutorial
{
    /// <summary>
    /// Base class for any Requirement type
    /// </summary>
    public abstract class ARequirement
    {
        /// <summary>
        /// Enity point for requirement initialization
        /// </summary>
        public abstract void Satisfy();
    }
}
