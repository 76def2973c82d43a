/*
 * Concrete edit fields and a view around an existing field. SimpleEditableView wraps a
 * ValueEditField and returns it as its own edit field, and CheckBoxEditField adds a three-state
 * flag. ChoiceEditField keeps a Text string in step with Value for editable choices. Typed text
 * becomes Value through StringToObject, and each push to the model rewrites Text from Value
 * through ObjectToString.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;

namespace AlviVik.XAMLUtilities
{
	public class SimpleEditableView : SimpleEditableView<ValueEditField>
	{
		public SimpleEditableView() { }

        public SimpleEditableView(string name, ValueEditField model) : base(name, model) { }

		public SimpleEditableView(ValueEditField model) : base(model) { }

		/// <summary>
		/// The wrapped model already is the field, so nothing new is built.
		/// </summary>
		protected override ValueEditField InstantiateEditField()
		{
			return Model;
		}
	}

	public class CheckBoxEditField : ValueEditField
	{
		public CheckBoxEditField(INotifyPropertyChanged model, string propertyName) : base(model, propertyName) {}

		#region IsThreeState

		public bool IsThreeState
		{
			get { return isThreeState; }
			set { this.UpdatePropertyValue(ref isThreeState, value); }
		}

		bool isThreeState;

		#endregion
	}

	
	public class ChoiceEditField : ValueEditField
	{
		public ChoiceEditField(INotifyPropertyChanged model, string propertyName) : base(model, propertyName) { }

		#region Text
		[CallOnChangedMethod]
		public string Text { get { return TextProperty.GetPropertyValue<string>(this, ref _Text); } set { TextProperty.UpdatePropertyValue<string>(this, ref _Text, value); } } public static PropertyUpdatePropertyData TextProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(ChoiceEditField), "Text");  private string _Text;

		public bool LoadedAlready { get; set; }

		/// <summary>
		/// Only an editable choice turns text into a value. Comparing with the current text ends
		/// the round trip, since a new Value pushes to the model and that sets Text again. Example:
		/// with StringToObject parsing numbers, Text "5" sets Value 5, and the push then sets Text
		/// to ObjectToString(5).
		/// </summary>
		protected void OnTextChanged()
		{
			if (IsEditable)
			{
				var current_value = ValueToString();
				if (current_value != Text)
				{
					if (StringToObject != null)
						Value = StringToObject(Text);
					else
						Value = Text;
				}
			}
		}

		/// <summary>
		/// Without ObjectToString only a string Value has text, and any other Value gives null.
		/// </summary>
		string ValueToString()
		{
			var current_value = Value as string;
			if (ObjectToString != null)
				current_value = ObjectToString(Value);

			return current_value;
		}

		protected override void PushToModel()
		{
			base.PushToModel();

			if (IsEditable)
				Text = ValueToString();
		}
		#endregion

        public Func<string, object> StringToObject { get; set; }

        public Func<object, string> ObjectToString { get; set; }

		#region Choices

		public System.Collections.IEnumerable Choices
		{
			get { return choices; }
			set { this.UpdatePropertyValue(ref choices, value); }
		}

		System.Collections.IEnumerable choices;

		#endregion

		public bool IsEditable
		{
			get { return isEditable; }
			set { this.UpdatePropertyValue(ref isEditable, value); }
		}

		bool isEditable;

		#region DisplayMemberPath

		public string DisplayMemberPath
		{
			get { return displayMemberPath; }
			set { this.UpdatePropertyValue(ref displayMemberPath, value); }
		}

		string displayMemberPath;

		#endregion

	}
}
