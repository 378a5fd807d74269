namespace TorvaZa.ConnectedComponentsWorkbench.BuildTask
{
    /// <summary>
    /// Adds the axis name so a motion error can point at the axis it concerns.
    /// </summary>
    public class MotionBuildError : Micro800BuildError
    {
        /// <summary>
        /// Gets or sets the Axis Name.
        /// </summary>
        public string AxisName { get; set; }
    }
}
