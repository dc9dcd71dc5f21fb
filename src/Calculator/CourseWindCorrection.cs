/*
 * Solves the wind triangle. Heading and wind direction are read in degrees, and airspeed and wind
 * speed in the same unit. From these it derives the wind correction angle, the resulting course
 * and the ground speed, each rounded to a whole number and stored in result.
 */
using System;

namespace GroundSchool.Core.Calculator
{
	public class CourseWindCorrection : E6BCalculator
	{
		public override E6BConfiguration Calculate(E6BConfiguration e6bc)
		{
			double windAngle = Math.PI / 180 * e6bc.WindDirection;
			double headingAngle = Math.PI / 180 * e6bc.Heading;

			// Example: heading 0, wind direction 90, wind 10, airspeed 100 gives atan2(-10, 100) ≈
			// -5.7°, which rounds to a correction of -6. Ground speed is sqrt(100 + 10000) ≈
			// 100.5, which rounds to 100.
			double correction = Math.Atan2(e6bc.WindSpeed * Math.Sin(headingAngle - windAngle), e6bc.Airspeed - e6bc.WindSpeed * Math.Cos(headingAngle - windAngle));

			double course = headingAngle + correction;
			double twoPI = 2 * Math.PI;

			// These loops bring the course into 0..2π. In the example above, -0.0997 rad becomes
			// about 6.18 rad, or 354°. Exactly 2π is left as is, so 360 can come out.
			while (course > twoPI)
			{
				course = course - twoPI;
			}
			while (course < 0)
			{
				course = course + twoPI;
			}

			result.Course = Math.Round(180 / Math.PI * course);
			result.GroundSpeed = Math.Round(Math.Sqrt(Math.Pow(e6bc.WindSpeed, 2.0) + Math.Pow(e6bc.Airspeed, 2.0) - 2.0 * e6bc.WindSpeed * e6bc.Airspeed * Math.Cos(headingAngle - windAngle)));
			result.WindCorrection = Math.Round(180 / Math.PI * correction);
			return result;
		}
	}
}
