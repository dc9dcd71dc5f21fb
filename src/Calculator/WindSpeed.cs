using System; 
 
namespace GroundSchool.Core.Calculator 
{ 
    public class WindSpeed : E6BCalculator
    {
    	/** \brief A standard calculation for WindSpeed!
    	 *  \param E6BConfiguration e6bc
    	 *  \return E6BConfiguration
    	 */
		public override E6BConfiguration Calculate(E6BConfiguration e6bc)  
        {
            // ConvertToRadians
            double course = ConvertToRadians(e6bc.Course);			//Входной угол истинного курса, градусы, т.е. выбранный курс
			double heading = ConvertToRadians(e6bc.Heading);		//Входной угол компасного курса, градусы, т.е. курс выполнения полета
			double airspeed = e6bc.Airspeed;				//Входная воздушная скорость, т.е. воздушная скорость на приборе
			double groundSpeed = e6bc.GroundSpeed;			//Входная путевая скорость, т.е. реальная скороть относительно земной поверхности

            // Law of cosines with a half-angle sine; it equals √(TAS² + GS² − 2·TAS·GS·cos(heading
            // − course)). Same heading and course at 100 and 80 give 20.
            result.WindSpeed = Math.Round(Math.Sqrt(Math.Pow(airspeed - groundSpeed, 2) + 4 * airspeed * groundSpeed * 
                    Math.Pow(Math.Sin((heading - course) / 2), 2)));

            return result;
        }
    }
}
