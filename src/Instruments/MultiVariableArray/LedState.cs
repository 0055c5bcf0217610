/*
 * Holds one state of a multi-variable-array LED: a min/max value range with inclusive or exclusive
 * bounds in source and converted form, a color, optional text and blinking settings, which
 * together decide how a cell value is drawn. Automation clients reach it through the explicit
 * IViLedState members, which marshal onto the STA thread, check that the owning array is valid and
 * forward to the ILedStateInternal and range interfaces, which turn COM-friendly ints and strings
 * into calls on the public properties. Public setters raise PropertyChanged, mark the instrument
 * modified and request a redraw; all but the color and blinking setters also notify the owning
 * cell through StatePropertyChanged. Range events are wired by Initialize, which the constructors
 * call directly and which deserialization defers to OnDeserialization.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;
using System.Windows.Forms;

using torneTec.Common.Automation;
using torneTec.Common.VariableAccessLib;
using torneTec.Visualization;
using torneTec.Visualization.Automation;
using torneTec.Visualization.Automation.Internal;
using torneTec.Visualization.Instruments.Misc;
using torneTec.Visualization.PropertyGrid;

using static torneTec.Common.Automation.STAInvoker;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
   /// <summary>
   /// Class, that implements the entity of a LED-state. Together with <see cref="LedValueCell"/>,
   /// it's a combination to visualize a value as different colored LED.
   /// </summary>
   [Serializable]
   [ComVisible(true)]
   [ComDefaultInterface(typeof(torneTec.Visualization.Automation.IViLedState))]
   [ClassInterface(ClassInterfaceType.None)]
   public class LedState : MarshalByRefObject,
      IViLedState,
      ISerializable,
      IDeserializationCallback,
      IDrawingItem,
      INotifyPropertyChanged,
      ILedStateInternal,
      IRangeIncludeMinMaxInternal,
      IRangeBaseInternal
   {
      #region Fields
      /// <summary>
      /// Owning LED cell; it supplies the color manager, variable array, variable manager, row
      /// foreground color and the redraw and modified hooks, so nearly every member depends on it
      /// being set.
      /// </summary>
      private readonly LedValueCell ledValueCell;
      /// <summary>
      /// Holds blink color, enabled flag, interval and current blink phase; it is not readonly
      /// because version 1 and 2 streams carry none and OnDeserialization must create one
      /// afterwards.
      /// </summary>
      private BlinkingStateProvider blinkingStateProvider;
      /// <summary>
      /// Normal LED color; the Color setter keeps the owner's color manager in step by releasing
      /// the old value and adding the new one.
      /// </summary>
      private Color color;
      /// <summary>
      /// Minimum and maximum as source/converted value pairs; its change events drive UpdateState
      /// and PropertyChanged once Initialize has subscribed to them.
      /// </summary>
      private readonly SourceConvertedValueRange valueRange;
      private bool showText;
      /// <summary>
      /// Decides whether a call arrives off the STA thread and, if so, replays it there; every
      /// IViLedState member goes through it first.
      /// </summary>
      private STAInvoker m_STAInvoker = new STAInvoker();
      #endregion

      #region Construction and initialization

      /// <summary>
      /// Standard constructor for a <see cref="LedState"/>. It is externally controlled when members
      /// should be set or defaults should remain.
      /// </summary>
      /// <param name="owner">Which LED is the owner of this LED-state.</param>
      public LedState(LedValueCell owner)
      {
         // The owner must be assigned first because the color manager, the range's variable
         // manager and the blinking provider's instrument are all reached through it.
         ledValueCell = owner;
         // Takes a color from the owner's color manager and registers it at once, so the manager
         // counts it as used by this state.
         color = ledValueCell.LedStates.ColorManager.GetDefaultColor();
         ledValueCell.LedStates.ColorManager.AddColor(color);
         // Default range runs from 0 to 1 with identical source and converted values; includeMin
         // and includeMax keep their field defaults of true, so the state covers [0 - 1].
         valueRange = new SourceConvertedValueRange(0, 0, 1, 1, false);
         // Must follow the range assignment, since Initialize subscribes to the range's events and
         // hands it the variable manager.
         Initialize();
         // The provider gets the instrument and, through Initialize, the Invalidate callback, so
         // blink changes can trigger a redraw of the cell.
         blinkingStateProvider = new BlinkingStateProvider(VariableArray.Instrument);
         blinkingStateProvider.Initialize(Invalidate);
      }

      /// <summary>
      /// Construct a <see cref="LedState"/> from given values.
      /// </summary>
      public LedState(LedValueCell owner, bool inclMin, bool inclMax, double min, double max, Color col, bool showText, string txt)
      {
         // Fields are written directly instead of through the properties, so construction raises
         // no PropertyChanged, no UpdateState and no modified flag.
         ledValueCell = owner;
         includeMin = inclMin;
         includeMax = inclMax;
         // Source and converted bounds start equal; for min 10 and max 20 the pairs become (10,
         // 10) and (20, 20) until a conversion or later edit changes them.
         valueRange = new SourceConvertedValueRange(min, min, max, max, false);
         color = col;
         this.showText = showText;
         text = txt;
         Initialize();
         blinkingStateProvider = new BlinkingStateProvider(VariableArray.Instrument);
         blinkingStateProvider.Initialize(Invalidate);
      }

      /// <summary>
      /// Construct a <see cref="LedState"/> from given values.
      /// </summary>
      public LedState(LedValueCell owner, bool inclMin, bool inclMax, double minSource, double maxSource, Color color)
      {
         // Same as the constructor above but without text: showText stays false and text keeps its
         // empty default.
         ledValueCell = owner;
         includeMin = inclMin;
         includeMax = inclMax;
         // Passes minSource and maxSource as both the source and the converted bound of each pair.
         valueRange = new SourceConvertedValueRange(minSource, minSource, maxSource, maxSource, false);
         this.color = color;
         Initialize();
         blinkingStateProvider = new BlinkingStateProvider(VariableArray.Instrument);
         blinkingStateProvider.Initialize(Invalidate);
      }

      /// <summary>
      /// Constructor for deserialization.
      /// </summary>
      protected LedState(SerializationInfo info, StreamingContext context)
      {
         // Reads the same keys GetObjectData writes; Initialize and the color-manager registration
         // are not run here but in OnDeserialization, after the whole graph is restored.
         ledValueCell = info.GetValue<LedValueCell>("Owner");
         includeMin = info.GetBoolean("IncludeMin");
         includeMax = info.GetBoolean("IncludeMax");
         color = info.GetValue<Color>("Color");
         showText = info.GetBoolean("ShowText");
         text = info.GetString("Text");
         // Version selects how the range was stored; GetObjectData always writes 3, while 1 and 2
         // are read for older streams.
         switch (info.GetInt32("LedStateVersion"))
         {
            case 1:
               // Version 1 kept the four bounds as separate doubles, so the range object is
               // rebuilt from them.
               valueRange = new SourceConvertedValueRange(info.GetDouble("MinSource"), info.GetDouble("MinConverted"),
                  info.GetDouble("MaxSource"), info.GetDouble("MaxConverted"), false);
               break;
            case 2:
               // Version 2 stored the range object but no blinking provider, so
               // blinkingStateProvider stays null here and OnDeserialization creates a fresh one.
               valueRange = info.GetValue<SourceConvertedValueRange>("ValueRange");
               break;
            case 3:
               valueRange = info.GetValue<SourceConvertedValueRange>("ValueRange");
               // Version 3 also restores the blinking provider; OnDeserialization still has to
               // hand it the Invalidate callback.
               blinkingStateProvider = info.GetValue<BlinkingStateProvider>("BlinkingStateProvider");
               break;
         }
      }
      #endregion

      #region public Properties

      /// <summary>
      /// Automation view of the blink color as an int; the getter and setter follow the pattern
      /// shared by all IViLedState members: marshal to the STA thread, set the automation flag,
      /// check validity, forward to the internal interface.
      /// </summary>
      int IViLedState.BlinkingColor
      {
         get
         {
            // When called from another thread, the lambda below re-enters this same property on
            // the STA thread, where InvokeRequired is false and the else branch runs.
            if(m_STAInvoker.InvokeRequired)
            {
               // The lambda casts to IViLedState so the call reaches this explicit member again
               // and not the public Color-typed BlinkingColor.
               STACallWrapper<int> invokeDelegate = new STACallWrapper<int>(() => ((IViLedState)this).BlinkingColor);
               return m_STAInvoker.Call(invokeDelegate);
            }
            else
            {
               // The automation flag lives for the using block only, so it is disposed even when
               // the validity check throws.
               using (new AutomationFlag(true))
               {
                  // Works on the owning array; once it is no longer valid every automation call on
                  // this state fails instead of touching it.
                  if (VariableArray.IsValid)
                  {
                     // The internal member converts the public Color to an int through
                     // ConversionHelper.
                     return ((ILedStateInternal)this).BlinkingColor;
                  }
                  else
                  {
                     // A COMException is how the failure reaches the automation client as an error
                     // result.
                     throw new COMException("Object is invalid.");
                  }
               }
            }
         }
         set
         {
            if(m_STAInvoker.InvokeRequired)
            {
               // The setter lambda takes the value as its argument, so the value passed to Call is
               // the one applied on the STA thread.
               STACallWrapperVoid<int> invokeDelegate = new STACallWrapperVoid<int>(newValue => ((IViLedState)this).BlinkingColor = newValue);
               m_STAInvoker.Call(invokeDelegate, value);
            }
            else
            {
               using (new AutomationFlag(true))
               {
                  if (VariableArray.IsValid)
                  {
                     ((ILedStateInternal)this).BlinkingColor = value;
                  }
                  else
                  {
                     throw new COMException("Object is invalid.");
                  }
               }
            }
         }
      }

      /// <summary>
      /// Automation view of whether the state blinks; same marshal, flag and validity pattern as
      /// BlinkingColor.
      /// </summary>
      bool IViLedState.BlinkingEnabled
      {
         get
         {
            if(m_STAInvoker.InvokeRequired)
            {
               STACallWrapper<bool> invokeDelegate = new STACallWrapper<bool>(() => ((IViLedState)this).BlinkingEnabled);
               return m_STAInvoker.Call(invokeDelegate);
            }
            else
            {
               using (new AutomationFlag(true))
               {
                  if (VariableArray.IsValid)
                  {
                     // Plain pass-through; no type conversion is needed for a bool.
                     return ((ILedStateInternal)this).BlinkingEnabled;
                  }
                  else
                  {
                     throw new COMException("Object is invalid.");
                  }
               }
            }
         }
         set
         {
            if(m_STAInvoker.InvokeRequired)
            {
               STACallWrapperVoid<bool> invokeDelegate = new STACallWrapperVoid<bool>(newValue => ((IViLedState)this).BlinkingEnabled = newValue);
               m_STAInvoker.Call(invokeDelegate, value);
            }
            else
            {
               using (new AutomationFlag(true))
               {
                  if (VariableArray.IsValid)
                  {
                     ((ILedStateInternal)this).BlinkingEnabled = value;
                  }
                  else
                  {
                     throw new COMException("Object is invalid.");
                  }
               }
            }
         }
      }

      /// <summary>
      /// Automation view of the blink interval in milliseconds; same pattern as the other members.
      /// </summary>
      int IViLedState.BlinkingInterval
      {
         get
         {
            if(m_STAInvoker.InvokeRequired)
            {
               STACallWrapper<int> invokeDelegate = new STACallWrapper<int>(() => ((IViLedState)this).BlinkingInterval);
               return m_STAInvoker.Call(invokeDelegate);
            }
            else
            {
               using (new AutomationFlag(true))
               {
                  if (VariableArray.IsValid)
                  {
                     return ((ILedStateInternal)this).BlinkingInterval;
                  }
                  else
                  {
                     throw new COMException("Object is invalid.");
                  }
               }
            }
         }
         set
         {
            if(m_STAInvoker.InvokeRequired)
            {
               STACallWrapperVoid<int> invokeDelegate = new STACallWrapperVoid<int>(newValue => ((IViLedState)this).BlinkingInterval = newValue);
               m_STAInvoker.Call(invokeDelegate, value);
            }
            else
            {
               using (new AutomationFlag(true))
               {
                  if (VariableArray.IsValid)
                  {
                     ((ILedStateInternal)this).BlinkingInterval = value;
                  }
                  else
                  {
                     throw new COMException("Object is invalid.");
                  }
               }
            }
         }
      }


      /// <summary>
      /// Select the color of the LED-state.
      /// </summary>
      int IViLedState.Color
      {
         // Returns the normal color as an OLE color int.
         get
         {
            if(m_STAInvoker.InvokeRequired)
            {
               STACallWrapper<int> invokeDelegate = new STACallWrapper<int>(() => ((IViLedState)this).Color);
               return m_STAInvoker.Call(invokeDelegate);
            }
            else
            {
               using (new AutomationFlag(true))
               {
                  if (VariableArray.IsValid)
                  {
                     // ToOle gives 0x00BBGGRR for plain RGB colors, so red becomes 0x000000FF.
                     return ((ILedStateInternal)this).Color;
                  }
                  else
                  {
                     throw new COMException("Object is invalid.");
                  }
               }
            }
         }
         set
         {
            if(m_STAInvoker.InvokeRequired)
            {
               STACallWrapperVoid<int> invokeDelegate = new STACallWrapperVoid<int>(newValue => ((IViLedState)this).Color = newValue);
               m_STAInvoker.Call(invokeDelegate, value);
            }
            else
            {
               using (new AutomationFlag(true))
               {
                  if (VariableArray.IsValid)
                  {
                     ((ILedStateInternal)this).Color = value;
                  }
                  else
                  {
                     throw new COMException("Object is invalid.");
                  }
               }
            }
         }
      }

      /// <summary>
      /// Automation view of whether the maximum bound itself counts as inside the state.
      /// </summary>
      bool IViLedState.IncludeMax
      {
         get
         {
            if(m_STAInvoker.InvokeRequired)
            {
               STACallWrapper<bool> invokeDelegate = new STACallWrapper<bool>(() => ((IViLedState)this).IncludeMax);
               return m_STAInvoker.Call(invokeDelegate);
            }
            else
            {
               using (new AutomationFlag(true))
               {
                  if (VariableArray.IsValid)
                  {
                     // Resolved through the range interface; the value ends up in the includeMax
                     // field used by IsValueInRange and ToString.
                     return ((IRangeIncludeMinMaxInternal)this).IncludeMax;
                  }
                  else
                  {
                     throw new COMException("Object is invalid.");
                  }
               }
            }
         }
         set
         {
            if(m_STAInvoker.InvokeRequired)
            {
               STACallWrapperVoid<bool> invokeDelegate = new STACallWrapperVoid<bool>(newValue => ((IViLedState)this).IncludeMax = newValue);
               m_STAInvoker.Call(invokeDelegate, value);
            }
            else
            {
               using (new AutomationFlag(true))
               {
                  if (VariableArray.IsValid)
                  {
                     ((IRangeIncludeMinMaxInternal)this).IncludeMax = value;
                  }
                  else
                  {
                     throw new COMException("Object is invalid.");
                  }
               }
            }
         }
      }

      /// <summary>
      /// Automation view of whether the minimum bound itself counts as inside the state.
      /// </summary>
      bool IViLedState.IncludeMin
      {
         get
         {
            if(m_STAInvoker.InvokeRequired)
            {
               STACallWrapper<bool> invokeDelegate = new STACallWrapper<bool>(() => ((IViLedState)this).IncludeMin);
               return m_STAInvoker.Call(invokeDelegate);
            }
            else
            {
               using (new AutomationFlag(true))
               {
                  if (VariableArray.IsValid)
                  {
                     return ((IRangeIncludeMinMaxInternal)this).IncludeMin;
                  }
                  else
                  {
                     throw new COMException("Object is invalid.");
                  }
               }
            }
         }
         set
         {
            if(m_STAInvoker.InvokeRequired)
            {
               STACallWrapperVoid<bool> invokeDelegate = new STACallWrapperVoid<bool>(newValue => ((IViLedState)this).IncludeMin = newValue);
               m_STAInvoker.Call(invokeDelegate, value);
            }
            else
            {
               using (new AutomationFlag(true))
               {
                  if (VariableArray.IsValid)
                  {
                     ((IRangeIncludeMinMaxInternal)this).IncludeMin = value;
                  }
                  else
                  {
                     throw new COMException("Object is invalid.");
                  }
               }
            }
         }
      }

      /// <summary>
      /// Automation view of the maximum bound in converted units.
      /// </summary>
      double IViLedState.RangeMaxConverted
      {
         get
         {
            if(m_STAInvoker.InvokeRequired)
            {
               STACallWrapper<double> invokeDelegate = new STACallWrapper<double>(() => ((IViLedState)this).RangeMaxConverted);
               return m_STAInvoker.Call(invokeDelegate);
            }
            else
            {
               using (new AutomationFlag(true))
               {
                  if (VariableArray.IsValid)
                  {
                     // Read from the range's Maximum pair.
                     return ((IRangeBaseInternal)this).RangeMaxConverted;
                  }
                  else
                  {
                     throw new COMException("Object is invalid.");
                  }
               }
            }
         }
         set
         {
            if(m_STAInvoker.InvokeRequired)
            {
               STACallWrapperVoid<double> invokeDelegate = new STACallWrapperVoid<double>(newValue => ((IViLedState)this).RangeMaxConverted = newValue);
               m_STAInvoker.Call(invokeDelegate, value);
            }
            else
            {
               using (new AutomationFlag(true))
               {
                  if (VariableArray.IsValid)
                  {
                     ((IRangeBaseInternal)this).RangeMaxConverted = value;
                  }
                  else
                  {
                     throw new COMException("Object is invalid.");
                  }
               }
            }
         }
      }

      /// <summary>
      /// Automation view of the maximum bound in source units.
      /// </summary>
      double IViLedState.RangeMaxSource
      {
         get
         {
            if(m_STAInvoker.InvokeRequired)
            {
                  STACallWrapper<double> invokeDelegate = new STACallWrapper<double>(() => ((IViLedState)this).RangeMaxSource);
               return m_STAInvoker.Call(invokeDelegate);
            }
            else
            {
               using (new AutomationFlag(true))
               {
                  if (VariableArray.IsValid)
                  {
                     // Read from the range's Maximum pair.
                     return ((IRangeBaseInternal)this).RangeMaxSource;
                  }
                  else
                  {
                     throw new COMException("Object is invalid.");
                  }
               }
            }
         }
         set
         {
            if(m_STAInvoker.InvokeRequired)
            {
               STACallWrapperVoid<double> invokeDelegate = new STACallWrapperVoid<double>(newValue => ((IViLedState)this).RangeMaxSource = newValue);
               m_STAInvoker.Call(invokeDelegate, value);
            }
            else
            {
               using (new AutomationFlag(true))
               {
                  if (VariableArray.IsValid)
                  {
                     ((IRangeBaseInternal)this).RangeMaxSource = value;
                  }
                  else
                  {
                     throw new COMException("Object is invalid.");
                  }
               }
            }
         }
      }

      /// <summary>
      /// Automation view of the minimum bound in converted units.
      /// </summary>
      double IViLedState.RangeMinConverted
      {
         get
         {
            if(m_STAInvoker.InvokeRequired)
            {
               STACallWrapper<double> invokeDelegate = new STACallWrapper<double>(() => ((IViLedState)this).RangeMinConverted);
               return m_STAInvoker.Call(invokeDelegate);
            }
            else
            {
               using (new AutomationFlag(true))
               {
                  if (VariableArray.IsValid)
                  {
                     return ((IRangeBaseInternal)this).RangeMinConverted;
                  }
                  else
                  {
                     throw new COMException("Object is invalid.");
                  }
               }
            }
         }
         set
         {
            if(m_STAInvoker.InvokeRequired)
            {
               STACallWrapperVoid<double> invokeDelegate = new STACallWrapperVoid<double>(newValue => ((IViLedState)this).RangeMinConverted = newValue);
               m_STAInvoker.Call(invokeDelegate, value);
            }
            else
            {
               using (new AutomationFlag(true))
               {
                  if (VariableArray.IsValid)
                  {
                     ((IRangeBaseInternal)this).RangeMinConverted = value;
                  }
                  else
                  {
                     throw new COMException("Object is invalid.");
                  }
               }
            }
         }
      }

      /// <summary>
      /// Automation view of the minimum bound in source units.
      /// </summary>
      double IViLedState.RangeMinSource
      {
         get
         {
            if(m_STAInvoker.InvokeRequired)
            {
               STACallWrapper<double> invokeDelegate = new STACallWrapper<double>(() => ((IViLedState)this).RangeMinSource);
               return m_STAInvoker.Call(invokeDelegate);
            }
            else
            {
               using (new AutomationFlag(true))
               {
                  if (VariableArray.IsValid)
                  {
                     return ((IRangeBaseInternal)this).RangeMinSource;
                  }
                  else
                  {
                     throw new COMException("Object is invalid.");
                  }
               }
            }
         }
         set
         {
            if(m_STAInvoker.InvokeRequired)
            {
               STACallWrapperVoid<double> invokeDelegate = new STACallWrapperVoid<double>(newValue => ((IViLedState)this).RangeMinSource = newValue);
               m_STAInvoker.Call(invokeDelegate, value);
            }
            else
            {
               using (new AutomationFlag(true))
               {
                  if (VariableArray.IsValid)
                  {
                     ((IRangeBaseInternal)this).RangeMinSource = value;
                  }
                  else
                  {
                     throw new COMException("Object is invalid.");
                  }
               }
            }
         }
      }

      /// <summary>
      /// Automation view of the state text.
      /// </summary>
      string IViLedState.Text
      {
         get
         {
            if(m_STAInvoker.InvokeRequired)
            {
               STACallWrapper<string> invokeDelegate = new STACallWrapper<string>(() => ((IViLedState)this).Text);
               return m_STAInvoker.Call(invokeDelegate);
            }
            else
            {
               using (new AutomationFlag(true))
               {
                  if (VariableArray.IsValid)
                  {
                     return ((ILedStateInternal)this).Text;
                  }
                  else
                  {
                     throw new COMException("Object is invalid.");
                  }
               }
            }
         }
         set
         {
            if(m_STAInvoker.InvokeRequired)
            {
               STACallWrapperVoid<string> invokeDelegate = new STACallWrapperVoid<string>(newValue => ((IViLedState)this).Text = newValue);
               m_STAInvoker.Call(invokeDelegate, value);
            }
            else
            {
               using (new AutomationFlag(true))
               {
                  if (VariableArray.IsValid)
                  {
                     ((ILedStateInternal)this).Text = value;
                  }
                  else
                  {
                     throw new COMException("Object is invalid.");
                  }
               }
            }
         }
      }

      /// <summary>
      /// Automation view of whether the text is drawn and listed.
      /// </summary>
      bool IViLedState.TextVisible
      {
         get
         {
            if(m_STAInvoker.InvokeRequired)
            {
               STACallWrapper<bool> invokeDelegate = new STACallWrapper<bool>(() => ((IViLedState)this).TextVisible);
               return m_STAInvoker.Call(invokeDelegate);
            }
            else
            {
               using (new AutomationFlag(true))
               {
                  if (VariableArray.IsValid)
                  {
                     return ((ILedStateInternal)this).TextVisible;
                  }
                  else
                  {
                     throw new COMException("Object is invalid.");
                  }
               }
            }
         }
         set
         {
            if(m_STAInvoker.InvokeRequired)
            {
               STACallWrapperVoid<bool> invokeDelegate = new STACallWrapperVoid<bool>(newValue => ((IViLedState)this).TextVisible = newValue);
               m_STAInvoker.Call(invokeDelegate, value);
            }
            else
            {
               using (new AutomationFlag(true))
               {
                  if (VariableArray.IsValid)
                  {
                     ((ILedStateInternal)this).TextVisible = value;
                  }
                  else
                  {
                     throw new COMException("Object is invalid.");
                  }
               }
            }
         }
      }

      /// <summary>
      /// Lets an automation client delete this state from its owner; same STA and validity pattern,
      /// with a method group in place of a lambda.
      /// </summary>
      void IViLedState.Remove()
      {
         if(m_STAInvoker.InvokeRequired)
         {
            STACallWrapperVoid invokeDelegate = new STACallWrapperVoid(((IViLedState)this).Remove);
            m_STAInvoker.Call(invokeDelegate);
         }
         else
         {
            using (new AutomationFlag(true))
            {
                  if (VariableArray.IsValid)
                  {
                     ((ILedStateInternal)this).Remove();
                  }
                  else
                  {
                     throw new COMException("Object is invalid.");
                  }
            }
         }
      }
      /// <summary>
      /// Converts between the Color and the OLE int that automation uses.
      /// </summary>
      int ILedStateInternal.Color
      {
         get
         {
            return ColorTranslator.ToOle(Color);
         }
         set
         {
            // Clamping to 0..0x00FFFFFF keeps only plain RGB values: 0x01000000 becomes 0x00FFFFFF
            // (white) and any negative value, including OLE system-color codes, becomes 0 (black).
            Color = ColorTranslator.FromOle(Math.Max(0, Math.Min(0x00FFFFFF, value)));
         }
      }

      string ILedStateInternal.Text
      {
         get
         {
            return Text;
         }
         set
         {
            // A null from automation is ignored, so the text keeps its previous value.
            if (value != null)
            {
               Text = value;
            }
         }
      }

      bool ILedStateInternal.TextVisible
      {
         get
         {
            // The internal name TextVisible maps onto ShowText.
            return ShowText;
         }
         set
         {
            ShowText = value;
         }
      }
      #endregion
      /// <summary>
      /// Gets whether the variable uses raw or VC-object conversion, so no real conversion applies.
      /// </summary>
      private bool IsRawOrObjectConversion
      {
         get
         {
            // Read once into a local so both comparisons use the same manager; with no manager the
            // result is false and converted values stay eligible for display.
            var vm = VariableManager;
            return (vm != null) &&
                   ((vm.ConversionType == VaVariableConversionTypeConstants.VA_RAW_CONVERSION) ||
                    (vm.ConversionType == VaVariableConversionTypeConstants.VA_VC_OBJECT_CONVERSION));
         }
      }
      /// <summary>
      /// Gets the variable array instrument of the LED.
      /// </summary>
      private MultiVarArray VariableArray
      {
         // Not null-guarded, unlike VariableManager, so a state without an owner throws here.
         get { return ledValueCell.VariableArray; }
      }

      /// <summary>
      /// Gets the variable manager of the LED.
      /// </summary>
      private VariableManagerBase VariableManager
      {
         get
         {
            // Null-conditional, so a missing owner yields null rather than an exception.
            return ledValueCell?.VariableManager;
         }
      }

      bool ILedStateInternal.BlinkingEnabled
      {
         get
         {
            // Straight pass-through to the public property and so to the provider.
            return BlinkingEnabled;
         }
         set
         {
            BlinkingEnabled = value;
         }
      }

      int ILedStateInternal.BlinkingColor
      {
         get
         {
            // The automation int is produced by ConversionHelper, not by ColorTranslator as for
            // the normal color.
            return ConversionHelper.ConvertColorToOBGR(BlinkingColor);
         }
         set
         {
            BlinkingColor = ConversionHelper.ConvertOBGRToColor(value);
         }
      }

      int ILedStateInternal.BlinkingInterval
      {
         get
         {
            // Interval in milliseconds, as the public property's Unit attribute states.
            return BlinkingInterval;
         }
         set
         {
            BlinkingInterval = value;
         }
      }

      #region public methods

      /// <summary>
      /// Draws the LED-state at the provided rectangle.
      /// </summary>
      public void Draw(PaintEventArgs e, Rectangle bounds)
      {
         Color currentColor;

         // The blink color is shown only when blinking is enabled and the provider reports the
         // blink phase as active; otherwise the normal color is drawn.
         if (BlinkingEnabled && blinkingStateProvider.IsLedCurrentlyBlinking)
         {
            currentColor = BlinkingColor;
         }
         else
         {
            currentColor = color;
         }
         // Hidden text is passed as an empty string so the helper draws the LED alone; text uses
         // the row's foreground color and the array's label font.
         LedDrawingHelper.Draw(e, bounds, currentColor, showText ? text : string.Empty, 
            ledValueCell.Row.ForegroundColor, ledValueCell.VariableArray.FontProvider.LabelFont); 
      }
      #endregion
      #region ISerializable Members

      public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
      {
         // Always writes version 3, so a saved state carries the range object and the blinking
         // provider and reloads through the third case of the constructor.
         info.AddValue("LedStateVersion", 3); // save space for version changes in the future
         // The owner is serialized too, so the formatter restores the back reference the
         // deserialization constructor reads.
         info.AddValue("Owner", ledValueCell);
         info.AddValue("IncludeMin", includeMin);
         info.AddValue("IncludeMax", includeMax);
         info.AddValue("Color", color);
         info.AddValue("ShowText", showText);
         info.AddValue("Text", text);
         // The whole range is stored as one object; the separate bound doubles of version 1 are no
         // longer written.
         info.AddValue("ValueRange", valueRange);
         info.AddValue("BlinkingStateProvider", blinkingStateProvider);
      }
      #endregion
      /// <summary>
      /// Returns if the provided value is within the min-max range of this LED-State.
      /// </summary>
      public bool IsValueInRange(double value, ValueConversionMode mode)
      {
         // With either bound pair missing no value can match.
         if (MaxRangeValuePair == null || MinRangeValuePair == null)
         {
            return false;
         }
         bool inRange = false;
         // mode picks the units: converted bounds for converted values, source bounds otherwise.
         double max = (mode == ValueConversionMode.Converted) ? RangeMaxConverted : RangeMaxSource;
         double min = (mode == ValueConversionMode.Converted) ? RangeMinConverted : RangeMinSource;

         // Normal range: strict interior only. For min 0 and max 10, value 5 matches and value 10
         // does not match here.
         if ((min <= max) && (value < max) && (value > min))
         {
            inRange = true;
         }
         else if ((min > max) && (value < min) && (value > max))
         {
            inRange = true;
         }
         else if (includeMax && (Math.Abs(max - value) < Double.Epsilon))
         {
            inRange = true;
         }
         else if (includeMin && (Math.Abs(min - value) < Double.Epsilon))
         {
            inRange = true;
         }
         return inRange;
      }   

      /// <summary>
      /// Called when the object is completely deserialized.
      /// </summary>
      public void OnDeserialization(Object sender)
      {
         // Streams of version 1 and 2 have no provider, so a fresh one is made with defaults.
         if (blinkingStateProvider == null)
         {
            blinkingStateProvider = new BlinkingStateProvider(VariableArray.Instrument);
         }
         // Hands the redraw callback to the provider, which the deserialization constructor never
         // did.
         blinkingStateProvider.Initialize(Invalidate);
         // Re-registers this state's normal color with the owner's color manager.
         ledValueCell.LedStates.ColorManager.AddColor(color);
         // Wires the range events only now, after the range and owner are fully restored; the
         // handlers are anonymous and cannot be removed, so Initialize must run once per instance.
         Initialize();
         // The blink color is registered with the manager as well; the Color setter releases and
         // re-adds only the normal color.
         ledValueCell.LedStates.ColorManager.AddColor(BlinkingColor);
      }

      public void Remove()
      {
         // Null-conditional on both owner and collection, so a detached state ignores the call.
         ledValueCell?.LedStates?.Remove(this);
      }
      public override string ToString()
      {
         StringBuilder sb = new StringBuilder();
         // Uses interval notation: "[" for an inclusive and "(" for an exclusive lower bound.
         sb.Append(this.IncludeMin ? "[" : "(");
         // The converted value is shown only when the pair is in converted mode and the variable
         // uses a real conversion; raw or object conversion falls back to the source value.
         if ((this.MinRangeValuePair.ConversionMode == ValueConversionMode.Converted) && (!this.IsRawOrObjectConversion))
         {
            sb.Append(this.MinRangeValuePair.ConvertedValue.ToStringOverride());
         }
         else
         {
            sb.Append(this.MinRangeValuePair.SourceValue.ToStringOverride());
         }
         // For includeMin true, includeMax false, source bounds 0 and 10 and text OK shown, the
         // result reads like "[0 - 10) - OK".
         sb.Append(" - ");
         if ((this.MaxRangeValuePair.ConversionMode == ValueConversionMode.Converted) && (!this.IsRawOrObjectConversion))
         {
            sb.Append(this.MaxRangeValuePair.ConvertedValue.ToStringOverride());
         }
         else
         {
            sb.Append(this.MaxRangeValuePair.SourceValue.ToStringOverride());
         }
         sb.Append(this.IncludeMax ? "]" : ")");
         // Text is appended only when it is shown, matching what Draw puts on the LED.
         if (this.ShowText)
         {
            sb.Append(" - ");
            sb.Append(this.Text);
         }
         return sb.ToString();
      }
      #region private Methods
      /// <summary>
      /// shared code of initialization for all contructors 
      /// </summary>
      private void Initialize()
      {
         // Re-raises any change inside the maximum pair under the MaxRangeValuePair name, so
         // bindings to that property refresh.
         valueRange.Maximum.PropertyChanged += delegate { OnPropertyChanged("MaxRangeValuePair"); };
         // Source or converted changes of either bound go to the owner through UpdateState, since
         // the value-to-state match may change.
         valueRange.MaximumSourceValueChanged += 
            delegate { UpdateState(this); };
         valueRange.MaximumConvertedValueChanged += 
            delegate { UpdateState(this); };
         valueRange.Minimum.PropertyChanged += delegate { OnPropertyChanged("MinRangeValuePair"); };
         valueRange.MinimumSourceValueChanged += 
            delegate { UpdateState(this); };
         valueRange.MinimumConvertedValueChanged += 
            delegate { UpdateState(this); };
         // Gives the range the owner's variable manager, which may be null when the owner has
         // none.
         valueRange.VariableManager = VariableManager;
      }

      /// <summary>
      /// Invalidates the instrument so it will be redrawn.
      /// </summary>
      private void Invalidate()
      {
         // Null-conditional, so a state without an owner can still run setters without throwing.
         ledValueCell?.Invalidate();
      }

      /// <summary>
      /// Sets the instrument modified.
      /// </summary>
      private void SetModified()
      {
         // Both owner and instrument may be null; the call is then skipped.
         ledValueCell?.Instrument?.SetModified();
      }

      /// <summary>
      /// Updates the LED-State in all contexts.
      /// </summary>
      private void UpdateState(LedState ledState)
      {
         // Passes the state on so the owner can update whatever it derives from it; skipped when
         // there is no owner.
         ledValueCell?.StatePropertyChanged(ledState);
      }
      #endregion

      #region Public Properties
      /// <summary>
      /// Select the alarm blink color.
      /// </summary>
      [VariableArrayCategory("LEDState", 0)]
      [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_BLINKINGCOLOR")]
      [VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_BLINKINGCOLOR")]
      [SortOrder(0)]
      [AlphaChannelSupported]
      [HelpID("torneTec.Visualization.Instruments.MultiVariableArray.BlinkingColor")]
      public Color BlinkingColor
      {
         get
         {
            // Blink settings live only in the provider; this class keeps no copy of them.
            return blinkingStateProvider.BlinkingColor;
         }
         set
         {
            // Writes only on a real change, so re-setting the same color causes no modified flag
            // or redraw.
            if (blinkingStateProvider.BlinkingColor != value)
            {
               blinkingStateProvider.BlinkingColor = value;
               SetModified();
               Invalidate();
               OnPropertyChanged(nameof(BlinkingColor));
            }
         }
      }

      /// <summary>
      /// Set if alarm blinking is enabled.
      /// </summary>
      [VariableArrayCategory("LEDState", 0)]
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
            // No equality check: each write redraws, marks modified and raises PropertyChanged.
            blinkingStateProvider.BlinkingEnabled = value;
            Invalidate();
            SetModified();
            OnPropertyChanged(nameof(BlinkingEnabled));
         }
      }

      /// <summary>
      /// Set the alarm blink interval.
      /// </summary>
      [VariableArrayCategory("LEDState", 0)]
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
            // Stored unchecked; any validation is left to the provider.
            blinkingStateProvider.BlinkingInterval = value;
            Invalidate();
            SetModified();
            OnPropertyChanged(nameof(BlinkingInterval));
         }
      }

      /// <summary>
      /// Select the color of the LED-state.
      /// </summary>
      [VariableArrayCategory("LEDState", 0)]
      [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_LEDSTATE_COLOR")]
      [VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_LEDSTATE_COLOR")]
      [SortOrder(1)]
      [HelpID(503332878)]
      public Color Color
      {
         get
         {
            return color;
         }
         set
         {
            if (color != value)
            {
               // The manager is read before the old color is overwritten so the old value can be
               // released.
               var colorManager = ledValueCell.LedStates.ColorManager;
               // if the color is changed, the old color has to be removed from color
               // manager
               colorManager.ReleaseColor(color);
               color = value;
               // the new color has to be added.
               colorManager.AddColor(color);
               Invalidate();
               SetModified();
               OnPropertyChanged(nameof(Color));
            }
         }
      }

      /// <summary>
      /// Should the maximal value be inclucive.
      /// </summary>
      [SortOrder(-400)]
      [VariableArrayCategory("LEDState", 0)]
      [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_LEDSTATE_INCLUDEMAX")]
      [VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_LEDSTATE_INCLUDEMAX")]
      [HelpID(503332873)]
      public bool IncludeMax
      {
         get
         {
            return includeMax;
         }
         set
         {
            if (includeMax != value)
            {
               // Changing inclusion can move boundary values in or out of the state, so the owner
               // is told through UpdateState.
               includeMax = value;
               UpdateState(this);
               SetModified();
               Invalidate();
               OnPropertyChanged(nameof(IncludeMax));
            }
         }
      }

      /// <summary>
      /// Should the minimal value be inclucive.
      /// </summary>
      [SortOrder(-300)]
      [VariableArrayCategory("LEDState", 0)]
      [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_LEDSTATE_INCLUDEMIN")]
      [VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_LEDSTATE_INCLUDEMIN")]
      [HelpID(503332872)]
      public bool IncludeMin
      {
         get
         {
            return includeMin;
         }
         set
         {
            if (value != includeMin)
            {
               // Same handling as IncludeMax, for the lower bound.
               includeMin = value;
               UpdateState(this);
               SetModified();
               Invalidate();
               OnPropertyChanged(nameof(IncludeMin));
            }
         }
      }

      /// <summary>
      /// Set the maximal value for the state.
      /// </summary>
      [SortOrder(-200)]
      [VariableArrayCategory("LEDState", 0)]
      [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_LEDSTATE_MAX")]
      [VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_LEDSTATE_MAX")]
      [OwnerDrawCell(typeof(NumericButtonCell))]
      [HelpID(503332924)]
      [EditControlCell(typeof(NumericCellButtonControl))]
      public SourceConvertedValuePair2 MaxRangeValuePair
      {
         get
         {
            // Returns the live pair, so edits through the property grid change the range and fire
            // the events wired in Initialize.
            return valueRange.Maximum;
         }
      }

      /// <summary>
      /// Set the minimal value for the state.
      /// </summary>
      [SortOrder(-100)]
      [VariableArrayCategory("LEDState", 0)]
      [EditControlCell(typeof(NumericCellButtonControl))]
      [OwnerDrawCell(typeof(NumericButtonCell))]
      [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_LEDSTATE_MIN")]
      [VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_LEDSTATE_MIN")]
      [HelpID(503332923)]
      public SourceConvertedValuePair2 MinRangeValuePair
      {
         get
         {
            // Live minimum pair, edited in place the same way as the maximum.
            return valueRange.Minimum;
         }
      }

      /// <summary>
      /// Gets or sets the maximum converted value.
      /// </summary>
      [Browsable(false)]
      public double RangeMaxConverted
      {
         get
         {
            return valueRange.Maximum.ConvertedValue;
         }
         set
         {
            // No notification here; it reaches listeners through the range's
            // MaximumConvertedValueChanged handler.
            valueRange.Maximum.ConvertedValue = value;
         }
      }

      /// <summary>
      /// Gets or sets the maximum source value.
      /// </summary>
      [Browsable(false)]
      public double RangeMaxSource
      {
         get
         {
            return valueRange.Maximum.SourceValue;
         }
         set
         {
            // Notification follows through the MaximumSourceValueChanged handler.
            valueRange.Maximum.SourceValue = value;
         }
      }

      /// <summary>
      /// Gets or sets the minimum converted value.
      /// </summary>
      [Browsable(false)]
      public double RangeMinConverted
      {
         get
         {
            return valueRange.Minimum.ConvertedValue;
         }
         set
         {
            // Notification follows through the MinimumConvertedValueChanged handler.
            valueRange.Minimum.ConvertedValue = value;
         }
      }

      /// <summary>
      /// Gets or sets the minimum source value.
      /// </summary>
      [Browsable(false)]
      public double RangeMinSource
      {
         get
         {
            return valueRange.Minimum.SourceValue;
         }
         set
         {
            // Notification follows through the MinimumSourceValueChanged handler.
            valueRange.Minimum.SourceValue = value;
         }
      }

      /// <summary>
      /// Show the text in the LED-State.
      /// </summary>
      [VariableArrayCategory("LEDState", 0)]
      [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_LEDSTATE_SHOWTEXT")]
      [VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_LEDSTATE_SHOWTEXT")]
      [SortOrder(-600)]
      [HelpID(503332879)]
      public bool ShowText
      {
         get
         {
            return showText;
         }
         set
         {
            if (showText != value)
            {
               // Both the owner and the text shown by Draw and ToString follow this flag.
               showText = value;
               ledValueCell.StatePropertyChanged(this);
               UpdateState(this);
               Invalidate();
               SetModified();
               OnPropertyChanged(nameof(ShowText));
            }
         }
      }

      /// <summary>
      /// Enter the text for the LED-State.
      /// </summary>
      [VariableArrayCategory("LEDState", 0)]
      [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_LEDSTATE_TEXT")]
      [VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_LEDSTATE_TEXT")]
      [SortOrder(-700)]
      [DependencyInvokeBinding(nameof(ShowText), true)]
      [HelpID(503332880)]
      public string Text
      {
         get
         {
            return text;
         }
         set
         {
            // Unlike the internal interface, this setter accepts null; Draw then passes null text
            // to the helper when ShowText is on.
            if (text != value)
            {
               text = value;
               UpdateState(this);
               Invalidate();
               SetModified();
               OnPropertyChanged(nameof(Text));
            }
         }
      }
      #endregion

      #region Property members

      /// <summary>
      /// Field initializers run before any constructor body, so both bounds default to inclusive;
      /// the value and deserialization constructors then overwrite them.
      /// </summary>
      private bool includeMax = true;
      private bool includeMin = true;
      /// <summary>
      /// Empty by default so ToString and Draw have a non-null string until text is set.
      /// </summary>
      private string text = String.Empty;

      /// <summary>
      /// Raised if value of a property is changed.
      /// </summary>
      public event PropertyChangedEventHandler PropertyChanged;

      /// <summary>
      /// Raise PropertyChanged.
      /// </summary>
      protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
      {
         // Setters pass nameof explicitly, Initialize passes the pair names; the caller-member
         // default is used only when no name is given.
         PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
      }
      #endregion
   }
}
