/*
 * Builds one-sided weights for a symmetric Gaussian blur kernel by sampling the curve at integer
 * distances from the centre, then scaling them so the mirrored full kernel sums to one.
 */
using System;
namespace ShadowGen
{
   class GaussianDistribution
    {
        private double standardDeviation;

        public GaussianDistribution(double standardDeviation)
        {
            this.standardDeviation = standardDeviation;
        }

        public float[] GetWeightArray(int numberOfTaps)
        {
            // Keeps only the centre and one side, so 7 taps gives 4 weights and 8 taps also gives
            // 4.
            numberOfTaps = ((numberOfTaps - 1) / 2) + 1;

            float[] weights = new float[numberOfTaps];
            double[] tmpWeights = new double[numberOfTaps];
            double sum = 0;

            for (int i = 0; i < numberOfTaps; i++)
            {
                tmpWeights[i] = Gaussian1D(i);
                // Each off-centre weight is used on both sides of the centre, so it counts twice
                // toward the total.
                sum += tmpWeights[i] * 2;
            }

            sum -= tmpWeights[0]; //We are counting the center once instead of twice
            double invsum = 1 / sum;

            for (int i = 0; i < numberOfTaps; i++)
                weights[i] = (float)(tmpWeights[i] * invsum);

            return weights;
        }

        private double Gaussian1D(int distance)
        {

            // This factor cancels out when the weights are normalised later.
            double invsqrt2PI = 1 / (Math.Sqrt(2 * Math.PI) * standardDeviation);

            return invsqrt2PI * Math.Exp(-Math.Pow(distance, 2) / (2 * Math.Pow(standardDeviation, 2)));
        }

        public double StandardDeviation
        {
            get { return standardDeviation; }
            set { standardDeviation = value; }
        }
    
    
    }
}
