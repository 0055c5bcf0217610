// Stand-in for the host framework: small parts of the instrument base (sensitive region, script,
// automation event table, custom properties, position).
using System;
using System.Collections.Generic;
using System.Drawing;
using torneTec.Visualization.Automation;

namespace torneTec.Visualization.Layouter
{
    /// <summary>The highlighted drop area of an instrument while variables are dragged over it.</summary>
    public class SensitiveRegion
    {
        private readonly Action changed;
        private bool enabled;
        private Region region;

        public SensitiveRegion(Action changed)
        {
            this.changed = changed;
        }

        public bool Enabled
        {
            get => this.enabled;
            set
            {
                if (this.enabled != value)
                {
                    this.enabled = value;
                    this.changed?.Invoke();
                }
            }
        }

        public Region Region
        {
            get => this.region;
            set
            {
                this.region = value;
                this.changed?.Invoke();
            }
        }

        public void Paint(Graphics graphics)
        {
            if (this.enabled && this.region is not null)
            {
                using (SolidBrush brush = new SolidBrush(Color.FromArgb(80, SystemColors.Highlight)))
                {
                    graphics.FillRegion(brush, this.region);
                }
            }
        }
    }

    /// <summary>The script attached to an instrument; the host's script engine attaches and detaches it.</summary>
    public class InstrumentScript : IViInstrumentScript
    {
        public bool IsAttached { get; set; }

        public string Source { get; set; }
    }

    /// <summary>The handlers subscribed to an instrument's automation events, by event name.</summary>
    public class AutomationEventTable
    {
        private readonly Dictionary<string, Delegate> handlers = new Dictionary<string, Delegate>();

        /// <summary>The combined handlers of the event, or null when nobody listens.</summary>
        public Delegate this[string eventName]
        {
            get
            {
                this.handlers.TryGetValue(eventName, out Delegate handler);
                return handler;
            }
        }

        public void Add(string eventName, Delegate handler)
        {
            this.handlers[eventName] = Delegate.Combine(this[eventName], handler);
        }

        public void Remove(string eventName, Delegate handler)
        {
            Delegate rest = Delegate.Remove(this[eventName], handler);

            if (rest is null)
            {
                this.handlers.Remove(eventName);
            }
            else
            {
                this.handlers[eventName] = rest;
            }
        }

        /// <summary>Calls each handler of the event; a failing handler does not stop the others.</summary>
        public void Raise(string eventName, params object[] args)
        {
            Delegate handler = this[eventName];

            if (handler is null)
            {
                return;
            }

            foreach (Delegate single in handler.GetInvocationList())
            {
                try
                {
                    single.DynamicInvoke(args);
                }
                catch (System.Reflection.TargetInvocationException)
                {
                    // A failing automation handler must not affect the instrument.
                }
            }
        }
    }

    /// <summary>Named values that automation clients attach to an instrument.</summary>
    [Serializable]
    public class CustomPropertyCollection : IViCustomProperties
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        [field: NonSerialized]
        public event Action<string> PropertyChanged;

        public int Count => this.values.Count;

        public object this[string name]
        {
            get
            {
                this.values.TryGetValue(name, out object value);
                return value;
            }

            set
            {
                this.values[name] = value;
                this.PropertyChanged?.Invoke(name);
            }
        }
    }

    /// <summary>The automation view of an instrument's position, read from and written to its ClientPosition.</summary>
    public class InstrumentPosition : IRectangle
    {
        private readonly Func<Rectangle> getter;
        private readonly Action<Rectangle> setter;

        public InstrumentPosition(Func<Rectangle> getter, Action<Rectangle> setter)
        {
            this.getter = getter;
            this.setter = setter;
        }

        public int Left
        {
            get => this.getter().Left;
            set => this.setter(new Rectangle(value, this.Top, this.Width, this.Height));
        }

        public int Top
        {
            get => this.getter().Top;
            set => this.setter(new Rectangle(this.Left, value, this.Width, this.Height));
        }

        public int Width
        {
            get => this.getter().Width;
            set => this.setter(new Rectangle(this.Left, this.Top, value, this.Height));
        }

        public int Height
        {
            get => this.getter().Height;
            set => this.setter(new Rectangle(this.Left, this.Top, this.Width, value));
        }
    }
}
