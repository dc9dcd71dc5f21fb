namespace GroundSchool.Core.Calculator
{
    using System;

    public class FahrenheitToCelsius : E6BCalculator
    {
        /** \brief A standard calculation for converting the temperature state
         *  \param result the reference to E6BConfiguration
         *  \return E6BConfiguration
         */ 
		public override E6BConfiguration Calculate(E6BConfiguration e6bc)  
        {
            // Reads Temperature as Fahrenheit whatever IsCelsius says, and rounds to whole
            // degrees: 98.6 gives 37.
            result.Temperature = Math.Round(this.FahrenheitToCelsius(e6bc.Temperature));
            return result;
        }
    }
}
