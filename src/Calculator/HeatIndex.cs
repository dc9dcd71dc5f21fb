/*
 * Computes a heat index from temperature and relative humidity with a second-order polynomial in
 * both. The polynomial works in Fahrenheit, so a Celsius input is converted first. The rounded
 * value is stored without converting back.
 */
using System; 
     
namespace GroundSchool.Core.Calculator 
{ 
    public class HeatIndex : E6BCalculator
    {
		public override E6BConfiguration Calculate(E6BConfiguration e6bc)  
        {
            double temperature = e6bc.Temperature;
            if(e6bc.IsCelsius)
            {
                // Convert Celsius to Fahrenheit
                temperature = CelsiusToFahrenheit(temperature);
            }
            
            // RelativeHumidity is used on the same percent scale that RelativeHumidity produces
            // (for example 40, not 0.4). The result is rounded to a whole degree.
            result.HeatIndex = Math.Round(-42.379 + 2.04901523 * temperature + 10.14333127 * 
                e6bc.RelativeHumidity - 0.22475541 * temperature * e6bc.RelativeHumidity - 
                0.00683783 * Math.Pow(temperature,2) - 0.05481717 * 
                Math.Pow(e6bc.RelativeHumidity,2) + 0.00122874 * 
                Math.Pow(temperature,2) * e6bc.RelativeHumidity + 0.00085282 * temperature * 
                Math.Pow(e6bc.RelativeHumidity,2) - 0.00000199 * 
                Math.Pow(temperature,2) * Math.Pow(e6bc.RelativeHumidity,2));

            return result;
        }
    }
}
