/*
 * Yields points evenly spaced around a circle, starting at angle zero (centre X plus radius) and
 * advancing by 2π/countOfSteps radians; the two-argument overload uses 360 steps.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace BelleLix.MathEx
{
	public class Enumerations
	{
	    public static IEnumerable<Point> PointsOnCircumference(Point centreOfCircle, double radius, int countOfSteps) 
	    {
	        var radian = 0.0;
	        // Zero or negative countOfSteps still yields just the angle-zero point.
	        var lengthOfStep = Math.PI*2/countOfSteps;
	        // Counting the steps keeps rounding from adding a last point that repeats the first.
	        for (var step = 0; radian < Math.PI*2 && (step < countOfSteps || step == 0); step++) 
	        {
	            yield return new Point(radius*Math.Cos(radian)+centreOfCircle.X, radius * Math.Sin(radian)+ centreOfCircle.Y);
	            radian += lengthOfStep;
	        }
	    }

        public static IEnumerable<Point> PointsOnCircumference(Point centreOfCircle, double radius)
		{
			return PointsOnCircumference(centreOfCircle,radius,360);
		}
	}
}
