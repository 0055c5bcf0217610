namespace torneTec.Visualization.Instruments.MultiVariableArray
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Runtime.InteropServices;
  using System.Runtime.Serialization;

  using Automation;
  using Automation.Internal;

  using torneTec.Common.Automation;

  /// <summary>
  /// The list of the states of a led value cell. Each state defines a value range in which it
  /// is shown with a specific text or color.
  /// </summary>
  [Serializable]
  [ComVisible(true)]
  [ComDefaultInterface(typeof(IViLedStates))]
  [ClassInterface(ClassInterfaceType.None)]
  [PropertyGrid.ConfigurationCollectionDescriptor(typeof(LedStatesConfigurationDescriptor))]
  public class LedStateList : MarshalByRefObject, IViLedStates, IList<LedState>, PropertyGrid.IPropertyGridSortableList, ISerializable, ILedStatesInternal, PropertyGrid.INotifyListItemChanged
  {
    /// <summary>
    /// Calls arriving on a thread other than the one this invoker targets are marshalled through
    /// it, so the list and the cell are only touched on that thread.
    /// </summary>
    private STAInvoker m_STAInvoker = new STAInvoker();

    private readonly LedValueCell ledValueCell;
    /// <summary>
    /// Order is significant: the cell shows the first state whose range matches the value, so
    /// earlier entries take precedence over later ones.
    /// </summary>
    private readonly List<LedState> ledStates = new List<LedState>();

    /// <summary>
    /// Initializes a new instance of the <see cref="LedStateList"/> class.
    /// </summary>
    /// <param name="owner">The led value cell.</param>
    public LedStateList(LedValueCell owner)
    {
      this.ledValueCell = owner;
      this.ColorManager = new DefaultColorManager();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="LedStateList"/> class.
    /// </summary>
    /// <param name="info">Serialization info to create the instance from.</param>
    /// <param name="context">Serialization context to create the instance from.</param>
    protected LedStateList(SerializationInfo info, StreamingContext context)
    {
      // The owner and the states are read under the same keys that GetObjectData writes; renaming
      // a key breaks loading of saved data.
      this.ledValueCell = info.GetValue<LedValueCell>("Owner");
      this.ledStates = info.GetValue<List<LedState>>("LedStates");
      // The color manager is not serialized, so a deserialized list starts with a new one that
      // holds no record of colors already in use.
      this.ColorManager = new DefaultColorManager();
    }

    /// <summary>
    /// Gets the number of led states.
    /// </summary>
    /// <remarks>CM.INSTRUMENTS: VariableArrayLedStates.Count</remarks>
    [Browsable(false)]
    public int Count
    {
      get
      {
        return this.ledStates.Count;
      }
    }

    ///<summary>
    /// Gets a value indicating if the collection is readonly.
    ///</summary>
    [Browsable(false)]
    public bool IsReadOnly
    {
      get
      {
        return ((IList<LedState>)this.ledStates).IsReadOnly;
      }
    }

    /// <summary>
    /// Gets the type of the items that will be hosted in this collection.
    /// </summary>
    [Browsable(false)]
    public Type ListItemType
    {
      get { return typeof(LedState); }
    }

    /// <summary>
    /// Gets the number of led states.
    /// </summary>
    /// <remarks>CM.INSTRUMENTS: VariableArrayLedStates.Count</remarks>
    int ILedStatesInternal.Count
    {
      get { return this.Count; }
    }

    /// <summary>
    /// Returns an IViLedState object for a given index.
    /// </summary>
    ///
    /// <remark>
    /// AM.INSTRUMENTS: VariableArrayLedStates.Item
    /// </remark>
    ///
    /// <param name="Index">Zero based index.</param>
    ///
    /// <returns>IViLedState object.</returns>
    IViLedState IViLedStates.Item(int Index)
    {
      // A call from another thread re-enters this same member through the invoker and then runs
      // the else branch on the invoker's thread.
      if(m_STAInvoker.InvokeRequired)
      {
        STAInvoker.STACallWrapper<IViLedState, int> d = new STAInvoker.STACallWrapper<IViLedState, int>(((IViLedStates)this).Item);
        return this.m_STAInvoker.Call(d, Index);
      }
      else
      {
        // The automation flag is set for the whole call, so the RefreshDisplay of the cell does
        // not raise its value-change notification for changes made by automation.
        using(new AutomationFlag(true))
        {
          if(IsValid)
          {
            // An index out of range makes the underlying List throw ArgumentOutOfRangeException.
            return ((ILedStatesInternal)this).Item(Index);
          }
          else
          {
            // Automation callers on a cell that is no longer valid get a COMException rather than
            // stale data.
            throw new COMException("Object is invalid.");
          }
        }
      }
    }


    /// <summary>
    /// <see cref="ICollection{T}.Count"/>
    /// </summary>
    /// <remarks>AM.INSTRUMENTS: VariableArrayLedStates.Count</remarks>
    int IViLedStates.Count
    {
      get
      {
        if(m_STAInvoker.InvokeRequired)
        {
          return this.m_STAInvoker.Call(new STAInvoker.STACallWrapper<int>(() => { return ((IViLedStates)this).Count; }));
        }
        else
        {
          using(new AutomationFlag(true))
          {
            if(this.IsValid)
            {
              return ((ILedStatesInternal)this).Count;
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
    /// Gets the color manager of the led states.
    /// </summary>
    internal DefaultColorManager ColorManager { get; }


    /// <summary>
    /// Gets the led value cell.
    /// </summary>
    internal LedValueCell LedValueCell
    {
      get { return ledValueCell; }
    }


    /// <summary>
    /// Gets the <see cref="MultiVarArray"/> instance this led state list belongs to.
    /// </summary>
    internal MultiVarArray VariableArray
    {
      get { return this.ledValueCell.VariableArray; }
    }


    /// <summary>
    /// Gets a value indicating whether this instance is valid.
    /// </summary>
    protected internal bool IsValid
    {
      get { return this.ledValueCell.IsValid; }
    }


    /// <summary>
    /// Gets or sets the <see cref="LedState"/> at the specified index.
    /// </summary>
    /// <value>
    /// The <see cref="LedState"/>.
    /// </value>
    /// <param name="index">The index.</param>
    public LedState this[int index]
    {
      get
      {
        return this.ledStates[index];
      }
      set
      {
        // Assigning by index neither refreshes the display nor raises ListItemChanged, so the
        // shown state can lag until the next refresh.
        this.ledStates[index] = value;
      }
    }

    #region IViLedStates

    /// <summary>
    /// Adds a new led state, returns the new led state.
    /// </summary>
    /// <remarks>AM.INSTRUMENTS: VariableArrayLedStates.Add</remarks>
    IViLedState IViLedStates.Add()
    {
      if(m_STAInvoker.InvokeRequired)
      {
        STAInvoker.STACallWrapper<IViLedState> d = new STAInvoker.STACallWrapper<IViLedState>(((IViLedStates)this).Add);
        return this.m_STAInvoker.Call(d);
      }
      else
      {
        using(new AutomationFlag(true))
        {
          if(this.IsValid)
          {
            return ((ILedStatesInternal)this).Add();
          }
          else
          {
            throw new COMException("Object is invalid.");
          }
        }
      }
    }


    /// <summary>
    /// <see cref="ICollection{T}.Clear"/>
    /// </summary>
    /// <remarks>AM.INSTRUMENTS: VariableArrayLedStates.Clear</remarks>
    void IViLedStates.Clear()
    {
      if(m_STAInvoker.InvokeRequired)
      {
        this.m_STAInvoker.Call(new STAInvoker.STACallWrapperVoid(((IViLedStates)this).Clear));
      }
      else
      {
        using(new AutomationFlag(true))
        {
          if(this.IsValid)
          {
            ((ILedStatesInternal)this).Clear();
          }
          else
          {
            throw new COMException("Object is invalid.");
          }
        }
      }
    }


    /// <summary>
    /// <see cref="IEnumerable.GetEnumerator"/>
    /// </summary>
    /// <remarks>AM.INSTRUMENTS: VariableArrayLedStates.GetEnumerator</remarks>
    IEnumerator IViLedStates.GetEnumerator()
    {
      if(m_STAInvoker.InvokeRequired)
      {
        return this.m_STAInvoker.Call(new STAInvoker.STACallWrapper<IEnumerator>(((IViLedStates)this).GetEnumerator));
      }
      else
      {
        using(new AutomationFlag(true))
        {
          if(this.IsValid)
          {
            return ((ILedStatesInternal)this).GetEnumerator();
          }
          else
          {
            throw new COMException("Object is invalid.");
          }
        }
      }
    }

    #endregion

    /// <summary>
    /// Adds a new <see cref="LedState"/> and returns the new <see cref="LedState"/>.
    /// </summary>
    /// <remarks>CM.INSTRUMENTS: VariableArrayLedStates.Add</remarks>
    public LedState Add()
    {
      // The new state is bound to the owning cell so that it can report its property changes back
      // to the cell.
      LedState state = new LedState(this.ledValueCell);
      
      this.ledStates.Add(state);

      // Only this overload and Remove(int) mark the variable array as modified; the other mutators
      // leave it unchanged.
      this.ledValueCell.VariableArray.SetModified();

      // The display is refreshed before listeners are notified, so the visible state already
      // reflects the new list when ListItemChanged fires.
      this.RefreshDisplay();
      this.OnListItemChanged();

      return state;
    }

    /// <summary>
    /// Adds an item to the collection.
    /// </summary>
    /// <param name="item">The new <see cref="LedState"/> object.</param>
    public void Add(LedState item)
    {
      // This overload does not mark the array as modified and does not raise ListItemChanged,
      // unlike the parameterless Add.
      this.ledStates.Add(item);
      this.ledValueCell.RefreshDisplayInternal();
    }

    /// <summary>
    /// Removes all items from the collection.
    /// </summary>
    /// <remarks>CM.INSTRUMENTS: VariableArrayLedStates.Clear</remarks>
    public void Clear()
    {
      // Colors of the removed states are not released to the color manager here, unlike
      // Remove(LedState).
      this.ledStates.Clear();
      this.RefreshDisplay();
    }

    /// <summary>
    /// Determines whether the collection contains a specific value.
    /// </summary>
    public bool Contains(LedState item)
    {
      return this.ledStates.Contains(item);
    }

    /// <summary>
    /// Copies the <see cref="LedState"/>s of this collection to an array.
    /// </summary>
    public void CopyTo(LedState[] array, int arrayIndex)
    {
      this.ledStates.CopyTo(array, arrayIndex);
      // ListItemChanged is raised even though copying does not change the list.
      this.OnListItemChanged();
    }

    /// <summary>
    /// Gets the enumerator for this <see cref="LedState"/> collection.
    /// </summary>
    public IEnumerator<LedState> GetEnumerator()
    {
      return this.ledStates.GetEnumerator();
    }
    #region ISerializable

    /// <summary>
    /// Populates a <see cref="SerializationInfo"/> with the data needed to serialize the target object.
    /// </summary>
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      // This version number is written but is not read back by the deserialization constructor
      // shown.
      info.AddValue("LedStateListVersion", 1);
      info.AddValue("Owner", this.ledValueCell);
      info.AddValue("LedStates", this.ledStates);
    }

    #endregion ISerializable

    /// <summary>
    /// Returns the index of a given state.
    /// </summary>
    /// <param name="item">The item.</param>
    /// <returns>The zero-based index of the state, or -1 if it is not in the list.</returns>
    public int IndexOf(LedState item)
    {
      return this.ledStates.IndexOf(item);
    }

    /// <summary>
    /// Inserts a state before a given index.
    /// </summary>
    /// <param name="index">The index.</param>
    /// <param name="item">The item.</param>
    public void Insert(int index, LedState item)
    {
      this.ledStates.Insert(index, item);
      this.OnListItemChanged();
    }

    /// <summary>
    /// Moves one item to the next higher index.
    /// </summary>
    /// <param name="itemIndex">The item index.</param>
    public void MoveDown(int itemIndex)
    {
      // The last item cannot move down; with an out-of-range index nothing moves, but listeners
      // and the display are still notified.
      if(itemIndex >= 0 && itemIndex < this.ledStates.Count - 1)
      {
        this.ExchangeStates(itemIndex, itemIndex + 1);
      }
      this.OnListItemChanged();
      this.RefreshDisplay();
    }

    /// <summary>
    /// Moves one item to the new index.
    /// </summary>
    /// <param name="itemIndex">The old index.</param>
    /// <param name="newItemIndex">The new index.</param>
    public void MoveTo(int itemIndex, int newItemIndex)
    {
      // MoveTo swaps the two entries rather than shifting the ones in between. For example, with
      // states A,B,C,D, MoveTo(0, 2) gives C,B,A,D. Any out-of-range index makes it a no-op apart
      // from the notifications.
      if(itemIndex >= 0 && itemIndex < this.ledStates.Count &&
        newItemIndex >= 0 && newItemIndex < this.ledStates.Count)
      {
        this.ExchangeStates(itemIndex, newItemIndex);
      }
      this.OnListItemChanged();
      this.RefreshDisplay();
    }

    /// <summary>
    /// Moves one item to the next lower index.
    /// </summary>
    /// <param name="itemIndex">The item index.</param>
    public void MoveUp(int itemIndex)
    {
      // Index 0 cannot move up because it is already first, and so already has the highest
      // matching priority.
      if(itemIndex > 0 && itemIndex < this.ledStates.Count)
      {
        this.ExchangeStates(itemIndex, itemIndex - 1);
      }
      this.OnListItemChanged();
      this.RefreshDisplay();
    }

    /// <summary>
    /// Removes the state at a given index.
    /// </summary>
    /// <param name="index">The index.</param>
    public void Remove(int index)
    {
      // An invalid index throws here before the array is marked modified. The color of the removed
      // state is not released, unlike Remove(LedState).
      this.ledStates.RemoveAt(index);

      this.ledValueCell.VariableArray.SetModified();

      this.RefreshDisplay();
      this.OnListItemChanged();
    }

    /// <summary>
    /// Removes first occurrence of specific state.
    /// </summary>
    /// <param name="item">The <see cref="LedState"/> to remove.</param>
    /// <returns><c>true</c> if removal succeeded, otherwise <c>false</c>.</returns>
    public bool Remove(LedState item)
    {
      // A null or foreign item returns false without side effects, so its color is never released
      // for a state the list did not own.
      if(item == null || !this.ledStates.Contains(item))
      {
        return false;
      }
      // The color is released before the state is dropped, so that the color manager can hand it
      // out again.
      this.ColorManager.ReleaseColor(item.Color);
      this.ledStates.Remove(item);
      this.OnListItemChanged();
      this.RefreshDisplay();
      return true;
    }

    /// <summary>
    /// Removes the <see cref="LedState"/> at the specified index.
    /// </summary>
    /// <param name="index">The zero-based index of the item to remove.</param>
    public void RemoveAt(int index)
    {
      // This removes the state without marking the array modified, refreshing the display or
      // raising ListItemChanged.
      this.ledStates.RemoveAt(index);
    }


    #region ILedStatesInternal

    /// <summary>
    /// AM.INSTRUMENTS: VariableArrayLedStates.Add
    /// </summary>
    IViLedState ILedStatesInternal.Add()
    {
      return this.Add();
    }

    /// <summary>
    /// AM. VariableArrayLedStates.GetEnumerator
    /// </summary>
    IEnumerator ILedStatesInternal.GetEnumerator()
    {
      // Automation enumerates through a dedicated enumerator, whereas .NET callers get the raw
      // List enumerator.
      return new LedStateCollectionEnumerator(this);
    }

    /// <summary>
    /// Returns an IViLedState object for a given index.
    /// </summary>
    IViLedState ILedStatesInternal.Item(int index)
    {
      return this.ledStates[index];
    }

    #endregion ILedStatesInternal

    #region IEnumerable

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.ledStates.GetEnumerator();
    }

    #endregion IEnumerable

    /// <summary>
    /// Method for moving led states
    /// </summary>
    /// <param name="firstIndex">The index of the first state.</param>
    /// <param name="secondIndex">The index of the second state.</param>
    internal void ExchangeStates(int firstIndex, int secondIndex)
    {
      // Both entries are read before either is written, so the swap does not lose an item. Both
      // indices must be valid, or the List indexer throws.
      LedState temp = this.ledStates[firstIndex];
      LedState temp2 = this.ledStates[secondIndex];
      this.ledStates[firstIndex] = temp2;
      this.ledStates[secondIndex] = temp;
    }


    #region INotifyListItemChanged

    /// <summary>
    /// Event that is raised if the list item has changed (for example the name property).
    /// </summary>
    public event EventHandler ListItemChanged;


    /// <summary>
    /// Method to raise the ListItemChanged event.
    /// </summary>
    protected internal void OnListItemChanged()
    {
      ListItemChanged?.Invoke(this, EventArgs.Empty);
    }

    #endregion INotifyListItemChanged

    /// <summary>
    /// Shortcut to update display.
    /// </summary>
    private void RefreshDisplay()
    {
      // The owner can be null, for example when a deserialized owner could not be resolved, so the
      // refresh is skipped then.
      this.ledValueCell?.RefreshDisplayInternal();
    }
  }
}
