/*
 * Defines a grid column that holds one label text for its LabelCell cells and a text abbreviation
 * rule. Setting Label copies the text into the column's cells through PromoteLabelToCells and
 * marks the owning array modified. Changing the rule invalidates those cells so they redraw. On
 * load, the serialization constructor reads the label and archive version, and OnDeserialization
 * then rewrites placeholder tokens in labels saved by older versions into the braced form.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using torneTec.Visualization.Automation.Internal;
using CommonTypes = torneTec.Common.Automation.Enums;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
	[Serializable]
	[ClassInterface(ClassInterfaceType.None)]
	[ComDefaultInterface(typeof(torneTec.Visualization.Automation.IViColumn))]
	[ComVisible(true)]
	public class LabelColumn : ColumnBase, IColumnInternal
	{
		/// <summary>
		/// Set by the serialization constructor and read later by OnDeserialization to choose the
		/// label migration.
		/// </summary>
		private readonly int archiveVersion;
		private CommonTypes.TextAbbreviationRule textAbbreviationRule;
		private string label = string.Empty;

		public LabelColumn (MultiVarArray owner)
			: base (owner)
		{
		}
		protected LabelColumn (SerializationInfo info, StreamingContext context)
			: base (info, context)
		{
			this.label = info.GetString("Label");
			this.archiveVersion = info.GetInt32("LabelColumnVersion");
			// Only archives of version 4 and above hold the abbreviation rule; older archives
			// leave the field at its default value.
			if (this.archiveVersion >= 4)
				this.textAbbreviationRule = info.GetValue<CommonTypes.TextAbbreviationRule>("StringAbbreviationRule");
		}

		public override int DefaultWidth
		{
			get
			{
				return 100;
			}
		}

		public override string Description
		{
			get
			{
				// Example: with header text Speed, the result is the LabelColumn resource text
				// followed by " (Speed)".
				return Properties.Resources.LabelColumn + " (" + this.Header.Text + ")";
			}
		}

		public string Label
		{
			get
			{
				return this.label;
			}
			set
			{
				this.label = value;
				this.PromoteLabelToCells();
				this.VariableArray.SetModified();
			}
		}

		[SuppressMessage("Microsoft.Naming", "CA1720")]
		public CommonTypes.TextAbbreviationRule TextAbbreviationRule
		{
			get
			{
				return this.textAbbreviationRule;
			}
			set
			{
				// Only a real change marks the array modified and invalidates cells, so assigning
				// the same rule again does nothing.
				if (this.textAbbreviationRule != value)
				{
					this.textAbbreviationRule = value;
					this.VariableArray.SetModified();

					// IndexOf gives -1 when this column is not in the array's columns; the filter
					// then skips every row, as it also skips rows with fewer cells than the index.
					int columnIndex = this.VariableArray.Columns.IndexOf(this);

					foreach (Row row in this.VariableArray.Rows
						.Where(row => columnIndex >= 0 && row.Count > columnIndex))
					{
						((LabelCell)row[columnIndex]).Invalidate();
					}
				}
			}
		}

		CommonTypes.VariableArrayColumnTypeConstants IColumnInternal.ColumnType
		{
			get
			{
				return CommonTypes.VariableArrayColumnTypeConstants.LabelCell;
			}
		}

		public override void GetObjectData (SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("LabelColumnVersion", 4);
			info.AddValue("Label", this.label);
			info.AddValue("StringAbbreviationRule", this.textAbbreviationRule);
		}

		public override void OnDeserialization (object sender)
		{
			base.OnDeserialization(sender);
			switch (this.archiveVersion)
			{
				case 1:
					// Labels from archive version 1 used bare tokens, and each is wrapped in
					// braces. %VARIABLE% must go first because its replacement brings in %BLOCK%,
					// which a later step braces: "%VARIABLE% [%UNIT%]" becomes
					// "{%BLOCK%}/{%VARIABLE%} [{%UNIT%}]".
					this.label = this.label.Replace ("%VARIABLE%", "%BLOCK%/{%VARIABLE%}");
					this.label = this.label.Replace ("%UNIT%", "{%UNIT%}");
					this.label = this.label.Replace ("%PATH%", "{%PATH%}");
					this.label = this.label.Replace ("%BLOCK%", "{%BLOCK%}");
					this.label = this.label.Replace ("%MODE%", "{%MODE%}");
					this.label = this.label.Replace ("%ADDRESS%", "{%ADDRESS%}");
					this.label = this.label.Replace ("%DATATYPE%", "{%DATATYPE%}");
					// %DISPLAYMODESOURCE% goes first, since %DISPLAYMODE% is a prefix of it.
					this.label = this.label.Replace ("%DISPLAYMODESOURCE%", "{%DISPLAYMODESOURCE%}");
					this.label = this.label.Replace ("%DISPLAYMODE%", "{%DISPLAYMODE%}");
					break;			
				case 2:
					// Version 2 labels already use braces but lack the block prefix before the
					// variable token; labels from later versions are left unchanged.
					this.label = this.label.Replace("{%VARIABLE%}", "{%BLOCK%}/{%VARIABLE%}");
					break;
				default:
					break;
			}
		}

		internal override GridCell CreateCell (Row row)
		{
			// A new cell starts with the column's current label.
			return new LabelCell (this.VariableArray, row, this, this.Label);
		}

		internal void PromoteLabelToCells ()
		{
			// The cell at this index in each row is cast to LabelCell, so every cell of this
			// column must be one.
			int columnIndex = this.VariableArray.Columns.IndexOf(this);

			foreach (Row row in this.VariableArray.Rows
				.Where(row => columnIndex >= 0 && columnIndex < row.Count))
			{
				((LabelCell)row[columnIndex]).Label = this.Label;
			}
		}

		protected override ColHeaderCell CreateHeaderCell ()
		{
			return new LabelColHeaderCell (this.VariableArray, this);
		}
	}
}
