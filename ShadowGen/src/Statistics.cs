/*
 * Computes population variance, standard deviation, covariance and Pearson correlation as
 * extension methods on double sequences, with Correlation built from the other three.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ShadowGen
{
    static class Statistics
    {
        static public double Variance(this IEnumerable<double> x)
        {
            double xBar = x.Average();
            int n = x.Count(); 
            // Divides by n, giving the population variance: for {1, 3} the mean is 2, the squared
            // deviations sum to 2, and the result is 1.
            return (x.Sum(xi => Math.Pow(xi-xBar, 2)) / n);
        }

        static public double StandardDeviation(this IEnumerable<double> x)
        {
            return Math.Sqrt(Variance(x));
        }

        static public double Covariance(this IEnumerable<double> x, IEnumerable<double> y)
        {
            double xBar = x.Average();
            double yBar = y.Average();
            int n = x.Count();
            double sum = 0;
            // Pairs elements by index up to x's count, so y must be at least as long as x.
            for (int i = 0; i < n; ++i)
                sum += (x.ElementAt(i) - xBar) * (y.ElementAt(i) - yBar);
            return (sum / n);
        }

        static public double Correlation(this IEnumerable<double> x, IEnumerable<double> y)
        {
            double covariance = Covariance(x, y);
            double xSigma = StandardDeviation(x);
            double ySigma = StandardDeviation(y);
            // A constant sequence has zero sigma and zero covariance, so the result is NaN.
            return covariance / (xSigma * ySigma);
        }
    }
}
