using TORLELIX.Logger;
using TORLELIX.Utility;

using TORLELIX.SLE.Interfaces;

namespace TORLELIX.SLE.ViewModel
{
    /// <summary>
    /// A bend point of a connection line in canvas coordinates; it does not raise change
    /// notifications.
    /// </summary>
    public class ConnectLinePointVM : VMBase
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="x">X position</param>
        /// <param name="y">Y position</param>
        /// <param name="parent">Parent of ConnectLinePointVM</param>
        public ConnectLinePointVM(double x, double y, VMBase parent)
            : base(parent)
        {
            // Position is set once here; later changes through the setters do not notify the view.
            XPos = x;
            YPos = y;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets/sets X position.
        /// </summary>
        public double XPos { get; set; }

        /// <summary>
        /// Gets/sets Y position.
        /// </summary>
        public double YPos { get; set; }

        #endregion
    }
}
