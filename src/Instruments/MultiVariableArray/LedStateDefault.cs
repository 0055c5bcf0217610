/*
 * Holds the default look of one LED cell in a variable array: a base color, optional text, and
 * blink settings kept in a blinking state provider. COM callers use the explicit
 * IViDefaultLedState members. These move the call to the STA thread when needed, check that the
 * owning cell is valid, and then forward to IDefaultLedStateInternal members, which convert
 * integer colors and ignore null text before setting the public properties. Each public setter
 * marks the instrument modified, invalidates the owning cell and raises PropertyChanged.
 * Serialization writes version 2. Older streams have no provider, so OnDeserialization creates one
 * if needed and, in either case, attaches the Invalidate callback. Draw paints the blink color or
 * the base color.
 */
using torneTec.Common.Automation;
using torneTec.Visualization.Automation;
using torneTec.Visualization.Automation.Internal;
using torneTec.Visualization.Instruments.Misc;
using torneTec.Visualization.Instruments.MultiVariableArray.Properties;
using torneTec.Visualization.PropertyGrid;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Windows.Automation;
using System.Windows.Forms;
using Visualization.ExtensionMethods;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
	/// <summary>
	/// Implements a variable array led state based on default properties.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[ComVisible(true)]
	[ComDefaultInterface(typeof(IViDefaultLedState))]
	[ClassInterface(ClassInterfaceType.None)]
	public class LedStateDefault : MarshalByRefObject, IViDefaultLedState, ISerializable, IDrawingItem, IDefaultLedStateInternal, INotifyPropertyChanged, IDeserializationCallback
	{
		/// <summary>
		/// Per-instance invoker; its InvokeRequired decides whether a COM call is re-dispatched
		/// through Call or handled directly on the current thread.
		/// </summary>
		private STAInvoker m_STAInvoker = new STAInvoker();

		/// <summary>
		/// Owning cell, set by both constructors; it supplies validity, the variable array, the row
		/// foreground color and the label font, and receives Invalidate calls.
		/// </summary>
		private readonly LedValueCell ledValueCell;

		/// <summary>
		/// Not readonly because the deserialization constructor may leave it null for version 1
		/// data, and OnDeserialization then assigns a new provider.
		/// </summary>
		private torneTec.Visualization.Instruments.Misc.BlinkingStateProvider blinkingStateProvider;
		/// <summary>
		/// Default base color for new instances; the deserialization constructor overwrites it with
		/// the stored value.
		/// </summary>
		private Color color = Color.DarkGray;
		private bool showText;
		private string text = Resources.LedDefaultText;

		//COM

		int IViDefaultLedState.BlinkingColor
		{
			get
			{
				if (m_STAInvoker.InvokeRequired)
				{
					// The string must match the metadata name of the explicit interface accessor
					// exactly; if the namespace, interface or property is renamed, CreateDelegate
					// fails to bind and throws at runtime.
					var function = (STAInvoker.STACallWrapper<int>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<int>), this, "torneTec.Visualization.Automation.IViDefaultLedState.get_BlinkingColor");
					return m_STAInvoker.Call(function);
				}
				else
				{
					// The flag is created before the validity check and disposed by the using
					// block, even when the COMException below is thrown.
					using (var flag = new AutomationFlag(true))
					{
						// Validity comes from the owning cell; an invalid cell surfaces to COM
						// clients as a COMException rather than a stale value.
						if (IsValid)
							return ((IDefaultLedStateInternal)this).BlinkingColor;
						throw new COMException("Object is invalid.");
					}
				}
			}
			set
			{
				if (m_STAInvoker.InvokeRequired)
				{
					// Setters use the void wrapper and pass the value through Call, so the same
					// accessor runs again on the invoker's thread.
					var function = (STAInvoker.STACallWrapperVoid<int>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<int>), this, "torneTec.Visualization.Automation.IViDefaultLedState.set_BlinkingColor");
					m_STAInvoker.Call(function, value);
					return;
				}
				else
				{
					using (var flag = new AutomationFlag(true))
					{
						if (IsValid)
							((IDefaultLedStateInternal)this).BlinkingColor = value;
						else
							throw new COMException("Object is invalid.");
					}
				}
			}
		}

		/// <summary>
		/// Same dispatch, validity check and forwarding pattern as BlinkingColor, carrying a bool.
		/// </summary>
		bool IViDefaultLedState.BlinkingEnabled
		{
			get
			{
				if (m_STAInvoker.InvokeRequired)
				{
					var function = (STAInvoker.STACallWrapper<bool>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<bool>), this, "torneTec.Visualization.Automation.IViDefaultLedState.get_BlinkingEnabled");
					return m_STAInvoker.Call(function);
				}
				else
				{
					using (var flag = new AutomationFlag(true))
					{
						if (IsValid)
							return ((IDefaultLedStateInternal)this).BlinkingEnabled;
						throw new COMException("Object is invalid.");
					}
				}
			}
			set
			{
				if (m_STAInvoker.InvokeRequired)
				{
					var function = (STAInvoker.STACallWrapperVoid<bool>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<bool>), this, "torneTec.Visualization.Automation.IViDefaultLedState.set_BlinkingEnabled");
					m_STAInvoker.Call(function, value);
					return;
				}
				else
				{
					using (var flag = new AutomationFlag(true))
					{
						if (IsValid)
							((IDefaultLedStateInternal)this).BlinkingEnabled = value;
						else
							throw new COMException("Object is invalid.");
					}
				}
			}
		}

		/// <summary>
		/// Interval in milliseconds, forwarded unchanged; there is no range check on this path.
		/// </summary>
		int IViDefaultLedState.BlinkingInterval
		{
			get
			{
				if (m_STAInvoker.InvokeRequired)
				{
					var function = (STAInvoker.STACallWrapper<int>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<int>), this, "torneTec.Visualization.Automation.IViDefaultLedState.get_BlinkingInterval");
					return m_STAInvoker.Call(function);
				}
				else
				{
					using (var flag = new AutomationFlag(true))
					{
						if (IsValid)
							return ((IDefaultLedStateInternal)this).BlinkingInterval;
						throw new COMException("Object is invalid.");
					}
				}
			}
			set
			{
				if (m_STAInvoker.InvokeRequired)
				{
					var function = (STAInvoker.STACallWrapperVoid<int>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<int>), this, "torneTec.Visualization.Automation.IViDefaultLedState.set_BlinkingInterval");
					m_STAInvoker.Call(function, value);
					return;
				}
				else
				{
					using (var flag = new AutomationFlag(true))
					{
						if (IsValid)
							((IDefaultLedStateInternal)this).BlinkingInterval = value;
						else
							throw new COMException("Object is invalid.");
					}
				}
			}
		}

		/// <summary>
		/// COM colors are OLE integers; the internal member converts and clamps them.
		/// </summary>
		int IViDefaultLedState.Color
		{
			get
			{
				if (m_STAInvoker.InvokeRequired)
				{
					var function = (STAInvoker.STACallWrapper<int>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<int>), this, "torneTec.Visualization.Automation.IViDefaultLedState.get_Color");
					return m_STAInvoker.Call(function);
				}
				else
				{
					using (var flag = new AutomationFlag(true))
					{
						if (IsValid)
							return ((IDefaultLedStateInternal)this).Color;
						throw new COMException("Object is invalid.");
					}
				}
			}
			set
			{
				if (m_STAInvoker.InvokeRequired)
				{
					var function = (STAInvoker.STACallWrapperVoid<int>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<int>), this, "torneTec.Visualization.Automation.IViDefaultLedState.set_Color");
					m_STAInvoker.Call(function, value);
					return;
				}
				else
				{
					using (var flag = new AutomationFlag(true))
					{
						if (IsValid)
							((IDefaultLedStateInternal)this).Color = value;
						else
							throw new COMException("Object is invalid.");
					}
				}
			}
		}

		/// <summary>
		/// A null string from COM passes through here and is then ignored by the internal Text
		/// setter.
		/// </summary>
		string IViDefaultLedState.Text
		{
			get
			{
				if (m_STAInvoker.InvokeRequired)
				{
					var function = (STAInvoker.STACallWrapper<string>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<string>), this, "torneTec.Visualization.Automation.IViDefaultLedState.get_Text");
					return m_STAInvoker.Call(function);
				}
				else
				{
					using (var flag = new AutomationFlag(true))
					{
						if (IsValid)
							return ((IDefaultLedStateInternal)this).Text;
						throw new COMException("Object is invalid.");
					}
				}
			}
			set
			{
				if (m_STAInvoker.InvokeRequired)
				{
					var function = (STAInvoker.STACallWrapperVoid<string>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<string>), this, "torneTec.Visualization.Automation.IViDefaultLedState.set_Text");
					m_STAInvoker.Call(function, value);
					return;
				}
				else
				{
					using (var flag = new AutomationFlag(true))
					{
						if (IsValid)
							((IDefaultLedStateInternal)this).Text = value;
						else
							throw new COMException("Object is invalid.");
					}
				}
			}
		}

		/// <summary>
		/// Maps to ShowText through the internal TextVisible member.
		/// </summary>
		bool IViDefaultLedState.TextVisible
		{
			get
			{
				if (m_STAInvoker.InvokeRequired)
				{
					var function = (STAInvoker.STACallWrapper<bool>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<bool>), this, "torneTec.Visualization.Automation.IViDefaultLedState.get_TextVisible");
					return m_STAInvoker.Call(function);
				}
				else
				{
					using (var flag = new AutomationFlag(true))
					{
						if (IsValid)
							return ((IDefaultLedStateInternal)this).TextVisible;
						throw new COMException("Object is invalid.");
					}
				}
			}
			set
			{
				if (m_STAInvoker.InvokeRequired)
				{
					var function = (STAInvoker.STACallWrapperVoid<bool>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<bool>), this, "torneTec.Visualization.Automation.IViDefaultLedState.set_TextVisible");
					m_STAInvoker.Call(function, value);
					return;
				}
				else
				{
					using (var flag = new AutomationFlag(true))
					{
						if (IsValid)
							((IDefaultLedStateInternal)this).TextVisible = value;
						else
							throw new COMException("Object is invalid.");
					}
				}
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LedStateDefault"/> class.
		/// </summary>
		/// <param name="owner">The containing led cell.</param>
		public LedStateDefault(LedValueCell owner)
		{
			// Must be assigned before the next line, because VariableArray reads the array through
			// ledValueCell.
			this.ledValueCell = owner;
			blinkingStateProvider = new BlinkingStateProvider(VariableArray.Instrument);
			// Passes Invalidate as a callback so the provider can make the cell repaint when the
			// blink phase changes.
			blinkingStateProvider.Initialize(Invalidate);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LedStateDefault"/> class.
		/// </summary>
		/// <param name="info">The serialization info.</param>
		/// <param name="context">The streaming context.</param>
		protected LedStateDefault(SerializationInfo info, StreamingContext context)
		{
			// Keys must match those written in GetObjectData; a missing key makes the
			// SerializationInfo getter throw.
			ledValueCell = info.GetValue<LedValueCell>("Owner");
			color = info.GetValue<Color>("Color");
			showText = info.GetBoolean("ShowText");
			text = info.GetString("Text");

            // Version 1 streams have no provider entry, so the field stays null here and
            // OnDeserialization creates it after the whole object graph is restored.
            var version = info.GetValue<int>("LedStateDefaultVersion");
            if (version > 1)
            {
                blinkingStateProvider = info.GetValue<BlinkingStateProvider>("BlinkingStateProvider");
            }
        }

        /// <summary>
        /// Gets or sets the color for the led if blinking is enabled.
        /// </summary>
        [VariableArrayCategory("VARIABLEARRAY_DISPLAYNAME_LED_DEFAULTSTATE", 0)]
        [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_BLINKINGCOLOR")]
        [VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_BLINKINGCOLOR")]
        [SortOrder(0)]
        [AlphaChannelSupported]
        [HelpID("torneTec.Visualization.Instruments.MultiVariableArray.BlinkingColor")]
        public Color BlinkingColor
        {
            get
            {
                return blinkingStateProvider.BlinkingColor;
            }
            set
            {
                // Side effects run only on a real change; assigning the current color is a no-op.
                if (blinkingStateProvider.BlinkingColor != value)
                {
                    blinkingStateProvider.BlinkingColor = value;
                    SetModified();
                    Invalidate();
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating if the cell shall blink.
        /// </summary>
        [VariableArrayCategory("VARIABLEARRAY_DISPLAYNAME_LED_DEFAULTSTATE", 0)]
        [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_BLINKINGENABLED")]
        [VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_BLINKINGENABLED")]
        [SortOrder(-2)]
        [HelpID("torneTec.Visualization.Instruments.MultiVariableArray.BlinkingEnabled")]
        public bool BlinkingEnabled
        {
            get
            {
                return blinkingStateProvider.BlinkingEnabled;
            }
            set
            {
                // No equality check here, so assigning the current value still invalidates, marks
                // the instrument modified and raises PropertyChanged.
                blinkingStateProvider.BlinkingEnabled = value;
                Invalidate();
                SetModified();
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the blinking interval in ms.
        /// </summary>
        [VariableArrayCategory("VARIABLEARRAY_DISPLAYNAME_LED_DEFAULTSTATE", 0)]
        [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_BLINKINGINTERVAL")]
        [VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_BLINKINGINTERVAL")]
        [SortOrder(-1)]
        [HelpID("torneTec.Visualization.Instruments.MultiVariableArray.BlinkingInterval")]
        [Unit("ms")]
        public int BlinkingInterval
        {
            get
            {
                return blinkingStateProvider.BlinkingInterval;
            }
            set
            {
                // The value is stored without validation in this class, and, as with
                // BlinkingEnabled, the side effects run even when the value is unchanged.
                blinkingStateProvider.BlinkingInterval = value;
                Invalidate();
                SetModified();
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The current color of the led.
        /// </summary>
        [VariableArrayCategory("VARIABLEARRAY_DISPLAYNAME_LED_DEFAULTSTATE", 0)]
        [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_LEDSTATE_COLOR")]
        [VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_LEDSTATE_COLOR")]
		[SortOrder(1)]
        [HelpID(503332882)]
        public Color Color
        {
            get => color;
            set
            {
                // Color equality compares ARGB values and name information, so the same visible
                // color created in another way can still count as a change.
                if (color != value)
                {
                    color = value;
                    SetModified();
                    Invalidate();
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets if the text in the led visible.
        /// </summary>
        [VariableArrayCategory("VARIABLEARRAY_DISPLAYNAME_LED_DEFAULTSTATE", 0)]
        [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_LEDSTATE_SHOWTEXT")]
        [VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_LEDSTATE_SHOWTEXT_DEFAULT")]
        [SortOrder(-2)]
        [HelpID(503332883)]
        public bool ShowText
        {
            get => showText;
            set
            {
                // Toggling text visibility repaints the cell because Draw passes an empty string
                // when this is false.
                if (showText != value)
                {
                    showText = value;
                    Invalidate();
                    SetModified();
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the text in the led.
        /// </summary>
        [VariableArrayCategory("VARIABLEARRAY_DISPLAYNAME_LED_DEFAULTSTATE", 0)]
        [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_LEDSTATE_TEXT")]
        [VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_LEDSTATE_TEXT_DEFAULT")]
        [SortOrder(-3)]
        [DependencyInvokeBinding("ShowText", true)]
        [HelpID(503332884)]
        public string Text
        {
            get => text;
            set
            {
                // String inequality compares contents, so assigning an equal string raises no
                // event.
                if (text != value)
                {
                    text = value;
                    Invalidate();
                    SetModified();
                    OnPropertyChanged();
                }
            }
        }

        #region IDefaultLedStateInternal

        int IDefaultLedStateInternal.Color
        {
            // Returns a BGR-ordered integer; for example, Color.Red gives 0x0000FF.
            get => ColorTranslator.ToOle(Color);
            // The input is clamped to 0..0xFFFFFF before conversion. For example, -5 becomes 0
            // (black), and 0x1000000 or any value with high flag bits becomes 0xFFFFFF (white).
            // The result is always opaque.
            set => Color = ColorTranslator.FromOle(Math.Min(0xFFFFFF, Math.Max(0, value)));
        }

        string IDefaultLedStateInternal.Text
        {
            get => Text;
            set
            {
                // A null value is ignored and the previous text is kept; an empty string is
                // accepted.
                if (value != null)
                {
                    Text = value;
                }
            }
        }

        bool IDefaultLedStateInternal.TextVisible
        {
            get => ShowText;
            set => ShowText = value;
        }

        #endregion IDefaultLedStateInternal

        /// <summary>
        /// Resolved through the owner on each access; the constructor and OnDeserialization use it
        /// to reach the instrument for the provider.
        /// </summary>
        internal MultiVarArray VariableArray
        {
            get { return ledValueCell.VariableArray; }
        }

        /// <summary>
        /// Mirrors the owner's validity; every COM accessor checks it before forwarding.
        /// </summary>
        private bool IsValid
        {
            get { return ledValueCell.IsValid; }
        }

        /// <inheritdoc />
        bool IDefaultLedStateInternal.BlinkingEnabled
        {
            get
            {
                return BlinkingEnabled;
            }
            set
            {
                BlinkingEnabled = value;
            }
        }

        /// <inheritdoc />
        int IDefaultLedStateInternal.BlinkingColor
        {
            get
            {
                // Uses the ConvertColorToOBGR extension rather than ColorTranslator, and unlike
                // Color no clamping is applied on the way in.
                return BlinkingColor.ConvertColorToOBGR();
            }
            set
            {
                BlinkingColor = value.ConvertOBGRToColor();
            }
        }

        /// <inheritdoc />
        int IDefaultLedStateInternal.BlinkingInterval
        {
            get
            {
                return BlinkingInterval;
            }
            set
            {
                // Goes through the public setter, so COM writes trigger the same invalidate,
                // modified and notify steps.
                BlinkingInterval = value;
            }
        }

        /// <inheritdoc/>
        public void Draw(PaintEventArgs e, Rectangle bounds)
        {
            Color color;
            // The blink color is used only while blinking is enabled and the provider reports the
            // blink phase as active; otherwise the base color is painted.
            if (BlinkingEnabled && blinkingStateProvider.IsLedCurrentlyBlinking)
            {
                color = BlinkingColor;
            }
            else
            {
                color = this.color;
            }
            // Text is drawn only when showText is set, using the row's foreground color and the
            // array's label font.
            LedDrawingHelper.Draw(e, bounds, color, showText ? text : string.Empty, ledValueCell.Row.ForegroundColor, ledValueCell.VariableArray.FontProvider.LabelFont);
        }

        /// <inheritdoc/>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Version 2 tells the deserialization constructor to read the BlinkingStateProvider
            // entry.
            info.AddValue("LedStateDefaultVersion", 2);
            info.AddValue("Owner", ledValueCell);
            info.AddValue("Color", color);
            info.AddValue("ShowText", showText);
            info.AddValue("Text", text);
            // The provider is stored as one object; its blink color, enabled flag and interval
            // have no separate entries here.
            info.AddValue("BlinkingStateProvider", blinkingStateProvider);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // Returns a fixed localized label, so the property grid shows the same text for every
            // instance.
            return Resources.VARIABLEARRAY_DISPLAYNAME_LED_DEFAULTSTATE;
        }

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">The name of the changed property.</param>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // CallerMemberName supplies the calling property's name, for example "Color" when
            // called from the Color setter.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raised when the value of an object has been changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void Invalidate()
        {
            // Null-conditional, so calls made while no owner is set do nothing.
            ledValueCell?.Invalidate();
        }

        private void SetModified()
        {
            // Both the owner and its instrument may be null, in which case nothing is marked
            // modified.
            ledValueCell?.Instrument?.SetModified();
        }

        /// <summary>
        /// Called when this object is being deserialized.
        /// </summary>
        /// <param name="sender">The object where this interface has been called.</param>
        /// <seealso cref="System.Runtime.Serialization"/>
        /// <seealso cref="IDeserializationCallback"/>
        public void OnDeserialization(object sender)
        {
            //blinkingStateProvider is null, if the version of the serialization was lower than "2".
            blinkingStateProvider ??= new BlinkingStateProvider(VariableArray.Instrument);

            // Runs for both old and new streams, so a provider restored from a version 2 stream
            // also gets the Invalidate callback attached.
            blinkingStateProvider.Initialize(Invalidate);
        }
    }
}
