namespace GroundSchool.Core.Calculator
{
    using System;

    public class DensityAltitude : E6BCalculator
    {
        /// <summary>
        /// Temperatures are worked in kelvin. The standard one drops 0.0019812 K per foot of
        /// pressure altitude. At 0 ft and 15 °C both are 288.15 K, so the power term is 0 and the
        /// result is 0.
        /// </summary>
        public override E6BConfiguration Calculate(E6BConfiguration e6bc)
        {
            double temperature = e6bc.Temperature;
            if (!e6bc.IsCelsius)
            {
                // Convert Fahrenheit degres to celcius
                temperature = this.FahrenheitToCelsius(temperature);
            }

            // Converting deg C into deg K
            double actualTemperature = temperature + 273.15;

            // Remembering if standart temperature is 15C or 288.15 K.
            // Find the standart temperature for the concrete pressure altitude
            double standardTemperature = 273.15 + (15 - 0.0019812 * e6bc.PressureAltitude);  

            // Add the value to the result
            result.DensityAltitude = Math.Round(
                e6bc.PressureAltitude + (standardTemperature / 0.0019812) *
                (1 - Math.Pow(standardTemperature / actualTemperature, 0.234969)));

            return result;
        }
    }
}
