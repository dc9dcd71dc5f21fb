using System; 
 			 
namespace GroundSchool.Core.Calculator 
{ 
    /// <summary>
    /// Needs °F and mph. At zero wind the factor is 0.0817 × 5.81 ≈ 0.475, so 32 °F gives about 63.
    /// At 91.4 °F every speed gives 91.4.
    /// </summary>
    public class WindChill : E6BCalculator
    {
    	/** \brief A standard calculation for windchill 
    	 *  \param E6BConfiguration e6bc reference
    	 *  \return E6BConfiguration
    	 */
		public override E6BConfiguration Calculate(E6BConfiguration e6bc)  
        {
            double temperature = e6bc.Temperature;
            if(e6bc.IsCelsius)
            {
                // Convert Celsius degres to Fahrenheit
                temperature = this.CelsiusToFahrenheit(temperature);
            }
            
            double speed = e6bc.WindSpeed;
            if(e6bc.IsKnots)
            {
                // Convert windspeed in knots into mph
                speed = this.KnotsToMPH(speed);
            }
            
            // Calculates the wind chill
            result.WindChill = Math.Round(((0.0817 * (3.71 * Math.Pow(speed, 0.5) + 5.81 - 0.25 * speed))
            * (temperature - 91.4)) + 91.4);

            return result;
        }
    }
}
