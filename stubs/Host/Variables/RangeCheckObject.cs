// Stand-in for the host framework: checks the value of a variable manager against a range.
using System;
using torneTec.Common.Automation.Enums;
using torneTec.Common.VariableAccessLib;
using torneTec.Visualization.Instruments;

namespace torneTec.Visualization.Automation.Internal
{
    /// <summary>
    /// Compares the source value of the owner's variable manager with the variable's min/max
    /// (UseVariableRange) or with a custom range, and reports the <see cref="RangeCheckState"/>.
    /// A change of the state calls <see cref="IRangeCheckOwner.RangeCheckStateChanged"/>.
    /// </summary>
    [Serializable]
    public class RangeCheckObject : IRangeBaseInternal, IRangeBaseVariableDependentInternal, IViRangeCheck
    {
        private readonly IRangeCheckOwner owner;
        private readonly IModifiedReciever modifiedReceiver;
        private bool useVariableRange = true;
        private double rangeMinSource;
        private double rangeMaxSource = 100.0;
        private double rangeMinConverted;
        private double rangeMaxConverted = 100.0;
        private RangeCheckState state = RangeCheckState.Valid;
        [NonSerialized]
        private VariableManagerBase subscribedManager;

        public RangeCheckObject(IRangeCheckOwner owner, IModifiedReciever modifiedReceiver)
        {
            this.owner = owner;
            this.modifiedReceiver = modifiedReceiver;
        }

        /// <summary>Set while the owner loads; changes are then not reported as modifications.</summary>
        public bool Deserialized { get; set; }

        public RangeCheckState RangeCheckState
        {
            get
            {
                this.Subscribe();
                return this.state;
            }
        }

        public bool UseVariableRange
        {
            get => this.useVariableRange;
            set
            {
                if (this.useVariableRange != value)
                {
                    this.useVariableRange = value;
                    this.OnRangeChanged();
                }
            }
        }

        double IRangeBaseInternal.RangeMinSource
        {
            get => this.rangeMinSource;
            set
            {
                this.rangeMinSource = value;
                this.rangeMinConverted = this.ToConverted(value);
                this.OnRangeChanged();
            }
        }

        double IRangeBaseInternal.RangeMaxSource
        {
            get => this.rangeMaxSource;
            set
            {
                this.rangeMaxSource = value;
                this.rangeMaxConverted = this.ToConverted(value);
                this.OnRangeChanged();
            }
        }

        double IRangeBaseInternal.RangeMinConverted
        {
            get => this.rangeMinConverted;
            set
            {
                this.rangeMinConverted = value;
                this.rangeMinSource = this.ToSource(value);
                this.OnRangeChanged();
            }
        }

        double IRangeBaseInternal.RangeMaxConverted
        {
            get => this.rangeMaxConverted;
            set
            {
                this.rangeMaxConverted = value;
                this.rangeMaxSource = this.ToSource(value);
                this.OnRangeChanged();
            }
        }

        /// <summary>Subscribes to the owner's variable manager and computes the state.</summary>
        public void InitRangeCheckObject()
        {
            this.Subscribe();
            this.state = this.Compute();
        }

        /// <summary>Computes the state again; a change is reported to the owner.</summary>
        public void UpdateState()
        {
            this.Subscribe();
            var newState = this.Compute();
            if (newState != this.state)
            {
                this.state = newState;
                this.owner?.RangeCheckStateChanged();
            }
        }

        private RangeCheckState Compute()
        {
            var manager = this.owner?.VariableManager;
            var access = manager as IValueAccessAsDouble;
            if (manager == null || !manager.IsConnected || access == null || !access.IsSourceSupported)
            {
                return RangeCheckState.Valid;
            }

            double value = access.SourceValue;
            double min = this.rangeMinSource;
            double max = this.rangeMaxSource;
            if (this.useVariableRange)
            {
                var info = manager.GetVariableInfo();
                min = info?.Min ?? double.MinValue;
                max = info?.Max ?? double.MaxValue;
            }

            if (value < min)
            {
                return RangeCheckState.Underflow;
            }

            return value > max ? RangeCheckState.Overflow : RangeCheckState.Valid;
        }

        private void OnRangeChanged()
        {
            if (!this.Deserialized)
            {
                this.modifiedReceiver?.SetModified();
            }

            this.UpdateState();
        }

        private void Subscribe()
        {
            var manager = this.owner?.VariableManager;
            if (manager == this.subscribedManager)
            {
                return;
            }

            if (this.subscribedManager != null)
            {
                this.subscribedManager.ValueChanged -= this.OnManagerChanged;
                this.subscribedManager.VariableChanged -= this.OnManagerChanged;
            }

            this.subscribedManager = manager;
            if (manager != null)
            {
                manager.ValueChanged += this.OnManagerChanged;
                manager.VariableChanged += this.OnManagerChanged;
            }
        }

        private void OnManagerChanged(object sender, EventArgs e) => this.UpdateState();

        private double ToConverted(double source) => this.Variable()?.ToConverted(source) ?? source;

        private double ToSource(double converted) => this.Variable()?.ToSource(converted) ?? converted;

        private PlatformVariable Variable() => this.owner?.VariableManager?.GetVariableInfo() as PlatformVariable;
    }
}
