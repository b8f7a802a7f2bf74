using System.Linq;
using VALMEBEX.IceLink;

namespace CALBEREL.Atlas.Telephony.Softphone.IceLinkV3
{
    /// <summary>
    /// Models delay as theta0 * frame-size change + theta1 plus noise, tracks both parameters with
    /// a two-state Kalman filter, and reports jitter from the largest expected size-driven delay
    /// plus a noise margin.
    /// </summary>
    internal class FMJitterEstimator
    {
        private const int _OperatingSystemJitter = 10; // ms
        private double[] _Theta = new double[2];            // Estimated line parameters (slope, offset)
        private double[][] _ThetaCov;                       // Estimate covariance
        private double[][] _QCov;                           // Process noise covariance
        private double _AvgFrameSize;                        // Average frame size
        private double _VarFrameSize;                        // Frame size variance
        private double _MaxFrameSize;                        // Largest frame size received (descending)
        private double _VarNoise;                            // Noise variance
        private const double _Phi = 0.97;                   // Forgetting factor, with correction for incomplete frames
        private const double _Psi = 0.9999;                 // Forgetting factor for max frame size
        private const int _AlphaCountMax = 400;             // Alpha count max
        private const double _ThetaLow = 0.000001;          // Low ThetaLow value to start with
        private const int _NumStdDevDelayOutlier = 15;      // Number of standard deviations to consider sample an outlier
        private const int _NumStdDevFrameSizeOutlier = 3;   // Number of standard deviations to consider a frame to be big
        private const double _NoiseStdDevs = 2.33;          // Number of standard deviations for noise
        private const double _NoiseStdDevOffset = 30.0;     // Minimum noise level

        /// <summary>
        /// The sum of all frame sizes for which <see cref="_FrameSizeCount"/> &lt; 5.
        /// <para>We want to compute the average frame size, but we need to wait until a certain amount of other frames sizes are
        /// available before use its size and the average.</para>
        /// </summary>
        private long _FrameSizeSum;

        /// <summary>
        /// The amount of frame sizes that have been added to the <see cref="_FrameSizeSum"/>. Once this count exceeds 5 the
        /// sum no longer needs to be accurate.
        /// </summary>
        private int _FrameSizeCount;

        private double _PrevEstimate;
        private int _PrevFrameSize;                         // Unit: bytes
        private double _AvgNoise;                           // Average of the random jitter
        private int _AlphaCount;                            // Counter used when noise avg is calculated
        private double _FilterJitterEstimate;               // The filtered sum of jitter estimates
        private int _StartupCount;                          // Number of samples that we have obtained

        /// <summary>
        /// Gets the current noise threshold.
        /// </summary>
        private double NoiseThreshold
        {
            get
            {
                // With the initial variance of 4, 2.33 * 2 - 30 is negative, so the threshold
                // stays at its floor of 1 until the noise standard deviation exceeds about 13.3
                // ms.
                var ret = _NoiseStdDevs * MathAssistant.Sqrt(_VarNoise) - _NoiseStdDevOffset;
                if (ret < 1.0)
                {
                    ret = 1.0;
                }
                return ret;
            }
        }

        /// <summary>
        /// Gets the current jitter estimation.
        /// </summary>
        public int JitterEstimate
        {
            get
            {
                // Calling this getter also calls CalculateEstimate, which overwrites
                // _PrevEstimate, so reading the value has a side effect.
                var ret = (CalculateEstimate()) + _OperatingSystemJitter;

                // Once the startup period ends, the filtered value acts as a floor, so the
                // reported jitter cannot fall below the last post-processed estimate.
                if (_FilterJitterEstimate > ret)
                {
                    ret = _FilterJitterEstimate;
                }

                return (int)MathAssistant.Ceil(ret);
            }
        }

        int StartupDelaySamples = 30; // Number of frames to wait for jitter estimate to be meaningful!
        int FrameSizeAccuStartupSamples = 5; // Number of frames used for initial frame size accumulation

        /// <summary>
        /// Creates a new jitter estimator.
        /// </summary>
        public FMJitterEstimator()
        {
            _ThetaCov = new double[2][];
            for (var i = 0; i < _ThetaCov.Length; i++) _ThetaCov[i] = new double[2];

            _QCov = new double[2][];
            for (var i = 0; i < _QCov.Length; i++) _QCov[i] = new double[2];

            Reset();
        }

        /// <summary>
        /// Resets the jitter estimator but not the relative delay estimator.
        /// </summary>
        public void Reset()
        {
            // Starting slope of 1/64000 ms per byte, so a 64,000-byte size jump predicts 1 ms of
            // extra delay.
            _Theta[0] = 1 / (64d * 1000d);
            _Theta[1] = 0;
            _VarNoise = 4.0;

            _ThetaCov[0][0] = 1e-4;
            _ThetaCov[1][1] = 1e2;
            _ThetaCov[0][1] = 0;
            _ThetaCov[1][0] = 0;

            _QCov[0][0] = 2.5e-10;
            _QCov[1][1] = 1e-10;
            _QCov[0][1] = 0;
            _QCov[1][0] = 0;

            _AvgFrameSize = 500;
            _MaxFrameSize = 500;
            _VarFrameSize = 100;
            _PrevEstimate = -1.0;

            _PrevFrameSize = 0;
            _AvgNoise = 0.0;
            _AlphaCount = 1;
            _FilterJitterEstimate = 0.0;

            _FrameSizeSum = 0;
            _FrameSizeCount = 0;

            _StartupCount = 0;
        }

        /// <summary>
        /// Updates the jitter estimation with random jitter.
        /// </summary>
        /// <param name="frameDelayMillis">The delay.</param>
        /// <param name="frameLength">The frame length.</param>
        public void UpdateEstimate(long frameDelayMillis, int frameLength)
        {
            UpdateEstimate(frameDelayMillis, frameLength, false);
        }

        /// <summary>
        /// Updates the jitter estimation with the given sample.
        /// </summary>
        /// <remarks>
        /// Updates the estimates with the new measurements.
        /// </remarks>
        /// <param name="frameDelayMillis">The delay.</param>
        /// <param name="frameLength">The frame length.</param>
        /// <param name="incompleteFrame">Indicates if the frame was incomplete.</param>
        public void UpdateEstimate(long frameDelayMillis, int frameLength, bool incompleteFrame)
        {
            // Zero-length frames are ignored completely and do not count toward startup or the
            // frame-size statistics.
            if (frameLength == 0) return;

            // update frame size
            var deltaFS = frameLength - _PrevFrameSize;
            // The first five frames only build a plain sum; the sixth frame replaces the default
            // average of 500 with the mean of those five, after which this block never runs again.
            if (_FrameSizeCount < FrameSizeAccuStartupSamples)
            {
                _FrameSizeSum += frameLength;
                _FrameSizeCount++;
            }
            else if (_FrameSizeCount == FrameSizeAccuStartupSamples) // Size is now the "average frame size"
            {
                _AvgFrameSize = (double)_FrameSizeSum / (double)_FrameSizeCount;
                _FrameSizeCount++;
            }

            // Incomplete frames update size statistics only when larger than average, so truncated
            // frames cannot pull the average down.
            if (!incompleteFrame || frameLength > _AvgFrameSize)
            {
                var minVb = _Phi * _AvgFrameSize + (1 - _Phi) * frameLength;
                // Frames more than two standard deviations above average change the variance but
                // not the average, which keeps key frames from inflating the mean size.
                if (frameLength < _AvgFrameSize + 2.0 * MathAssistant.Sqrt(_VarFrameSize))
                {
                    _AvgFrameSize = minVb;
                }
                _VarFrameSize = MathAssistant.Max(_Phi * _VarFrameSize + (1 - _Phi) * (frameLength - minVb) * (frameLength - minVb), 1.0);

            }
            // The maximum decays by 0.01% per frame, so one large frame fades slowly but is
            // replaced immediately by any larger one.
            _MaxFrameSize = MathAssistant.Max(_Psi * _MaxFrameSize, frameLength);

            // The first frame has no previous size to form deltaFS against, so it only records its
            // size.
            if (_PrevFrameSize == 0)
            {
                _PrevFrameSize = frameLength;
                return;
            }
            _PrevFrameSize = frameLength;

            var deviation2 = DeviationFromExpectedDelay(frameDelayMillis, deltaFS);

            // Accept a sample if its deviation is within 15 standard deviations, or if the frame
            // is unusually large, because large frames are expected to arrive late.
            if ((MathAssistant.Abs(deviation2) < _NumStdDevDelayOutlier * MathAssistant.Sqrt(_VarNoise)) ||
                (frameLength > _AvgFrameSize + _NumStdDevFrameSizeOutlier * MathAssistant.Sqrt(_VarFrameSize)))
            {
                // Update the variance of the deviation from the line given by the Kalman filter
                EstimateRandomJitter(deviation2, incompleteFrame);

                // Prevent updating with frames which have been congested by a large frame, and therefore arrives almost at the same time as that frame.
                // This can occur when we receive a large frame (key frame) which has been delayed. The next frame is of normal size (delta frame),
                // and thus deltaFS will be << 0. This removes all frame samples which arrives after a key frame.
                if ((!incompleteFrame || deviation2 >= 0.0) && deltaFS > -0.25 * _MaxFrameSize)
                {
                    // Update the Kalman filter with the new data
                    KalmanEstimateChannel(frameDelayMillis, deltaFS);
                }
            }
            else
            {
                // Outliers are clamped to plus or minus 15 standard deviations before updating the
                // noise statistics, so one spike raises the variance by a bounded amount and the
                // Kalman filter is not updated.
                var nStdDev = ((deviation2 >= 0) ? _NumStdDevDelayOutlier : -_NumStdDevDelayOutlier);
                var NoiseStdDevs = nStdDev * MathAssistant.Sqrt(_VarNoise);
                EstimateRandomJitter(NoiseStdDevs, incompleteFrame);
            }

            // Post process the total estimated jitter
            if (_StartupCount >= StartupDelaySamples)
            {
                PostProcessEstimate();
            }
            else
            {
                _StartupCount++;
            }
        }

        /// <summary>
        /// Updates the max frame size without updating the estimation using a better value found elsewhere.
        /// </summary>
        /// <param name="frameSizeBytes">The frame size in bytes.</param>
        public void UpdateMaxFrameSize(int frameSizeBytes)
        {
            if (_MaxFrameSize < frameSizeBytes)
            {
                _MaxFrameSize = frameSizeBytes;
            }
        }

        /// <summary>
        /// Updates the Kalman filter with a new delay sample.
        /// </summary>
        /// <param name="frameDelayMillis">The delay.</param>
        /// <param name="frameSizeDelta">The frame size delta.</param>
        /// <returns>True if the estimate covariance is positive semi-definite</returns>
        private bool KalmanEstimateChannel(long frameDelayMillis, int frameSizeDelta)
        {
            /* Prediction */
            // Prediction for thetaCov is done in the TimeUpdate
            // NOTE: a real Kalman filter would at this point
            // also update all other predictions, for all elements
            // in the state vector. In this particular case,
            // thetaHat = [1/M, b], which constitutes the state vector,
            // so nothing more needs to be done.

            // Time Update
            // thetaHat(t|t-1) = thetaHat(t-1|t-1);
            _ThetaCov[0][0] += _QCov[0][0];
            // Q is diagonal by construction, so these off-diagonal additions currently add zero.
            _ThetaCov[0][1] += _QCov[0][1];
            _ThetaCov[1][0] += _QCov[1][0];
            _ThetaCov[1][1] += _QCov[1][1];

            var Mh = new double[2];
            Mh[0] = _ThetaCov[0][0] * frameSizeDelta + _ThetaCov[0][1];
            Mh[1] = _ThetaCov[1][0] * frameSizeDelta + _ThetaCov[1][1];

            // Guards the division by _MaxFrameSize below; the time update above has already been
            // applied to the covariance.
            if (_MaxFrameSize < 1.0)
            {
                return false;
            }

            // The assumed noise weight is about 301 for a zero size change and falls toward 1 as
            // |delta| approaches the maximum frame size, so size-changing frames have more
            // influence on the slope.
            var I_OLR_Eq_Z = 300 * MathAssistant.Exp(-MathAssistant.Abs(frameSizeDelta) / (1.0 * _MaxFrameSize)) + 1;
            var numStdDevNoise = I_OLR_Eq_Z * MathAssistant.Sqrt(_VarNoise);

            const int minStdDev = 1;
            if (numStdDevNoise < minStdDev)
            {
                numStdDevNoise = minStdDev;
            }


            var e = frameSizeDelta * Mh[0] + Mh[1] + numStdDevNoise;

            // The two checks reject an innovation variance within 1e-9 of zero, avoiding a
            // division blow-up in the gain.
            if (e < 1e-9 && e >= 0) return false;
            if (e > -1e-9 && e <= 0) return false;

            var K = new double[2];
            K[0] = Mh[0] / e;
            K[1] = Mh[1] / e;

            var innovation = frameDelayMillis - (frameSizeDelta * _Theta[0] + _Theta[1]);

            // Theta estimation
            _Theta[0] += K[0] * innovation;
            _Theta[1] += K[1] * innovation;

            // Ensure a positive 1/M
            if (_Theta[0] < _ThetaLow)
            {
                // Clamping keeps the slope positive, so larger frames never predict a shorter
                // delay.
                _Theta[0] = _ThetaLow;
            }

            // P_11
            var p11 = _ThetaCov[0][0];
            // P_12
            var p12 = _ThetaCov[0][1];

            // Estimate covariance
            _ThetaCov[0][0] = (1 - K[0] * frameSizeDelta) * p11 - K[0] * _ThetaCov[1][0];
            // The covariance entries are updated one after another, so [1][0] and [1][1] read
            // values from earlier lines, while p11 and p12 keep the pre-update copies.
            _ThetaCov[0][1] = (1 - K[0] * frameSizeDelta) * p12 - K[0] * _ThetaCov[1][1];
            _ThetaCov[1][0] = _ThetaCov[1][0] * (1 - K[1]) - K[1] * frameSizeDelta * p11;
            _ThetaCov[1][1] = _ThetaCov[1][1] * (1 - K[1]) - K[1] * frameSizeDelta * p12;

            // Ensure positive semi-Definite covariance matrix
            if (_ThetaCov[0][0] + _ThetaCov[1][1] >= 0 && (_ThetaCov[0][0] * _ThetaCov[1][1] - _ThetaCov[0][1] * _ThetaCov[1][0]) >= 0 && _ThetaCov[0][0] >= 0)
            {
                // The return value is not used by the caller; a covariance that is not positive
                // semi-definite is still kept.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Estimates random jitter.
        /// </summary>
        /// <param name="dev">The dev.</param>
        /// <param name="incompleteFrame">Indicates if the frame was incomplete.</param>
        /// <returns></returns>
        private bool EstimateRandomJitter(double dev, bool incompleteFrame)
        {
            if (_AlphaCount == 0)
            {
                System.Diagnostics.Debug.Assert(_AlphaCount != 0);
                return false;
            }
            // Alpha grows as (n-1)/n, e.g. 0 on the first call, 0.5 on the second, capped at
            // 399/400 once the count reaches 400, so early samples use a true running mean and
            // later ones decay exponentially.
            var alpha = (double)(_AlphaCount - 1) / (double)(_AlphaCount);
            _AlphaCount++;
            if (_AlphaCount > _AlphaCountMax)
            {
                _AlphaCount = _AlphaCountMax;
            }

            var avgNoise = alpha * _AvgNoise + (1 - alpha) * dev;
            // The variance is measured against the previous mean, not the newly computed one.
            var varNoise = alpha * _VarNoise + (1 - alpha) * (dev - _AvgNoise) * (dev - _AvgNoise);

            // For incomplete frames the noise statistics only move when the variance would
            // increase.
            if (!incompleteFrame || varNoise > _VarNoise)
            {
                _AvgNoise = avgNoise;
                _VarNoise = varNoise;
            }
            if (_VarNoise < 1.0)
            {
                // Variance can't be 0, that would mean that we don't trust the theta estimate.
                _VarNoise = 1.0;
            }
            return true;
        }

        /// <summary>
        /// Calculates the estimate.
        /// </summary>
        private double CalculateEstimate()
        {
            // Jitter is the delay the slope predicts for a frame of maximum size over an average
            // frame, plus the noise margin.
            var ret = _Theta[0] * (_MaxFrameSize - _AvgFrameSize) + NoiseThreshold;

            // A very low estimate (or negative) is neglected
            if (ret < 1.0)
            {
                // A value under 1 ms falls back to the previous estimate, or to 1 if no meaningful
                // previous estimate exists.
                ret = _PrevEstimate <= 0.01 ? 1.0 : _PrevEstimate;
            }

            if (ret > 10000.0) // No one wants to wait for longer than 10 seconds.
            {
                ret = 10000.0;
            }

            _PrevEstimate = ret;
            return ret;
        }

        /// <summary>
        /// Post process an estimate.
        /// </summary>
        private void PostProcessEstimate()
        {
            _FilterJitterEstimate = CalculateEstimate();
        }

        /// <summary>
        /// Calculates the deviation in the inter-arrival time.
        /// </summary>
        /// <param name="frameDelayMillis">The delay.</param>
        /// <param name="frameSizeDelta">The frame size delta.</param>
        /// <returns>The deviation</returns>
        private double DeviationFromExpectedDelay(long frameDelayMillis, int frameSizeDelta)
        {
            return frameDelayMillis - (_Theta[0] * frameSizeDelta + _Theta[1]);
        }
    }
}
