// Stand-in for the host framework: the blink phase of an LED state, toggled by a WinForms timer.
using System;
using System.Drawing;
using System.Windows.Forms;
using torneTec.Visualization.Layouter;

namespace torneTec.Visualization.Instruments.Misc
{
    [Serializable]
    public class BlinkingStateProvider
    {
        private Color blinkingColor = Color.Red;
        private bool blinkingEnabled;
        private int blinkingInterval = 500;

        [NonSerialized]
        private Timer timer;

        [NonSerialized]
        private Action invalidate;

        [NonSerialized]
        private bool isLedCurrentlyBlinking;

        public BlinkingStateProvider(ConnectableInstrument instrument)
        {
        }

        public Color BlinkingColor
        {
            get => blinkingColor;
            set
            {
                blinkingColor = value;
                if (isLedCurrentlyBlinking)
                {
                    invalidate?.Invoke();
                }
            }
        }

        public bool BlinkingEnabled
        {
            get => blinkingEnabled;
            set
            {
                if (blinkingEnabled == value)
                {
                    return;
                }

                blinkingEnabled = value;
                UpdateTimer();
            }
        }

        /// <summary>Milliseconds per blink phase.</summary>
        public int BlinkingInterval
        {
            get => blinkingInterval;
            set
            {
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(value), "The blinking interval must be positive.");
                }

                blinkingInterval = value;
                if (timer != null)
                {
                    timer.Interval = value;
                }
            }
        }

        /// <summary>True during the phase in which the blinking colour is shown.</summary>
        public bool IsLedCurrentlyBlinking => isLedCurrentlyBlinking;

        /// <summary>
        /// Attaches the redraw callback (again after loading) and starts the timer if blinking is
        /// enabled.
        /// </summary>
        public void Initialize(Action invalidateCallback)
        {
            invalidate = invalidateCallback;
            UpdateTimer();
        }

        private void UpdateTimer()
        {
            if (blinkingEnabled && invalidate != null)
            {
                if (timer == null)
                {
                    timer = new Timer { Interval = blinkingInterval };
                    timer.Tick += OnTick;
                }

                timer.Start();
            }
            else
            {
                if (timer != null)
                {
                    timer.Stop();
                    timer.Tick -= OnTick;
                    timer.Dispose();
                    timer = null;
                }

                if (isLedCurrentlyBlinking)
                {
                    isLedCurrentlyBlinking = false;
                    invalidate?.Invoke();
                }
            }
        }

        private void OnTick(object sender, EventArgs e)
        {
            isLedCurrentlyBlinking = !isLedCurrentlyBlinking;
            invalidate?.Invoke();
        }
    }
}
