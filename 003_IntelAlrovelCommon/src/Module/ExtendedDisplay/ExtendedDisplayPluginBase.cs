namespace Intel.Alrovel.Common.Module.ExtendedDisplay
{
    /// <summary>
    /// Represents a ExtendedDisplayPluginBase
    /// </summary>
    public abstract class ExtendedDisplayPluginBase
    {
        /// <summary>
        /// Abstract method Initialize.
        /// </summary>
        /// <returns>Return bool the value of the initialization.</returns>
        public abstract bool Initialize();
        /// <summary>
        /// Abstract method Unitialize.
        /// </summary>
        /// <returns>Return bool the value of the unitialization.</returns>
        public abstract bool Unitialize();
        /// <summary>
        /// Abstract method IsVirtualDisplayAvailable.
        /// </summary>
        /// <returns>Return bool if virtual display is available.</returns>
        public abstract bool IsVirtualDisplayAvailable();
        /// <summary>
        /// Abstract method IsVirtualDisplayPlugged.
        /// </summary>
        /// <returns>Return bool if virtual display is plugged.</returns>
        public abstract bool IsVirtualDisplayPlugged();
        /// <summary>
        /// Abstract method PlugDisplay.
        /// </summary>
        /// <param name="x">Is the  x of the display.</param>
        /// <param name="y">Is the  y of the display.</param>
        /// <returns>Return bool if display is plugged.</returns>
        public abstract bool PlugDisplay(int x, int y);
        /// <summary>
        /// Abstract method UnplugDisplay.
        /// </summary>
        /// <returns>Return bool if display is unplugged</returns>
        public abstract bool UnplugDisplay();
        /// <summary>
        /// Abstract method GetVirtualDisplayInfo.
        /// </summary>
        /// <returns>Return DisplayInfo.</returns>
        public abstract DisplayInfo GetVirtualDisplayInfo();
        

    }
}
