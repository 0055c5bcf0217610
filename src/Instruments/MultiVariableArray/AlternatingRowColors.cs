/*
 * Holds the on/off switch and the two foreground/background color pairs used to shade alternate
 * rows of a variable-array instrument. It exposes them to the property grid, to COM automation and
 * to binary serialization. Every write, whatever its entry point, ends in one of the five public
 * property setters. Each setter ignores an unchanged value and otherwise stores it, raises
 * PropertyChanged, redraws the instrument's row array and marks the instrument modified. COM calls
 * enter through IViAlternatingColors, which marshals through the STAInvoker when required, refuses
 * to run when IsValid is false, and converts colors to and from OLE integers through
 * IAlternatingColorsInternal.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;
using torneTec.Visualization.Automation;
using torneTec.Visualization.Automation.Internal;
using torneTec.Common.Automation;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    /// <summary>
    /// Represents the alternating row colors of a VariableArray instrument.
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [ComDefaultInterfaceAttribute(typeof(IViAlternatingColors))]
    [ClassInterface(ClassInterfaceType.None)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class AlternatingRowColors : MarshalByRefObject, IViAlternatingColors, INotifyPropertyChanged, ISerializable, IAlternatingColorsInternal
    {
        #region Members

        /// <summary>
        /// Created by its initializer for every instance, including deserialized ones, because
        /// field initializers run before the serialization constructor body too. GetObjectData
        /// never stores it, and every IViAlternatingColors accessor consults it before doing
        /// anything else.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        /// <summary>
        /// Backing fields start a new object with alternation off, window and control-text for the
        /// first pair, and control and control-text for the second. The setters compare against
        /// these, so deserialized values equal to them cause no side effects.
        /// </summary>
        private bool enabled = false;
        private Color firstBackgroundColor = SystemColors.Window;
        private Color firstForegroundColor = SystemColors.ControlText;
        private Color secondBackgroundColor = SystemColors.Control;
        private Color secondForegroundColor = SystemColors.ControlText;

        #endregion

        #region Construction and serialization

        /// <summary>
        /// Initializes a new instance of the <see cref="AlternatingRowColors"/> class.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        public AlternatingRowColors(VariableArrayInstrument instrument)
        {
            // The instrument is this object's only link outward: IsValid, Invalidate and
            // SetModified all go through it, and each tolerates null, so with a null instrument
            // every COM accessor throws "Object is invalid."
            Instrument = instrument;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AlternatingRowColors"/> class from serialized data.
        /// </summary>
        /// <param name="info">Serialized data</param>
        /// <param name="context">Streaming context</param>
        protected AlternatingRowColors(SerializationInfo info, StreamingContext context)
        {
            // Instrument is restored before the colors because the property setters below reach
            // Invalidate and SetModified through it; each key must match the name written in
            // GetObjectData.
            Instrument = info.GetValue<VariableArrayInstrument>("Instrument");

            // Assigning through the properties rather than the fields runs the setters' side
            // effects, so any color that differs from its field default raises PropertyChanged,
            // redraws the row array and marks the instrument modified during deserialization.
            FirstBackgroundColor = info.GetValue<Color>("FirstBackgroundColor");
            FirstForegroundColor = info.GetValue<Color>("FirstForegroundColor");
            SecondBackgroundColor = info.GetValue<Color>("SecondBackgroundColor");
            SecondForegroundColor = info.GetValue<Color>("SecondForegroundColor");

            // SerializationInfo looks values up by name, so reading Enabled last only decides the
            // order in which setter side effects fire, not which value is found.
            Enabled = info.GetBoolean("Enabled");
        }

        #endregion

        #region Properties


        /// <summary>
        /// Gets or sets a value indicating whether alternating colors are enabled for a instrument.
        /// </summary>
        [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_Enabled")]
        [VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_Enabled")]
        [torneTec.Visualization.PropertyGrid.SortOrder(int.MaxValue)]
        [torneTec.Visualization.HelpID(503460197)]
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                // Equal values return early, so reassigning the current value raises no event,
                // causes no redraw and leaves the instrument unmodified.
                if (enabled != value)
                {
                    enabled = value;
                    // Unlike the color setters, this one redraws before notifying, and it notifies
                    // with an empty name, which under INotifyPropertyChanged means every property
                    // changed, so listeners also re-read the four colors whose attributes name
                    // Enabled.
                    Invalidate();
                    OnPropertyChanged(string.Empty);
                    // SetModified runs last, after the redraw and the event, and is skipped when
                    // there is no instrument.
                    Instrument?.SetModified();
                }
            }
        }

        /// <summary>
        /// Gets or sets the background color of the first alternating color.
        /// </summary>
        [torneTec.Visualization.PropertyGrid.DependencyInvokeBinding("Enabled", true)]
        [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_FirstBackgroundColor")]
        [VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_FirstBackgroundColor")]
        [torneTec.Visualization.PropertyGrid.SortOrder(int.MaxValue - 3)]
        [torneTec.Visualization.HelpID(503460198)]
        public Color FirstBackgroundColor
        {
            // Among the SortOrder values, the two background colors get the lowest (MaxValue - 4
            // and - 3), the two foreground colors the next (- 2 and - 1), and Enabled the highest.
            get { return firstBackgroundColor; }
            set
            {
                // Color's == compares name and known-color state as well as ARGB, so replacing
                // SystemColors.Window with an unnamed color of the same ARGB still counts as a
                // change and runs every step below.
                if (firstBackgroundColor != value)
                {
                    firstBackgroundColor = value;
                    // Each color setter notifies with its own property name, then redraws, then
                    // marks the instrument modified; the other three color setters repeat exactly
                    // this sequence.
                    OnPropertyChanged("FirstBackgroundColor");
                    Invalidate();
                    Instrument?.SetModified();
                }
            }
        }

        /// <summary>
        /// Gets or sets the foreground color of the first alternating color.
        /// </summary>
        [torneTec.Visualization.PropertyGrid.DependencyInvokeBinding("Enabled", true)]
        [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_FirstForegroundColor")]
        [VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_FirstForegroundColor")]
        [torneTec.Visualization.PropertyGrid.SortOrder(int.MaxValue - 1)]
        [torneTec.Visualization.HelpID(503460199)]
        public Color FirstForegroundColor
        {
            get { return firstForegroundColor; }
            set
            {
                if (firstForegroundColor != value)
                {
                    firstForegroundColor = value;
                    // A named notification here lets listeners bound only to this color refresh
                    // without re-reading the others.
                    OnPropertyChanged("FirstForegroundColor");
                    Invalidate();
                    Instrument?.SetModified();
                }
            }
        }

        /// <summary>
        /// Gets or sets the background color of the second alternating color.
        /// </summary>
        [torneTec.Visualization.PropertyGrid.DependencyInvokeBinding("Enabled", true)]
        [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_SecondBackgroundColor")]
        [VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_SecondBackgroundColor")]
        [torneTec.Visualization.PropertyGrid.SortOrder(int.MaxValue - 4)]
        [torneTec.Visualization.HelpID(503460200)]
        public Color SecondBackgroundColor
        {
            get { return secondBackgroundColor; }
            set
            {
                if (secondBackgroundColor != value)
                {
                    secondBackgroundColor = value;
                    // Same guard and order as the first pair; the row array is redrawn even when
                    // Enabled is false.
                    OnPropertyChanged("SecondBackgroundColor");
                    Invalidate();
                    Instrument?.SetModified();
                }
            }
        }

        /// <summary>
        /// Gets or sets the foreground color of the second alternating color.
        /// </summary>
        [torneTec.Visualization.PropertyGrid.DependencyInvokeBinding("Enabled", true)]
        [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_SecondForegroundColor")]
        [VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_SecondForegroundColor")]
        [torneTec.Visualization.PropertyGrid.SortOrder(int.MaxValue - 2)]
        [torneTec.Visualization.HelpID(503460201)]
        public Color SecondForegroundColor
        {
            get { return secondForegroundColor; }
            set
            {
                if (secondForegroundColor != value)
                {
                    secondForegroundColor = value;
                    // Last of the four identical color setters; any change to the shared sequence
                    // has to be made in all four.
                    OnPropertyChanged("SecondForegroundColor");
                    Invalidate();
                    Instrument?.SetModified();
                }
            }
        }

        #endregion
        #region IAlternatingColorsInternal Member

        /// <summary>
        /// These explicit members route through the public properties rather than the fields, so
        /// COM writes get the same equality guard, event, redraw and modified flag as property-grid
        /// writes.
        /// </summary>
        bool IAlternatingColorsInternal.Enabled { get => Enabled; set => Enabled = value; }

        /// <summary>
        /// ColorTranslator.ToOle drops alpha and packs ordinary colors as 0x00BBGGRR. For example,
        /// ARGB (255, 0x12, 0x34, 0x56) becomes 0x00563412, and FromOle turns that back into an
        /// opaque color, so a semi-transparent color returns fully opaque. System colors such as
        /// the SystemColors.Window default become OLE system-color values instead of RGB.
        /// </summary>
        int IAlternatingColorsInternal.FirstBackgroundColor { get => ColorTranslator.ToOle(FirstBackgroundColor); set => FirstBackgroundColor = ColorTranslator.FromOle(value); }

        int IAlternatingColorsInternal.FirstForegroundColor { get => ColorTranslator.ToOle(FirstForegroundColor); set => FirstForegroundColor = ColorTranslator.FromOle(value); }

        int IAlternatingColorsInternal.SecondBackgroundColor { get => ColorTranslator.ToOle(SecondBackgroundColor); set => SecondBackgroundColor = ColorTranslator.FromOle(value); }

        int IAlternatingColorsInternal.SecondForegroundColor { get => ColorTranslator.ToOle(SecondForegroundColor); set => SecondForegroundColor = ColorTranslator.FromOle(value); }
        #endregion
        #region IViAlternatingColors interface
        #region Properties

        /// <summary>
        /// Each COM accessor has two paths. If the invoker reports InvokeRequired, the accessor
        /// wraps itself in a delegate found by its explicit-interface method name and returns
        /// whatever Call returns; otherwise it does the work directly. A name string that does not
        /// match makes CreateDelegate throw ArgumentException.
        /// </summary>
        bool IViAlternatingColors.Enabled
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<bool> stacaller = (STAInvoker.STACallWrapper<bool>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapper<bool>), this, "torneTec.Visualization.Automation.IViAlternatingColors.get_Enabled");
                    return m_STAInvoker.Call<bool>(stacaller);
                }

                // The AutomationFlag object is disposed on every exit from the block, including
                // when the COMException is thrown.
                using (new AutomationFlag(true))
                {
                    // IsValid is false when there is no instrument or the instrument reports
                    // itself invalid, so COM callers get a COMException instead of a value.
                    if (IsValid)
                        return ((IAlternatingColorsInternal)this).Enabled;
                    throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<bool> stacaller = (STAInvoker.STACallWrapperVoid<bool>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapperVoid<bool>), this, "torneTec.Visualization.Automation.IViAlternatingColors.set_Enabled");
                    // The value travels through Call, and the return that follows keeps the direct
                    // path below from also running.
                    m_STAInvoker.Call<bool>(stacaller, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    // The bool is forwarded unchanged; the internal member hands it to the public
                    // Enabled setter.
                    if (IsValid)
                        ((IAlternatingColorsInternal)this).Enabled = value;
                    else
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Returns the first background color as the OLE integer produced by the internal member's
        /// ToOle conversion.
        /// </summary>
        int IViAlternatingColors.FirstBackgroundColor
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<int> stacaller = (STAInvoker.STACallWrapper<int>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapper<int>), this, "torneTec.Visualization.Automation.IViAlternatingColors.get_FirstBackgroundColor");
                    return m_STAInvoker.Call<int>(stacaller);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                        return ((IAlternatingColorsInternal)this).FirstBackgroundColor;
                    throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<int> stacaller = (STAInvoker.STACallWrapperVoid<int>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapperVoid<int>), this, "torneTec.Visualization.Automation.IViAlternatingColors.set_FirstBackgroundColor");
                    m_STAInvoker.Call<int>(stacaller, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    // The incoming int goes through FromOle before reaching the Color setter: a
                    // high byte of 0x80 selects a system color from the low bits, and otherwise
                    // only the low 24 bits are used as RGB.
                    if (IsValid)
                        ((IAlternatingColorsInternal)this).FirstBackgroundColor = value;
                    else
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Same marshalling, validity check and OLE conversion as FirstBackgroundColor, for the
        /// first pair's text color.
        /// </summary>
        int IViAlternatingColors.FirstForegroundColor
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<int> stacaller = (STAInvoker.STACallWrapper<int>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapper<int>), this, "torneTec.Visualization.Automation.IViAlternatingColors.get_FirstForegroundColor");
                    return m_STAInvoker.Call<int>(stacaller);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                        return ((IAlternatingColorsInternal)this).FirstForegroundColor;
                    throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<int> stacaller = (STAInvoker.STACallWrapperVoid<int>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapperVoid<int>), this, "torneTec.Visualization.Automation.IViAlternatingColors.set_FirstForegroundColor");
                    m_STAInvoker.Call<int>(stacaller, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                        ((IAlternatingColorsInternal)this).FirstForegroundColor = value;
                    else
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Same path again, for the second pair's background color.
        /// </summary>
        int IViAlternatingColors.SecondBackgroundColor
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<int> stacaller = (STAInvoker.STACallWrapper<int>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapper<int>), this, "torneTec.Visualization.Automation.IViAlternatingColors.get_SecondBackgroundColor");
                    return m_STAInvoker.Call<int>(stacaller);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                        return ((IAlternatingColorsInternal)this).SecondBackgroundColor;
                    throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<int> stacaller = (STAInvoker.STACallWrapperVoid<int>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapperVoid<int>), this, "torneTec.Visualization.Automation.IViAlternatingColors.set_SecondBackgroundColor");
                    m_STAInvoker.Call<int>(stacaller, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                        ((IAlternatingColorsInternal)this).SecondBackgroundColor = value;
                    else
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Same path again, for the second pair's text color.
        /// </summary>
        int IViAlternatingColors.SecondForegroundColor
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<int> stacaller = (STAInvoker.STACallWrapper<int>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapper<int>), this, "torneTec.Visualization.Automation.IViAlternatingColors.get_SecondForegroundColor");
                    return m_STAInvoker.Call<int>(stacaller);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                        return ((IAlternatingColorsInternal)this).SecondForegroundColor;
                    throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<int> stacaller = (STAInvoker.STACallWrapperVoid<int>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapperVoid<int>), this, "torneTec.Visualization.Automation.IViAlternatingColors.set_SecondForegroundColor");
                    m_STAInvoker.Call<int>(stacaller, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                        ((IAlternatingColorsInternal)this).SecondForegroundColor = value;
                    else
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
        }
        #endregion
        #endregion


        /// <summary>
        /// Get-only and assigned once by either constructor, so the validity, redraw and modified
        /// targets stay fixed for the object's lifetime.
        /// </summary>
        private VariableArrayInstrument Instrument { get; }

        #region Internal methods

        /// <summary>
        /// Comparing with true turns a null instrument, which yields a null bool, into false.
        /// </summary>
        internal bool IsValid => Instrument?.IsValid == true;

        #endregion

        #region ISerializable Members

        /// <summary>
        /// Populates a SerializationInfo with the data needed to serialize the target object.
        /// </summary>
        /// <param name="info">The SerializationInfo to populate with data.</param>
        /// <param name="context">The destination (see StreamingContext) for this serialization.</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Version 1 is written with the values; the keys below must stay identical to the
            // names the serialization constructor reads.
            info.AddValue("Version", 1);

            info.AddValue("FirstBackgroundColor", FirstBackgroundColor);
            info.AddValue("FirstForegroundColor", FirstForegroundColor);
            info.AddValue("SecondBackgroundColor", SecondBackgroundColor);
            info.AddValue("SecondForegroundColor", SecondForegroundColor);

            info.AddValue("Enabled", Enabled);

            // The instrument is added to the same serialization data, and the constructor reads it
            // back under this key before the colors.
            info.AddValue("Instrument", Instrument);
        }

        #endregion

        #region INotifyPropertyChanged Member

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        /// <summary>
        /// Publishes the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName"> Name of the property.</param>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The null-conditional invoke reads the event field once, so a handler removed just
            // before the call cannot cause a NullReferenceException. Every caller in this class
            // passes a name explicitly, so CallerMemberName never supplies it here.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The redraw request is dropped silently when the instrument or its row array is null, so
        /// the setters still work on a detached object.
        /// </summary>
        private void Invalidate() => Instrument?.VariableRowArray?.Invalidate();
    }
}
