namespace BRIROTO.DeviceLogix
{
    /// <summary>
    /// This is a Rectangle.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(true)]
    public struct RECT
    {
        /// <summary>
        /// Left Location.
        /// </summary>
        public int Left;            

        /// <summary>
        /// Top Location.
        /// </summary>
        public int Top;             
        
        /// <summary>
        /// Right Location.
        /// </summary>
        public int Right;           
        
        /// <summary>
        /// Bottom Location.
        /// </summary>
        public int Bottom;          
    } 
}
