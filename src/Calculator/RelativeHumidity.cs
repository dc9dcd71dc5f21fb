using System; 
 
namespace GroundSchool.Core.Calculator 
{ 
    public class RelativeHumidity : E6BCalculator
    {
    	/** \brief A standard calculation for 'RelativeHumidity' (Based on Dewpo and Temperature)
    	 */ 
		public override E6BConfiguration Calculate(E6BConfiguration e6bc)  
        {    
            double temperature = e6bc.Temperature;
            if(!e6bc.IsCelsius)
            {
                // Convert Fahrenheit degres to celcius
                temperature = this.FahrenheitToCelsius(temperature);
            }

            // Dewpoint has its own unit flag, so it may arrive in a different scale from
            // temperature.
            double dewpoint = e6bc.DewpointTemperature;
            if(!e6bc.IsDewpointCelsius)
            {
                // Convert Fahrenheit degres to celcius
                dewpoint = this.FahrenheitToCelsius(dewpoint);
            }

            // Ratio of two exponential terms. Equal temperature and dewpoint give exp(0) × 100 =
            // 100. Either value at -237.3 °C makes a denominator zero.
            result.RelativeHumidity = Math.Round(
                Math.Exp(17.27 * (dewpoint / (dewpoint + 237.3) - temperature / (temperature + 237.3))) * 100);

            return result;
        }
    }
}
