namespace BRIMERIO.PublicModels.Enums
{
    /// <summary>
    /// New is zero and the default state.
    /// </summary>
    public enum OrderState
    {
        New,
        Active,
        Finished,
        Terminated,
        Interrupted,
        /// <summary>
        /// Still holds value five; removing it would renumber Unknown.
        /// </summary>
        [System.Obsolete]
        Unfinished,
        Unknown,
        /// <summary>
        /// States the DMS task update rules (TaskUpdateValidator) name; same numbers as in
        /// BRIMERIO.Core.Enums.OrderState.
        /// </summary>
        Created,
        Done
    }
}
