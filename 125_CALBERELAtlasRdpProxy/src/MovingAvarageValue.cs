using RdpProxyUtils;
using System;
using System.Drawing.Imaging;
using System.Web;

namespace CALBEREL.Atlas.RdpProxy
{
    /* helper class for calculating a moving average (aka exponential smoothing)
     * optinal exponential decay with a given horizon TimeSpan
     */
    public class MovingAvarageValue
    {
        private bool m_isRealTime;
        private int m_order; // order of the moving average (the smoothness; the higher the smoother)
        private DateTime m_lastSampleTime;
        private TimeSpan m_horizont;
        private double m_value = double.NegativeInfinity;


        /* create a MovingAvarageValue of the given order (the higher the smoother)
         */
        public MovingAvarageValue(int a_order)
        {
            m_isRealTime = false;
            m_order = a_order;
        }

        /* create a MovingAvarageValue with a history defined by a special spot interval (given as a_horizont which can be TimeSpan.Zero to disable)
         */
        public MovingAvarageValue(TimeSpan a_horizont)
        {
            m_isRealTime = true;
            m_horizont = a_horizont;
            m_lastSampleTime = DateTime.MinValue;
        }

        public double Value
        {
            get
            {
                lock (m_sync)
                {
                    return m_value;
                }
            }
            set
            {
                lock (m_sync)
                {
                    m_value = value;
                    if (m_isRealTime)
                    {
                        // Setting the value directly restarts the time-based decay from now.
                        m_lastSampleTime = DateTime.Now;
                    }
                }
            }

        }

        /* Add the next sample (a_value) to the Moving Avarage Value.
         */
        public void SetNextSample(double a_value)
        {
            lock (m_sync)
            {
                if (m_isRealTime)
                {
                    // A value still at negative infinity, or no recorded sample time, means
                    // nothing has been sampled yet, so the first sample is taken as is.
                    if (Double.IsInfinity(m_value) || m_lastSampleTime == DateTime.MinValue)
                    { // initial sample
                        m_value = a_value;
                        m_lastSampleTime = DateTime.Now;
                    }
                    else
                    {
                        DateTime newSampleTime = DateTime.Now;
                        TimeSpan diff = newSampleTime - m_lastSampleTime;
                        // After a gap as long as the horizon or longer the old value is
                        // discarded; with a horizon of TimeSpan.Zero every sample replaces it.
                        if (diff >= m_horizont)
                        {
                            m_value = a_value;
                        }
                        else
                        {
                            // Weights are linear in elapsed time: with a 1000 ms horizon and a 250
                            // ms gap, old 400 and new 800 give 400*0.75 + 800*0.25 = 500.
                            m_value = m_value * (m_horizont.TotalMilliseconds - diff.TotalMilliseconds) / m_horizont.TotalMilliseconds;
                            m_value += a_value * diff.TotalMilliseconds / m_horizont.TotalMilliseconds;
                        }
                        m_lastSampleTime = newSampleTime;
                    }
                }
                else
                {
                    if (Double.IsInfinity(m_value))
                    { // initial sample
                        m_value = a_value;
                    }
                    else
                    {
                        // Order n keeps (n-1)/n of the old value: order 4, old 100, new 200 gives
                        // 75 + 50 = 125. Order 0 divides by zero and order 1 keeps only the new
                        // sample.
                        m_value = m_value * (m_order - 1) / m_order;
                        m_value += a_value / m_order;
                    }
                }
            }
        }

        public MovingAvarageValue Clone()
        {
            // Order 0 is only a placeholder; every field, including the real-time mode, is
            // overwritten below.
            var ret = new MovingAvarageValue(0);
            ret.m_isRealTime = m_isRealTime;
            ret.m_order = m_order;
            ret.m_lastSampleTime = m_lastSampleTime;
            ret.m_horizont = m_horizont;
            ret.m_value = m_value;
            // The copy gets its own lock so it never contends with the original.
            ret.m_sync = new object();
            return ret;
        }

        private object m_sync = new object();
    }
}
