namespace GroundSchool.Core.Calculator
{
    using System;

    public class Dewpoint : E6BCalculator
    {
        /** \brief A standard calculation for Dewpoit
         *  \param E6BConfiguration reference
         *  \return E6BConfiguration
         */ 
		public override E6BConfiguration Calculate(E6BConfiguration e6bc)   
        {
            // The Magnus constants expect Celsius, so Fahrenheit input is converted first and
            // Dewpoint always comes out in Celsius.
            double temperature = e6bc.Temperature;
            if (!e6bc.IsCelsius)
            {
                // Convert Fahrenheit degres to celcius
                temperature = this.FahrenheitToCelsius(temperature);
            }

            // dew point at a given temperature and relative humidity (Magnus formula, as RelativeHumidity uses).
            double gamma = Math.Log(e6bc.RelativeHumidity / 100) + 17.27 * temperature / (temperature + 237.3);
            // A RelativeHumidity of 0 makes the logarithm negative infinity and the result NaN.
            result.Dewpoint = Math.Round(237.3 * gamma / (17.27 - gamma));
            return result;
        }
    }
}
