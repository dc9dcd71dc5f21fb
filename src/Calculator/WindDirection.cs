/*
 * Derives the wind direction from course, heading, true airspeed and ground speed. Angles are
 * converted to radians, and the wind's offset from course is found with Atan2 on the difference
 * between the air and ground vectors. The sum is wrapped into 0..2π and turned back into whole
 * degrees.
 */
using System; 

namespace GroundSchool.Core.Calculator 
{ 
    public class WindDirection : E6BCalculator
    {
		public override E6BConfiguration Calculate(E6BConfiguration e6bc)
        {
            double course = ConvertToRadians(e6bc.Course);  
            double heading = ConvertToRadians(e6bc.Heading);  
            double airspeed = e6bc.Airspeed;  
            double groundSpeed = e6bc.GroundSpeed;  

            // Atan2 returns an offset in -π..π. For a course between 0 and 360 degrees the sum
            // lies in -π..3π, so a single add or subtract of 2π is enough to wrap it. The field
            // holds radians until the final conversion.
            result.WindDirection = course + Math.Atan2(airspeed 
            * Math.Sin(heading - course), airspeed * Math.Cos(heading-course) - groundSpeed);

            // In order to make negative angles positive, add 359.9 | 6.283185307179586 degrees to them
            // Substract 359.9 | 6.283185307179586 degrees to larger angles
            if(result.WindDirection < 0)
            {
                result.WindDirection = result.WindDirection + 2 * Math.PI;
            }

            if(result.WindDirection > 2 * Math.PI)
            {
                result.WindDirection = result.WindDirection - 2 * Math.PI;
            }

            // For example, 3π/2 radians becomes 270.
            result.WindDirection = Math.Round(180 / Math.PI * result.WindDirection);
            return result;
        }
    }
}
