using System;

namespace Intel.Alrovel.Server.DA
{
    /// <summary>
    /// Maps one secure random byte onto the inclusive range minimumValue to maximumValue.
    /// </summary>
    public static class SecureRandomExtension
    {
        public static int Next(this System.Security.Cryptography.RandomNumberGenerator generator, int minimumValue, int maximumValue)
        {
            var randomNumber = new byte[1];
            generator.GetBytes(randomNumber);
            // The byte value runs from 0 to 255.
            var asciiValueOfRandomCharacter = Convert.ToDouble(randomNumber[0]);

            // Subtracting 1e-11 keeps the multiplier below 1, so the result never exceeds maximumValue.
            var multiplier = Math.Max(0, (asciiValueOfRandomCharacter / 255) - 1e-11);
            // Get the divisor which is MaximumRetryValue - minimumRetryValue + 1.
            var divisor = (maximumValue - minimumValue) + 1;
            // Get the double value after multiplier* divisior.
            var retryValue = Math.Floor(multiplier * divisor);
            // Add the Minimum Value with the Retrieved Value.
            return (int) (minimumValue + retryValue);
        }
    }
}
