namespace Intel.Alrovel.Common.Display.Hub
{
    /// <summary>
    /// Keys of the dictionary passed to background modules; every value is a string, so numbers,
    /// colors and booleans arrive as text.
    /// </summary>
    public enum CoreBackgroundProperties
    {
        IsBackgroundVisible,
        BackgroundInstructionsTitle,
        BackgroundInstructions,
        PinColor,
        BackgroundInstructionsColor,
        BackgroundInstructionsFont,
        BackgroundColor,
        BackgroundImageUrl,
        IsBackgroundImageStretched,
        IsBackgroundClockVisible,
        /// <summary>
        /// MaxRoomCapacity holds the fixed limit, while the two entries below describe the dynamic
        /// percentage-based limit.
        /// </summary>
        MaxRoomCapacity, // Background capacity that can be used to override the configured capacity
        RoomCapacityAllowedPercentage, // For dynamic calculation room capacity in using of the Background capacity in new fields for BG: MaxCapacity, %Extra
        MaxRoomCapacityCalculated // Field for room capacity dynamically calculated from the number of sits (Room Capacity Allowed Percentage)
    }
}
