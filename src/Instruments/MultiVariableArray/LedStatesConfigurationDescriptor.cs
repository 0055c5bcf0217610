/*
 * Shows a LedStateList in the generic configuration dialog as a flat list of per-state
 * descriptors, with the owning cell's default state placed first. The constructor builds that list
 * and subscribes to the list's ListItemChanged event, whose handler rebuilds it. Add, delete and
 * move requests act on the LedStateList itself, and the descriptor list follows through that
 * event. Moves and deletes take effect only for entries that wrap a LedState contained in the
 * list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using torneTec.Visualization.PropertyGrid;

namespace torneTec.Visualization.Instruments.MultiVariableArray {
    /// <summary>
    /// Provides a representation of a collection of <see cref="LedState"/> objects when using
    /// the generic dialog <see cref="torneTec.Visualization.PropertyGrid.Dialogs.ConfigurationDialog"/>.
    /// </summary>
    public class LedStatesConfigurationDescriptor : ConfigurationCollectionDescriptor {
        /// <summary>
        /// Replaced as a whole by UpdateList and never edited in place.
        /// </summary>
        private IEnumerable<LedStateConfigurationDescriptor> ledStates;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="instance"></param>
        public LedStatesConfigurationDescriptor(object instance)
            : base(instance as LedStateList) {
            // Items is filled before the change handler is attached, so it is not empty before the
            // first notification.
            UpdateList();
            this.Instance.ListItemChanged += Instance_ListItemChanged;
        }

        #region ConfigurationCollectionDescriptor members

        /// <summary>
        /// Returns the <see cref="LedState"/> collection being browsed.
        /// </summary>
        public LedStateList Instance {
            get {
                return base.Instance as LedStateList;
            }
        }

        /// <summary>
        /// Returns a list of <see cref="LedStateConfigurationDescriptor"/> objects,
        /// each representing one <see cref="LedState"/> instance.
        /// </summary>
        public override IEnumerable<ConfigurationDescriptor> Items {
            get {
                return this.ledStates;
            }
        }

        /// <summary>
        /// Adds a new <see cref="LedState"/>.
        /// </summary>
        /// <param name="infoText">The parameter is not used.</param>
        public override void Add(ConfigurationCollectionAddElementInfo infoText) {
            // The list creates the new state. After construction, the descriptor list is refreshed
            // only through ListItemChanged.
            this.Instance.Add();
        }

        /// <summary>
        /// Delete an existing <see cref="LedState"/> object.
        /// </summary>
        /// <param name="descriptor">The descriptor representing the to be deleted LED. </param>
        public override void Delete(ConfigurationDescriptor descriptor) {
            var ledState = descriptor.Instance as LedState;
            // The Contains check passes over descriptors whose state belongs to another list.
            if (ledState != null && this.Instance.Contains(ledState)) {
                this.Instance.Remove(ledState);
            }
        }

        public override bool IsAddSupported() {
            return true;
        }

        public override bool IsDeletingSupported(ConfigurationDescriptor descriptor) {
            return descriptor.Instance is LedState;
        }

        public override bool IsMoveDownSupported(ConfigurationDescriptor descriptor) {
            var ledState = descriptor.Instance as LedState;
            // Example: with three states, the one at index 2 cannot move down because 2 is not
            // below Count - 1 = 2.
            return ledState != null && this.Instance.Contains(ledState) && this.Instance.IndexOf(ledState) < this.Instance.Count - 1;
        }

        public override bool IsMoveUpSupported(ConfigurationDescriptor descriptor) {
            var ledState = descriptor.Instance as LedState;
            return ledState != null && this.Instance.Contains(ledState) && this.Instance.IndexOf(ledState) > 0;
        }

        public override void MoveDown(ConfigurationDescriptor descriptor) {
            var ledState = descriptor.Instance as LedState;
            if (ledState != null) {
                // The position is looked up with IndexOf because the descriptor holds the state,
                // not its index.
                var index = this.Instance.IndexOf(ledState);
                this.Instance.MoveDown(index);
            }
        }

        public override void MoveUp(ConfigurationDescriptor descriptor) {
            var ledState = descriptor.Instance as LedState;
            if (ledState != null) {
                var index = this.Instance.IndexOf(ledState);
                this.Instance.MoveUp(index);
            }
        }

        #endregion


        #region Private members

        private void Instance_ListItemChanged(object sender, EventArgs eventArgs) {
            this.UpdateList();
        }

        private void UpdateList() {
            // The array is one longer than the list: slot 0 wraps the cell's DefaultState and slot
            // i+1 wraps state i. With two states it holds the default, state 0 and state 1.
            var descriptors = new LedStateConfigurationDescriptor[this.Instance.Count + 1];
            descriptors[0] = new LedStateConfigurationDescriptor(this.Instance.LedValueCell.DefaultState);
            for (var i = 0; i < this.Instance.Count; i++) {
                descriptors[i + 1] = new LedStateConfigurationDescriptor(this.Instance[i]);
            }
            this.ledStates = descriptors;
        }

        #endregion
    }

}
