namespace Velmezo.SD7.App.Maui
{
    /// <summary>
    /// State of one step in controller reprogramming.
    /// </summary>
    public enum ReprogrammingStepState
    {
        /// <summary>
        /// Init state is the beginning reset of the step.
        /// </summary>
        Init,
        /// <summary>
        /// The current step is running through it process.
        /// </summary>
        Running,
        /// <summary>
        /// The current step has successfully completed.
        /// </summary>
        Success,
        /// <summary>
        /// The current step has failed and will be flaged.
        /// </summary>
        Fail,
        /// <summary>
        /// The current step has skipped and will not be flagged as fail.
        /// </summary>
        Skip
    }
}
