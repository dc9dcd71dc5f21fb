/*
 * Converts the input Celsius temperature to Fahrenheit and returns it, rounded to whole degrees,
 * in result.
 */
using System;

namespace GroundSchool.Core.Calculator
{
	public class CelsiusToFahrenheit : E6BCalculator
	{
		public override E6BConfiguration Calculate(E6BConfiguration e6bc)
		{
			result.Temperature = Math.Round(CelsiusToFahrenheit(e6bc.Temperature));
			return result;
		}
	}
}
