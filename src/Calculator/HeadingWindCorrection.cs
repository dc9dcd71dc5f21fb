namespace GroundSchool.Core.Calculator
{
    using System;

    public class HeadingWindCorrection : E6BCalculator
    {
        /** \brief A standard calculation for angles
         *  based on given parameters
         * 'WindSpeed', 'Wind direction (from)', 'True airspeed', 'Course'
         *  \param E6BConfiguration
         *  \return E6bConfiguration
         */
		public override E6BConfiguration Calculate(E6BConfiguration e6bc)  
        {
            // Calculate angles in radians
            double course = ConvertToRadians(e6bc.Course);			    
			double windDirection = ConvertToRadians(e6bc.WindDirection);

            // Correcting heading calculations
            double correctionSine = (e6bc.WindSpeed / e6bc.Airspeed) * Math.Sin(windDirection - course);
            // The sine leaves -1 to 1 when the wind is too strong for any heading to hold the
            // course; an Airspeed of 0 gives infinity or NaN. Only Heading is set, to 0, on this
            // path.
            if(Math.Abs(correctionSine) > 1 || double.IsNaN(correctionSine)) 
            {
                result.Heading = 0;
                return result;
            }

            // Assing corrected value
            double newHeading = course + Math.Asin(correctionSine);
            // One adjustment is enough only while Course is within 0 to 360 degrees, since Asin
            // shifts it by at most π/2.
            if(newHeading < 0) 
            {
                newHeading += 2*Math.PI;
            }

            if(newHeading > 2*Math.PI) 
            {
                newHeading -= 2*Math.PI;
            }

            /* * TRUE HEADING* */
            result.Heading = Math.Round(180 / Math.PI * newHeading);

            /* * GROUND SPEED* */
            result.GroundSpeed = Math.Round(e6bc.Airspeed * Math.Sqrt(1 - Math.Pow(correctionSine, 2)) - (e6bc.WindSpeed * Math.Cos(windDirection - course)));

            // Same formula as CourseWindCorrection, applied to the solved heading; it is negated
            // below so the value reads as heading minus course.
            double correction = Math.Atan2((e6bc.WindSpeed * Math.Sin(newHeading - windDirection))
                    , e6bc.Airspeed - (e6bc.WindSpeed * Math.Cos(newHeading - windDirection)));

            /* * WIND CORRECTION * */
            result.WindCorrection = Math.Round(180 / Math.PI * (correction * -1));

            return result;
        }
    }
}
