namespace Intel.Alrovel.Common.Display.Hub
{
    /// <summary>
    /// Keys of the dictionary passed to background modules; every value is a string, so numbers,
    /// colors and booleans arrive as text.
    /// </summary>
    public enum CoreBackgroundProperties
    {
        // Each alias is placed so that ToString still gives its member's own name.
        IsBackgroundVisible,
        Visibility = IsBackgroundVisible,
        BackgroundInstructionsTitle,
        InstructionsTitle = BackgroundInstructionsTitle,
        Instructions = BackgroundInstructions,
        BackgroundInstructions = 2,
        PinColor,
        InstructionsPin = PinColor,
        BackgroundInstructionsColor,
        InstructionsColor = BackgroundInstructionsColor,
        BackgroundInstructionsFont,
        InstructionsFont = BackgroundInstructionsFont,
        BackgroundColor,
        Color = BackgroundColor,
        Image = BackgroundImageUrl,
        BackgroundImageUrl = 7,
        IsBackgroundImageStretched,
        Stretch = IsBackgroundImageStretched,
        IsBackgroundClockVisible,
        Clock = IsBackgroundClockVisible,
        /// <summary>
        /// MaxRoomCapacity holds the fixed limit, while the two entries below describe the dynamic
        /// percentage-based limit.
        /// </summary>
        RoomCapacity = MaxRoomCapacity,
        MaxRoomCapacity = 10, // Background capacity that can be used to override the configured capacity
        RoomCapacityAllowedPercentage, // For dynamic calculation room capacity in using of the Background capacity in new fields for BG: MaxCapacity, %Extra
        MaxRoomCapacityCalculated, // Field for room capacity dynamically calculated from the number of sits (Room Capacity Allowed Percentage)
        RoomCapacityAllowed = MaxRoomCapacityCalculated
    }
}
