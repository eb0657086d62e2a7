/*
 * Computes the average, maximum, minimum, sample variance and standard deviation of any sequence,
 * using a caller-supplied selector to pull a double from each item. Variance sums the values and
 * their squares in a single pass and hands the totals to a private formula, and standard deviation
 * takes the square root of that result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrilaTro.Tools
{
    public class StatisticsUtil
    {
        public static double CalculateAverage<T>(IEnumerable<T> data, Func<T, double> extractNumber)
        {
            // Count() enumerates the data once and the loop enumerates it again, so the sequence
            // must yield the same items both times; empty data gives 0/0, which is NaN.
            int length = data.Count();
            double sum = 0;

            foreach (var value in data)
            {
                var number = extractNumber(value);

                if (number == 0)
                {
                    throw new Exception();
                }

                sum += number;
            }


            double average = sum / length;
            return average;
        }

        public static double CalculateMaximum<T>(IEnumerable<T> data, Func<T, double> extractNumber)
        {
            // Starting from double.MinValue means an empty sequence returns double.MinValue.
            double maximum = double.MinValue;

            foreach (var value in data)
            {
                var number = extractNumber(value);
                maximum = Math.Max(number, maximum);
            }

            return maximum;
        }

        public static double CalculateMinimum<T>(IEnumerable<T> data, Func<T, double> extractNumber)
        {
            // Likewise, an empty sequence returns double.MaxValue.
            double minimum = double.MaxValue;

            foreach (var value in data)
            {
                var number = extractNumber(value);
                minimum = Math.Min(number, minimum);
            }

            return minimum;
        }

        /// <summary>
        /// The square root of the sample variance, e.g. 0.25 yields 0.5. A variance that rounding
        /// leaves at or below 0 returns 0.
        /// </summary>
        public static double CalculateStandardDeviation<T>(IEnumerable<T> data, Func<T, double> extractNumber)
        {
            var variance = CalculateVariance(data, extractNumber);

            if (variance <= 0)
            {
                return 0;
            }

            return Math.Sqrt(variance);
        }

        private static double CalculateStandardDeviation(double sumOfSquared, double sum, int length)
        {
            var variance = CalculateVariance(sumOfSquared, sum, length);

            return Math.Sqrt(variance);
        }

        public static double CalculateVariance<T>(IEnumerable<T> data, Func<T, double> extractNumber)
        {
            double sumOfSquared = 0;
            double sum = 0;
            int length = 0;

            foreach (var value in data)
            {
                var number = extractNumber(value);
                sumOfSquared += number * number;
                sum += number;

                length++;
            }

            // With fewer than two items the n - 1 divisor would be zero or below, so 0 is returned
            // instead.
            if (length <= 1)
            {
                return 0;
            }

            return CalculateVariance(sumOfSquared, sum, length);
        }

        private static double CalculateVariance(double sumOfSquared, double sum, int length)
        {
            if (length <= 0)
            {
                throw new ArgumentException("CalculateVariance cannot accept length equal to or less than one", "length");
            }

            // Sample variance from running totals: for 1, 2, 3 the sum of squares is 14 and the
            // sum is 6, giving (14 - 36 / 3) / 2 = 1.
            var variance = ((sumOfSquared) - (((sum * sum) / (length))))
                            / (length - 1);

            return variance;
        }
    }
}
