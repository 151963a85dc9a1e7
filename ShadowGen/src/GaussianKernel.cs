namespace ShadowGen
{
    /// <summary>
    /// Kernels for a blur that samples between texels: two neighbouring taps on one side are
    /// merged into one linear fetch, placed by their weights.
    /// </summary>
    static class GaussianKernel
    {
        /// <summary>The deviation that puts the outermost tap at three standard deviations.</summary>
        public static double IdealStandardDeviation(int taps)
        {
            return ((taps - 1) / 2) / 3.0;
        }

        /// <summary>
        /// weights[0] is the centre tap; weights[k] merges taps 2k-1 and 2k, and offsets[k] is where
        /// between them it samples, measured from their midpoint (2k - 0.5). The centre once and
        /// every other weight twice sum to 1.
        /// </summary>
        public static void GetFastWeights(int taps, double standardDeviation, out float[] weights, out float[] offsets)
        {
            float[] tapWeights = new GaussianDistribution(standardDeviation).GetWeightArray(taps);
            int pairs = (tapWeights.Length - 1) / 2;
            weights = new float[pairs + 1];
            offsets = new float[pairs + 1];
            weights[0] = tapWeights[0];
            for (int k = 1; k <= pairs; k++)
            {
                float first = tapWeights[2 * k - 1], second = tapWeights[2 * k];
                weights[k] = first + second;
                offsets[k] = (first * (2 * k - 1) + second * 2 * k) / weights[k] - (2 * k - 0.5f);
            }
        }
    }
}
